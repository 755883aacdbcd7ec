/*
 * Reads key=value text files into string dictionaries and tracks which language file is selected.
 * All readers share one line format: each line is trimmed, blank and '#' lines are skipped, and
 * the rest is split on '='. The constructor ties the steps together. GetCurrent reads the selected
 * base name from idx.ini, GetLanguage maps each file's description to its path, and
 * GetLanguageDetail loads the selected file's pairs. SetDefault only writes idx.ini, so a new
 * choice is not applied to an existing instance. The public string constants are the keys expected
 * in those files.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace SelnoTra
{
    /// <summary>
    /// Loads one language file into LANGUAGE_DICT and lists the language files found in
    /// PATH_LANGUAGE_FOLDER, both kinds: *.props (first entry LANGUAGE_DESC=name) and *.lang
    /// (first entry ending in .NAME). Read failures end quietly, so loading never stops the form
    /// from opening.
    /// </summary>
    public class LanguageOption
    {
        /// <summary>
        /// This is the per-user roaming application data folder. idx.ini and every *.props or *.lang
        /// language file must sit directly in it.
        /// </summary>
        static String PATH_LANGUAGE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\NORVOVAN\Scanner\language\";
        /// <summary>
        /// Base name of the selected language file, as read from idx.ini. It is empty when idx.ini
        /// yields no text.
        /// </summary>
        public String CURRENT_LANGUAGE;

        /// <summary>
        /// Key/value pairs from the selected language file, filled by GetLanguageDetail.
        /// </summary>
        public Dictionary<String,String> LANGUAGE_DICT;
        /// <summary>
        /// Maps each listed language description to the full path of the file it came from.
        /// </summary>
        public Dictionary<String, String> LANGUAGE_LIST;

        /// <summary>
        /// Each constant's value is its own name. LANGUAGE_DICT uses the default case-sensitive
        /// comparer, so a key in a file must match one of these strings exactly, including case and
        /// spelling, to be found under it.
        /// </summary>
        public const String LANGUAGE = "LANGUAGE";
        public const String FORM_MAIN = "FORM_MAIN";
        //group
        public const String GROUP_SIGN_OPTION = "GROUP_SIGN_OPTION";
        public const String CHECKBOX_SIG_VISIBLE = "CHECKBOX_SIG_VISIBLE";
        public const String CHECKBOX_FILE_ENCRYPT = "CHECKBOX_FILE_ENCRYPT";
        public const String CHECKBOX_SIG_SIGNER = "CHECKBOX_SIG_SIGNER";
        public const String CHECKBOX_SIG_MAIL = "CHECKBOX_SIG_MAIL";
        public const String CHECKBOX_SIG_SIGNINGTIME = "CHECKBOX_SIG_SIGNINGTIME";
        public const String CHECKBOX_SIG_SIGNER_COMPANY = "CHECKBOX_SIG_SIGNER_COMPANY";
        public const String CHECKBOX_SIG_SIGNERPOSSITION = "CHECKBOX_SIG_SIGNERPOSSITION";
        public const String CHECKBOX_SIG_TIMESTAMP = "CHECKBOX_SIG_TIMESTAMP";
        public const String CHECKBOX_SIG_TSA_URL = "CHECKBOX_SIG_TSA_URL";
        public const String CHECKBOX_SIG_TSA_USERNAME = "CHECKBOX_SIG_TSA_USERNAME";
        public const String CHECKBOX_SIG_TSA_PASSWORD = "CHECKBOX_SIG_TSA_PASSWORD";
        public const String GROUP_SIG_COORDIANTE = "GROUP_SIG_COORDIANTE";
        public const String COMBOX_CURRENT_PAGE = "COMBOX_CURRENT_PAGE";
        public const String CHECKBOX_SIG_VISIBLE_ALLPAGE = "CHECKBOX_SIG_VISIBLE_ALLPAGE";
        public const String BUTTON_ADD_NEW_SIG = "BUTTON_ADD_NEW_SIG";

        public const String TABLE_PANEL_LIS_SIG = "TABLE_PANEL_LIS_SIG";
        public const String TABLE_PANEL_SIG_NAME = "TABLE_PANEL_SIG_NAME";
    
        //group
        public const String GROUP_SIG_FORMAT = "GROUP_SIG_FORMAT";
        public const String COMBOX_SIG_TYPE = "COMBOX_SIG_TYPE";
        public const String COMBOX_SIG_TYPE_IMAGE_DESC = "COMBOX_SIG_TYPE_IMAGE_DESC";
        public const String COMBOX_SIG_TYPE_DESC_ONLY = "COMBOX_SIG_TYPE_DESC_ONLY";
        public const String COMBOX_SIG_TYPE_IMAGE_ONLY = "COMBOX_SIG_TYPE_IMAGE_ONLY";

        public const String LABEL_SIG_SIGNER = "LABEL_SIG_SIGNER";
        public const String LABEL_SIG_MAIL = "LABEL_SIG_MAIL";
        public const String LABEL_SIG_SIGNING_TIME = "LABEL_SIG_SIGNING_TIME";
        public const String LABEL_SIG_ORGANIZATION = "LABEL_SIG_ORGANIZATION";
        public const String LABEL_SIG_POSITION = "LABEL_SIG_POSITION";
        public const String LABEL_SIG_IMAGE = "LABEL_SIG_IMAGE";

        public const String CHECKBOX_SIG_TEXT_SIZE = "CHECKBOX_SIG_TEXT_SIZE";
        public const String CHECKBOX_SIG_TEXT_UPPCASE = "CHECKBOX_SIG_TEXT_UPPCASE";
        public const String CHECKBOX_SIG_TEXT_BOLD = "CHECKBOX_SIG_TEXT_BOLD";
        public const String CHECKBOX_SIG_TEXT_LABEL = "CHECKBOX_SIG_TEXT_LABEL";

        public const String CHECKBOX_SIG_VALID_OPTION = "CHECKBOX_SIG_VALID_OPTION";

        public const String GROUP_DOCUMENT_OPTION = "GROUP_DOCUMENT_OPTION";
        public const String COMMBOX_COMMENT_TEXT_SIZE = "COMMBOX_COMMENT_TEXT_SIZE";
        public const String CHECKBOX_DOCUMENT_NUMBER = "CHECKBOX_DOCUMENT_NUMBER";
        public const String CHECKBOX_DOCUMENT_NUMBER_ITALIC = "CHECKBOX_DOCUMENT_NUMBER_ITALIC";
        public const String CHECKBOX_DOCUMENT_SEND_DATE = "CHECKBOX_DOCUMENT_SEND_DATE";
        public const String CHECKBOX_DOCUMENT_SEND_DATE_ITALIC = "CHECKBOX_DOCUMENT_SEND_DATE_ITALIC";
        public const String LABEL_NOTE = "LABEL_NOTE";
        public const String BUTTON_ADD_NEW_NOTE = "BUTTON_ADD_NEW_NOTE";
        public const String PANEL_LIST_NOTE = "PANEL_LIST_NOTE";

        //form pdf encrypt
        public const String FORM_PDF_ENCRYPT = "FORM_PDF_ENCRYPT";
        public const String FORM_PDF_ENCRYPT_PASSWORD = "FORM_PDF_ENCRYPT_PASSWORD";
        public const String FORM_PDF_ENCRYPT_BTN_APPLY = "FORM_PDF_ENCRYPT_BTN_APPLY";
        public const String FORM_PDF_ENCRYPT_BTN_CANCEL = "FORM_PDF_ENCRYPT_BTN_CANCEL";

        public const String FORM_CHOOSE_CERT_NAME = "FORM_CHOOSE_CERT_NAME";
        public const String FORM_CHOOSE_CERT_ASK_SELECT_CERT = "FORM_CHOOSE_CERT_ASK_SELECT_CERT";
        
        public const String FORM_INFORM_NAME = "FORM_INFORM_NAME";
        public const String NOTIFY_NOTE_COMFIRM = "NOTIFY_NOTE_COMFIRM";
        public const String NOTIFY_DOC_NUMBER_COMFIRM = "NOTIFY_DOC_NUMBER_COMFIRM";
        public const String NOTIFY_DOC_SENDATE_COMFIRM = "NOTIFY_DOC_SENDATE_COMFIRM";
        public const String NOTIFY_SIG_COMFIRM = "NOTIFY_SIG_COMFIRM";

        public const String FORM_SCAN_NAME = "FORM_SCAN_NAME";
        public const String FORM_SCAN_ADF = "FORM_SCAN_ADF";
        public const String FORM_SCAN_GRAYSCALE = "FORM_SCAN_GRAYSCALE";
        public const String FORM_SCAN_TWO_FACE = "FORM_SCAN_TWO_FACE";
        public const String FORM_SCAN_UI = "FORM_SCAN_UI";
        public const String SCAN_NOTIFY_CONTINUEOUS = "SCAN_NOTIFY_CONTINUEOUS";

        public LanguageOption()
        {
            CURRENT_LANGUAGE = "";

            LANGUAGE_DICT = new Dictionary<String, String>();
            LANGUAGE_LIST = new Dictionary<String, String>();

            // GetCurrent has to run before GetLanguageDetail, which takes CURRENT_LANGUAGE as its
            // argument. GetLanguage shares no state with the other two, so its position does not
            // matter.
            this.GetCurrent();
            this.GetLanguage();
            this.GetLanguageDetail(CURRENT_LANGUAGE);
        }

        /// <summary>
        /// Parses any file in the shared format into a fresh dictionary and leaves every field of
        /// this class untouched. The filename is used as given and is not resolved against
        /// PATH_LANGUAGE_FOLDER. A repeated key keeps its last value.
        /// </summary>
        public Dictionary<String, String> GetLanguageOption(String filename)
        {
            Dictionary<string, string> OPTION_BUFFER = new Dictionary<string, string>();
            try
            {
                using StreamReader sr = new StreamReader(filename);
                String buffer = "";
                while ((buffer = sr.ReadLine()) != null)
                {
                    // Trimming comes first, so an indented '#' line or a whitespace-only line is
                    // skipped as well.
                    buffer = buffer.Trim();
                    if (buffer.StartsWith("#") || buffer.Length == 0)
                    {
                        continue;
                    }
                    // Only the text between the first and second '=' becomes the value, so "A=b=c"
                    // gives "b". A line without '=' has no split[1], and the exception ends the read.
                    String[] split = buffer.Split(new char[] { '=' });
                    OPTION_BUFFER[split[0].Trim()] = split[1].Trim();
                }
            }
            catch (Exception e)
            {

            }
            // Every error is swallowed without logging, including a missing file or a line without
            // '='. The caller gets the pairs read up to that point, which is an empty dictionary
            // when the file could not be opened.
            return OPTION_BUFFER;
        }
        /// <summary>
        /// The name is the file's base name, with ".props" added here (".lang" when no .props file
        /// has that name), not a LANGUAGE_LIST description.
        /// </summary>
        public Dictionary<string, string> GetLanguageDetail(String name)
        {
            try
            {
                // A .props file wins when both kinds exist. For example, the name "en" loads
                // en.props if it is present and otherwise en.lang.
                String pathToLanguageFile = Path.Combine(PATH_LANGUAGE_FOLDER, name + ".props");
                if (!File.Exists(pathToLanguageFile))
                {
                    pathToLanguageFile = Path.Combine(PATH_LANGUAGE_FOLDER, name + ".lang");
                }
                // This inner catch swallows every read error without logging. A missing .lang file
                // leaves LANGUAGE_DICT as it was. A line without '=' stops the load but keeps the
                // entries already added.
                try
                {
                    using StreamReader sr = new StreamReader(pathToLanguageFile);
                    String buffer = "";
                    while ((buffer = sr.ReadLine()) != null)
                    {
                        buffer = buffer.Trim();
                        if (buffer.StartsWith("#") || buffer.Length == 0)
                        {
                            continue;
                        }
                        String[] split = buffer.Split(new char[] { '=' });
                        // Entries are added to the existing LANGUAGE_DICT, which is never cleared.
                        // A key already present takes the later value, and the read goes on.
                        LANGUAGE_DICT[split[0].Trim()] = split[1].Trim();
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the inner read, while the path is being built, reach this
                // log.
                SelnoTraCommon.LOG("LANGUAGE_DESC", ex.Message);
            }

            // The returned object is the shared field itself. Changes a caller makes to it change
            // this instance's lookups.
            return this.LANGUAGE_DICT;
        }
        public Dictionary<String, String> GetLanguage()
        {
            // get by list *.props and *.lang in PATH_LANGUAGE_FOLDER
            try
            {
                // Directory.GetFiles returns full paths, so LANGUAGE_LIST values are full paths,
                // and .props files are enumerated before .lang files. A missing folder throws
                // here, and the outer catch leaves LANGUAGE_LIST unchanged.
                List<String> files = new List<String>(Directory.GetFiles(PATH_LANGUAGE_FOLDER, "*.props"));
                files.AddRange(Directory.GetFiles(PATH_LANGUAGE_FOLDER, "*.lang"));
                foreach (String file in files)
                {
                    try
                    {
                        using StreamReader sr = new StreamReader(file);
                        String buffer = "";
                        while ((buffer = sr.ReadLine()) != null)
                        {
                            buffer = buffer.Trim();
                            if (buffer.StartsWith("#") || buffer.Length == 0)
                            {
                                continue;
                            }
                            String[] split = buffer.Split(new char[] { '=' });
                            // The first non-comment line must be a key ending in LANGUAGE_DESC
                            // (.props) or .NAME (.lang), matched case-insensitively, with a
                            // non-empty value. For example, "LANGUAGE_DESC=English" lists "English".
                            String key = file.EndsWith(".lang") ? ".NAME" : "LANGUAGE_DESC";
                            if(!string.IsNullOrEmpty(split[0].Trim()) && split[0].Trim().ToUpper().EndsWith(key) && !string.IsNullOrEmpty(split[1].Trim()))
                            {
                                // Add throws when the description is already listed, and the
                                // per-file catch then skips this file. With two files described as
                                // "English", the one enumerated first keeps the entry. Calling
                                // GetLanguage a second time without clearing LANGUAGE_LIST makes
                                // every file collide this way, so the list stays as it was.
                                LANGUAGE_LIST.Add(split[1].Trim(), file);
                            }
                            // The loop stops after the first non-comment line whether or not it
                            // matched. A description placed later in the file is never seen, and
                            // such a file is not listed.
                            break;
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

            return this.LANGUAGE_LIST;           
        }
        public String GetCurrent()
        {
            try
            {
                // idx.ini holds the base name that GetLanguageDetail expects, in the form
                // SetDefault writes it.
                String pathToIdxFile = Path.Combine(PATH_LANGUAGE_FOLDER,"idx.ini");
                String buffer = SelnoTraCommon.ReadFileToString(pathToIdxFile);
                // Null or empty text from the reader is normalised to the empty string.
                if (string.IsNullOrEmpty(buffer))
                {
                    buffer = "";
                } 
                CURRENT_LANGUAGE = buffer;
                return buffer;
            }
            catch (Exception ex)
            {
                // On failure CURRENT_LANGUAGE keeps its previous value. On the constructor's call
                // that is the empty string it was set to just before.
                SelnoTraCommon.LOG("CURRENT_LANGUAGE_STORAGE", ex.Message);
            }
            return CURRENT_LANGUAGE;
        }

        /// <summary>
        /// Writes the UTF-8 bytes of the given base name to idx.ini and returns whatever
        /// SelnoTraCommon.WriteFileFromByte returns. Neither CURRENT_LANGUAGE nor LANGUAGE_DICT
        /// changes here. The choice only takes effect after GetCurrent and GetLanguageDetail run
        /// again, for example in a new LanguageOption. A null name throws from GetBytes before
        /// anything is written.
        /// </summary>
        public Boolean SetDefault(String languageDefault)
        {
            String pathToIdxFile = Path.Combine(PATH_LANGUAGE_FOLDER,"idx.ini");
            return SelnoTraCommon.WriteFileFromByte(System.Text.Encoding.UTF8.GetBytes(languageDefault), pathToIdxFile);
        }
    }
}
