using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace SelnoTra
{
    public class LanguageOption
    {
        /// <summary>
        /// Roaming per-user folder with a trailing separator. Both the saved default and every
        /// .lang file are resolved against it.
        /// </summary>
        private static string PATH_LANGUAGE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\LORREREX\\SelnoTra\\Language\\";
        public string CURRENT_LANGUAGE;
        public Dictionary<string, string> LANGUAGE_DICT;
        public Dictionary<string, string> LANGUAGE_LIST;

        public LanguageOption()
        {

            CURRENT_LANGUAGE = "";
            LANGUAGE_DICT = new Dictionary<string, string>();
            LANGUAGE_LIST = new Dictionary<string, string>();

            // Order matters. GetCurrent must set CURRENT_LANGUAGE before GetLanguageDetail uses
            // it. Each step catches its own exceptions, so a missing folder or file leaves the
            // collections empty instead of failing construction.
            GetCurrent();
            GetLanguage();
            GetLanguageDetail(CURRENT_LANGUAGE);
        }

        /// <summary>
        /// Unlike GetLanguageDetail, this builds a fresh dictionary per call and leaves the fields
        /// untouched. Any read error is swallowed, and whatever was collected up to that point is
        /// returned.
        /// </summary>
        public Dictionary<string, string> GetLanguageOption(string filename)
        {
            Dictionary<string, string> languageDictionary = new Dictionary<string, string>();
            try
            {
                StreamReader inFile = new StreamReader(filename);
                string line = "";
                while ((line = inFile.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (!line.StartsWith(""))
                    {
                        var dt = line.Split('=');
                        languageDictionary.Add(dt[0].Trim(), dt[1].Trim());
                    }
                }

            }
            catch (Exception ex)
            {
            }
            return languageDictionary;
        }

        /// <summary>
        /// Name is a file base name without extension, e.g. "en" resolves to ...\Language\en.lang.
        /// Entries are appended to LANGUAGE_DICT without clearing it, and the same shared instance
        /// is returned.
        /// </summary>
        public Dictionary<string, string> GetLanguageDetail(string name)
        {
            try
            {
                string filename = Path.Combine(PATH_LANGUAGE_FOLDER, name + ".lang");

                // File errors are swallowed here, so the outer handler only logs failures from
                // building the path, such as invalid characters in name.
                try
                {
                    StreamReader inFile = new StreamReader(filename);
                    string line = "";
                    while ((line = inFile.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (!line.StartsWith(""))
                        {
                            var dt = line.Split('=');
                            LANGUAGE_DICT.Add(dt[0].Trim(), dt[1].Trim());
                        }
                    }

                }
                catch
                {

                }

            }
            catch(Exception e)
            {
                SelnoTraCommon.LOG("ERROR GetCurrentLanguageDetail: ", e.Message);
            }

            return LANGUAGE_DICT;
        }

        /// <summary>
        /// Maps a display name to the full .lang path. Entries are added without clearing, so a
        /// repeated call hits the same names again.
        /// </summary>
        public Dictionary<string, string> GetLanguage()
        {
            try
            {
                string[] filePaths = Directory.GetFiles(PATH_LANGUAGE_FOLDER, "*.lang");

                foreach (string filename in filePaths)
                {
                    // A per-file try means one unreadable file, or a display name already present
                    // (Add throws on duplicates), skips only that file.
                    try
                    {
                        StreamReader inFile = new StreamReader(filename);
                        string line = "";
                        while ((line = inFile.ReadLine()) != null)
                        {
                            line = line.Trim();
                            if (!line.StartsWith(""))
                            {
                                var dt = line.Split('=');
                                // A line qualifies only with a non-empty key ending in ".NAME"
                                // (any case) and a non-empty value.
                                if(!string.IsNullOrEmpty(dt[0].Trim()) && dt[0].Trim().ToUpper().EndsWith(".NAME") && !string.IsNullOrEmpty(dt[1].Trim()))
                                {
                                    LANGUAGE_LIST.Add(dt[1].Trim(), filename);
                                }
                                break;
                            }
                        }

                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return LANGUAGE_LIST;
        }

        /// <summary>
        /// Returns the stored base name, with null or empty normalised to "". If reading throws,
        /// the previous CURRENT_LANGUAGE is returned unchanged.
        /// </summary>
        public string GetCurrent()
        {
            try
            {
                string filename = Path.Combine(PATH_LANGUAGE_FOLDER, "language.norvovan");
                string ByteArray = SelnoTraCommon.ReadFileToString(filename);
                if (string.IsNullOrEmpty(ByteArray))
                {
                    ByteArray = "";
                }
                CURRENT_LANGUAGE = ByteArray;
                return ByteArray;
            }
            catch (Exception ex)
            {
                SelnoTraCommon.LOG("ERROR GetCurrentLanguage ", ex.Message);
            }
            return CURRENT_LANGUAGE;
        }

        /// <summary>
        /// Stored as UTF-8 and read back by GetCurrent as a file base name, not a display name from
        /// LANGUAGE_LIST. This changes neither CURRENT_LANGUAGE nor LANGUAGE_DICT; it applies the
        /// next time a LanguageOption is built.
        /// </summary>
        public bool SetDefault(string languageDefault)
        {
            string filename = Path.Combine(PATH_LANGUAGE_FOLDER, "language.norvovan");
            return SelnoTraCommon.WriteFileFromByte(System.Text.Encoding.UTF8.GetBytes(languageDefault), filename);
        }


        /// <summary>
        /// Each value is the literal key looked up in a .lang file. Values must match the file keys
        /// exactly, spelling included, so editing one breaks that lookup.
        /// </summary>
        public const string LANGUAGE = "LANGUAGE";

        public const string FORM_MAIN = "FORM_MAIN";

        public const string GROUP_SIGN_OPTION = "GROUP_SIGN_OPTION";
        public const string CHECKBOX_SIG_VISIBLE = "CHECKBOX_SIG_VISIBLE";
        public const string CHECKBOX_FILE_ENCRYPT = "CHECKBOX_FILE_ENCRYPT";
        public const string CHECKBOX_SIG_SIGNER = "CHECKBOX_SIG_SIGNER";
        public const string CHECKBOX_SIG_MAIL = "CHECKBOX_SIG_MAIL";
        public const string CHECKBOX_SIG_SIGNINGTIME = "CHECKBOX_SIG_SIGNINGTIME";
        public const string CHECKBOX_SIG_SIGNER_COMPANY = "CHECKBOX_SIG_SIGNER_COMPANY";
        public const string CHECKBOX_SIG_SIGNERPOSSITION = "CHECKBOX_SIG_SIGNERPOSSITION";
        public const string CHECKBOX_SIG_TIMESTAMP = "CHECKBOX_SIG_TIMESTAMP";
        public const string CHECKBOX_SIG_TSA_URL = "CHECKBOX_SIG_TSA_URL";
        public const string CHECKBOX_SIG_TSA_USERNAME = "CHECKBOX_SIG_TSA_USERNAME";
        public const string CHECKBOX_SIG_TSA_PASSWORD = "CHECKBOX_SIG_TSA_PASSWORD";

        public const string GROUP_SIG_COORDIANTE = "GROUP_SIG_COORDIANTE";
        public const string COMBOX_CURRENT_PAGE = "COMBOX_CURRENT_PAGE";
        public const string CHECKBOX_SIG_VISIBLE_ALLPAGE = "CHECKBOX_SIG_VISIBLE_ALLPAGE";

        public const string BUTTON_ADD_NEW_SIG = "BUTTON_ADD_NEW_SIG";
        public const string TABLE_PANEL_LIS_SIG = "TABLE_PANEL_LIS_SIG";
        public const string TABLE_PANEL_SIG_NAME = "TABLE_PANEL_SIG_NAME";

        public const string GROUP_SIG_FORMAT = "GROUP_SIG_FORMAT";
        public const string COMBOX_SIG_TYPE = "COMBOX_SIG_TYPE";
        public const string COMBOX_SIG_TYPE_IMAGE_DESC = "COMBOX_SIG_TYPE_IMAGE_DESC";
        public const string COMBOX_SIG_TYPE_DESC_ONLY = "COMBOX_SIG_TYPE_DESC_ONLY";
        public const string COMBOX_SIG_TYPE_IMAGE_ONLY = "COMBOX_SIG_TYPE_IMAGE_ONLY";

        public const string LABEL_SIG_SIGNER = "LABEL_SIG_SIGNER";
        public const string LABEL_SIG_MAIL = "LABEL_SIG_MAIL";
        public const string LABEL_SIG_SIGNING_TIME = "LABEL_SIG_SIGNING_TIME";
        public const string LABEL_SIG_ORGANIZATION = "LABEL_SIG_ORGANIZATION";
        public const string LABEL_SIG_POSITION = "LABEL_SIG_POSITION";
        public const string LABEL_SIG_IMAGE = "LABEL_SIG_IMAGE";
        public const string CHECKBOX_SIG_TEXT_SIZE = "CHECKBOX_SIG_TEXT_SIZE";
        public const string CHECKBOX_SIG_TEXT_UPPCASE = "CHECKBOX_SIG_TEXT_UPPCASE";
        public const string CHECKBOX_SIG_TEXT_BOLD = "CHECKBOX_SIG_TEXT_BOLD";
        public const string CHECKBOX_SIG_TEXT_LABEL = "CHECKBOX_SIG_TEXT_LABEL";
        public const string CHECKBOX_SIG_VALID_OPTION = "CHECKBOX_SIG_VALID_OPTION";


        public const string GROUP_DOCUMENT_OPTION = "GROUP_DOCUMENT_OPTION";
        public const string COMMBOX_COMMENT_TEXT_SIZE = "COMMBOX_COMMENT_TEXT_SIZE";
        public const string CHECKBOX_DOCUMENT_NUMBER = "CHECKBOX_DOCUMENT_NUMBER";
        public const string CHECKBOX_DOCUMENT_NUMBER_ITALIC = "CHECKBOX_DOCUMENT_NUMBER_ITALIC";
        public const string CHECKBOX_DOCUMENT_SEND_DATE = "CHECKBOX_DOCUMENT_SEND_DATE";
        public const string CHECKBOX_DOCUMENT_SEND_DATE_ITALIC = "CHECKBOX_DOCUMENT_SEND_DATE_ITALIC";

        public const string LABEL_NOTE = "LABEL_NOTE";
        public const string BUTTON_ADD_NEW_NOTE = "BUTTON_ADD_NEW_NOTE";
        public const string PANEL_LIST_NOTE = "PANEL_LIST_NOTE";

        public const string FORM_PDF_ENCRYPT = "FORM_PDF_ENCRYPT";
        public const string FORM_PDF_ENCRYPT_PASSWORD = "FORM_PDF_ENCRYPT_PASSWORD";
        public const string FORM_PDF_ENCRYPT_BTN_APPLY = "FORM_PDF_ENCRYPT_BTN_APPLY";
        public const string FORM_PDF_ENCRYPT_BTN_CANCEL = "FORM_PDF_ENCRYPT_BTN_CANCEL";

        public const string FORM_CHOOSE_CERT_NAME = "FORM_CHOOSE_CERT_NAME";
        public const string FORM_CHOOSE_CERT_ASK_SELECT_CERT = "FORM_CHOOSE_CERT_ASK_SELECT_CERT";

        public const string FORM_INFORM_NAME = "FORM_INFORM_NAME";

        public const string NOTIFY_NOTE_COMFIRM = "NOTIFY_NOTE_COMFIRM";

        public const string NOTIFY_DOC_NUMBER_COMFIRM = "NOTIFY_DOC_NUMBER_COMFIRM";
        public const string NOTIFY_DOC_SENDATE_COMFIRM = "NOTIFY_DOC_SENDATE_COMFIRM";
        public const string NOTIFY_SIG_COMFIRM = "NOTIFY_SIG_COMFIRM";

        public const string FORM_SCAN_NAME = "FORM_SCAN_NAME";
        public const string FORM_SCAN_ADF = "FORM_SCAN_ADF";
        public const string FORM_SCAN_GRAYSCALE = "FORM_SCAN_GRAYSCALE";
        public const string FORM_SCAN_TWO_FACE = "FORM_SCAN_TWO_FACE";
        public const string FORM_SCAN_UI = "FORM_SCAN_UI";
        public const string SCAN_NOTIFY_CONTINUEOUS = "SCAN_NOTIFY_CONTINUEOUS";
    }
}
