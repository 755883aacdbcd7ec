/*
 * Holds the app's UI strings in a shared static dictionary keyed by the constants below. The
 * dictionary is filled in Vietnamese or English according to a short language code kept in a
 * config file under the user's roaming application data. GetCurrent reads that file, falling back
 * to English when it is missing or empty, then stores the trimmed code and rebuilds the
 * dictionary; constructing a LanguageOption does the same. SetDefault normalizes a code and writes
 * it to the file, so the change shows up only after the next GetCurrent. Until GetCurrent runs
 * once, the dictionary is empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SydeDex.common;
using static SydeDex.common.FileUtils;
using static SydeDex.common.Utils;

namespace SydeDex.common
{
    public class LanguageOption
    {
        public const string LANGUAGE_DEFAULT_FILE = "setup.txt";
        public const string LANGUAGE_DEFAULT_CONFIG_FILE = "default.config";
        /// <summary>
        /// Starts with a backslash because it is appended to the AppData path by plain
        /// concatenation, not Path.Combine.
        /// </summary>
        public const string LANGUAGE_FOLDER = @"\NORVOVAN Plugin\Language";

        //languange code
        public const string LANGUAGE_DEFAULT = LANGUAGE_EN_SHORT_NAME;
        public const string LANGUAGE_LAO_SHORT_NAME = "lao";
        public const string LANGUAGE_VI_SHORT_NAME = "vi";
        public const string LANGUAGE_EN_SHORT_NAME = "en";

        //windows language ex: en-US, vi-VN
        public const string LANGUAGE_VI = LANGUAGE_VI_SHORT_NAME + "_vn";
        /// <summary>
        /// Compared with the lowercased SetDefault argument. LANGUAGE_VI, built the same way, is
        /// "vi_vn", so "vi_VN" and "VI_VN" also match.
        /// </summary>
        public const string LANGUAGE_EN = LANGUAGE_EN_SHORT_NAME + "_us";
        public const string LANGUAGE_LAO = "la_lao";

        //resources key

        //process tray context
        public const string CONTEXT_ABOUT = "CONTEXT_ABOUT";
        public const string CONTEXT_CHECK_UPDATE = "CONTEXT_CHECK_UPDATE";
        public const string CONTEXT_CONFIG = "CONTEXT_CONFIG";

        //components button
        public const string BUTTON_CANCEL = "BUTTON_CANCEL";
        public const string BUTTON_OK = "BUTTON_OK";
        public const string BUTTON_INSTALL = "BUTTON_INSTALL";
        public const string BUTTON_SAVE = "BUTTON_SAVE";
        public const string BUTTON_CLOSE = "BUTTON_CLOSE";
        public const string BUTTON_DOWNLOAD = "BUTTON_DOWNLOAD";

        //about form
        public const string ABOUT_VERSION = "ABOUT_VERSION";

        //config form
        public const string CONFIG_PROXY = "CONFIG_PROXY";
        public const string CONFIG_CHECKBOX_PROXY = "CONFIG_CHECKBOX_PROXY";
        public const string CONFIG_CHECKBOX_PASSWORD = "CONFIG_CHECKBOX_PASSWORD";
        public const string CONFIG_SAVED = "CONFIG_SAVED";

        //checkupdate config form
        public const string CONFIG_CHECK_UPDATE = "CONFIG_CHECK_UPDATE";
        public const string CONFIG_CHECKBOX_CHECK_UPDATE = "CONFIG_CHECKBOX_CHECK_UPDATE";
        public const string CONFIG_CHECK_UPDATE_PER = "CONFIG_CHECK_UPDATE_PER";
        public const string CONFIG_CHECK_UPDATE_HOURS = "CONFIG_CHECK_UPDATE_HOURS";

        //prompt form
        public const string MAIN_HAVE_UPDATE = "MAIN_HAVE_UPDATE";
        public const string MAIN_UPDATE_INFO = "MAIN_UPDATE_INFO";
        public const string MAIN_UPDATE_VERSION = "MAIN_UPDATE_VERSION";
        public const string MAIN_UPDATE_RELEASE_DATE = "MAIN_UPDATE_RELEASE_DATE";
        public const string MAIN_UPDATE_SIZE = "MAIN_UPDATE_SIZE";
        public const string MAIN_AUTO_CLOSE_AFTER = "MAIN_AUTO_CLOSE_AFTER";
        public const string MAIN_CHECKBOX_NOTSHOW_SESSION = "MAIN_CHECKBOX_NOTSHOW_SESSION";

        //info prompt
        public const string MESSAGE_TITLE = "MESSAGE_TITLE";

        //update progress
        public const string UPDATE_LABEL_DOWNLOADING = "UPDATE_LABEL_DOWNLOADING";
        /// <summary>
        /// The key string differs from the constant's name, so lookups must go through the constant
        /// rather than a literal copy of its name.
        /// </summary>
        public const string UPDATE_LABEL_DOWNLOAD_COMPLETE = "UPDATE_LABEL_COMPLETE";
        public const string UPDATE_PERCENTAGE = "UPDATE_PERCENTAGE";

        //lanugage working
        public static string PATH_LANGUAGE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + LANGUAGE_FOLDER;
        /// <summary>
        /// Starts as "en" and is overwritten by GetCurrent; SetDefault does not change it.
        /// </summary>
        public static string CURRENT_LANGUAGE = LANGUAGE_DEFAULT;
        /// <summary>
        /// Shared by all callers and refilled in place by SetDictionary, so references held
        /// elsewhere see the new strings.
        /// </summary>
        public static Dictionary<string, string> LANGUAGE_DICT = new Dictionary<string, string>();

        public LanguageOption()
        {
            // GetCurrent already stores a trimmed value, so this Trim only affects the untrimmed
            // value that GetCurrent returns.
            CURRENT_LANGUAGE = GetCurrent().Trim();
        }

        public static string GetCurrent()
        {
            try
            {
                string path = System.IO.Path.Combine(PATH_LANGUAGE_FOLDER, LANGUAGE_DEFAULT_CONFIG_FILE);
                // ReadFileToString returns null instead of throwing when the file is absent or
                // unreadable, so a first launch lands in the English fallback below. Because it
                // also drops line breaks, a file holding "vi" and a newline reads as "vi".
                String content = ReadFileToString(path);
                if (String.IsNullOrEmpty(content)){
                    //Enforce only switch to english for all init launch client
                    content = LANGUAGE_EN_SHORT_NAME;
                }
                // Trim removes stray spaces around the code. The comparison in SetDictionary is
                // exact and case-sensitive, so a stored "VI" would load the English strings.
                CURRENT_LANGUAGE = content.Trim();
                SetDictionary();
                // The returned value is the untrimmed file content, while CURRENT_LANGUAGE holds
                // the trimmed one.
                return content;
            }catch(Exception ex)
            {
                Utils.LOG("Language.GetCurrent", ex.Message);
            }
            // Reached only if something after the read throws. CURRENT_LANGUAGE then holds
            // whatever it had before, which may be the value just set above.
            return CURRENT_LANGUAGE;
        }

        private static void SetDictionary()
        {
            // Clearing first is required because Dictionary.Add throws on a key that already
            // exists, which would happen on any second call.
            LANGUAGE_DICT.Clear();
            // Only the exact code "vi" selects Vietnamese; every other value falls to the English
            // branch.
            if (CURRENT_LANGUAGE.Equals(LANGUAGE_VI_SHORT_NAME))
            {
                LANGUAGE_DICT.Add(CONTEXT_ABOUT, "Giới thiệu");
                LANGUAGE_DICT.Add(CONTEXT_CHECK_UPDATE, "Kiểm tra bản mới");
                LANGUAGE_DICT.Add(CONTEXT_CONFIG, "Cấu hình");

                LANGUAGE_DICT.Add(BUTTON_CANCEL, "Hủy");
                LANGUAGE_DICT.Add(BUTTON_OK, "OK");
                LANGUAGE_DICT.Add(BUTTON_INSTALL, "Cài đặt");
                LANGUAGE_DICT.Add(BUTTON_SAVE, "Lưu");
                LANGUAGE_DICT.Add(BUTTON_CLOSE, "Đóng");
                LANGUAGE_DICT.Add(BUTTON_DOWNLOAD, "Tải về");

                LANGUAGE_DICT.Add(ABOUT_VERSION, "phiên bản");

                LANGUAGE_DICT.Add(CONFIG_PROXY, "Cấu hình Proxy");
                LANGUAGE_DICT.Add(CONFIG_CHECKBOX_PROXY, "Kết nối qua proxy");
                LANGUAGE_DICT.Add(CONFIG_CHECKBOX_PASSWORD, "Hiển thị password");
                LANGUAGE_DICT.Add(CONFIG_SAVED, "Lưu cấu hình thành công!");

                LANGUAGE_DICT.Add(CONFIG_CHECK_UPDATE, "Kiểm tra cập nhật");
                LANGUAGE_DICT.Add(CONFIG_CHECKBOX_CHECK_UPDATE, "Tự động kiểm tra bản mới");
                LANGUAGE_DICT.Add(CONFIG_CHECK_UPDATE_PER, "Tự động kiểm tra cập nhật mỗi");
                LANGUAGE_DICT.Add(CONFIG_CHECK_UPDATE_HOURS, "(tiếng)");

                LANGUAGE_DICT.Add(MAIN_HAVE_UPDATE, "NORVOVAN-CA Plugin đã có phiên bản mới...");
                LANGUAGE_DICT.Add(MAIN_UPDATE_INFO, "Thông tin phiên bản");
                LANGUAGE_DICT.Add(MAIN_UPDATE_VERSION, "Phiên bản");
                LANGUAGE_DICT.Add(MAIN_UPDATE_RELEASE_DATE, "Ngày phát hành");
                LANGUAGE_DICT.Add(MAIN_UPDATE_SIZE, "Dung lượng");
                LANGUAGE_DICT.Add(MAIN_AUTO_CLOSE_AFTER, "Cửa sổ tự đóng sau");
                LANGUAGE_DICT.Add(MAIN_CHECKBOX_NOTSHOW_SESSION, "Không hiển thị lại trong phiên làm việc này");

                LANGUAGE_DICT.Add(MESSAGE_TITLE, "Thông báo");
                LANGUAGE_DICT.Add(UPDATE_LABEL_DOWNLOADING, "Bản cập nhật đang được tải xuống...");
                LANGUAGE_DICT.Add(UPDATE_LABEL_DOWNLOAD_COMPLETE, "Bản cập nhật đã được tải xuống!");
                LANGUAGE_DICT.Add(UPDATE_PERCENTAGE, "Hoàn thành!");
            }else
            {
                // Both branches add the same set of keys, so a key found in one language is also
                // found in the other.
                LANGUAGE_DICT.Add(CONTEXT_ABOUT, "About");
                LANGUAGE_DICT.Add(CONTEXT_CHECK_UPDATE, "Check for update");
                LANGUAGE_DICT.Add(CONTEXT_CONFIG, "Configuration");

                LANGUAGE_DICT.Add(BUTTON_CANCEL, "Cancel");
                LANGUAGE_DICT.Add(BUTTON_OK, "OK");
                LANGUAGE_DICT.Add(BUTTON_INSTALL, "Install");
                LANGUAGE_DICT.Add(BUTTON_SAVE, "Save");
                LANGUAGE_DICT.Add(BUTTON_CLOSE, "Close");
                LANGUAGE_DICT.Add(BUTTON_DOWNLOAD, "Download");

                LANGUAGE_DICT.Add(ABOUT_VERSION, "version");

                LANGUAGE_DICT.Add(CONFIG_PROXY, "Proxy Configuration");
                LANGUAGE_DICT.Add(CONFIG_CHECKBOX_PROXY, "Use proxy");
                LANGUAGE_DICT.Add(CONFIG_CHECKBOX_PASSWORD, "Show password");
                LANGUAGE_DICT.Add(CONFIG_SAVED, "Saved successfully!");

                LANGUAGE_DICT.Add(CONFIG_CHECK_UPDATE, "Check for update");
                LANGUAGE_DICT.Add(CONFIG_CHECKBOX_CHECK_UPDATE, "Auto check for update");
                LANGUAGE_DICT.Add(CONFIG_CHECK_UPDATE_PER, "Auto check for update each ");
                LANGUAGE_DICT.Add(CONFIG_CHECK_UPDATE_HOURS, "(hours)");

                LANGUAGE_DICT.Add(MAIN_HAVE_UPDATE, "A new version of NORVOVAN-CA Plugin is available...");
                LANGUAGE_DICT.Add(MAIN_UPDATE_INFO, "Version Information");
                LANGUAGE_DICT.Add(MAIN_UPDATE_VERSION, "Version");
                LANGUAGE_DICT.Add(MAIN_UPDATE_RELEASE_DATE, "Release Date");
                LANGUAGE_DICT.Add(MAIN_UPDATE_SIZE, "Size");
                LANGUAGE_DICT.Add(MAIN_AUTO_CLOSE_AFTER, "Auto close after ");
                LANGUAGE_DICT.Add(MAIN_CHECKBOX_NOTSHOW_SESSION, "Do not show again in this session");

                LANGUAGE_DICT.Add(MESSAGE_TITLE, "Alert");
                LANGUAGE_DICT.Add(UPDATE_LABEL_DOWNLOADING, "Downloading the update...");
                LANGUAGE_DICT.Add(UPDATE_LABEL_DOWNLOAD_COMPLETE, "Download Complete!");
                LANGUAGE_DICT.Add(UPDATE_PERCENTAGE, "Complete!");
            }
        }

        /// <summary>
        /// Returns the cached code without reading the file, so it reflects the last GetCurrent,
        /// not a later SetDefault.
        /// </summary>
        public static string GetCurrentLanguageSetting()
        {
            return CURRENT_LANGUAGE;
        }

        /// <summary>
        /// Only allow short name of language to be used
        /// Set default language for app
        /// Short name: vi | lao | en
        /// ex: SetDefault(Language.LANGUAGE_VI_SHORT_NAME);
        /// </summary>
        /// <param name="languageDefault"></param>
        /// <returns></returns>
        public static bool SetDefault(string languageDefault)
        {
            // A null argument throws NullReferenceException here, since nothing in this method
            // catches it.
            switch(languageDefault.ToLower())
            {
                case LANGUAGE_VI_SHORT_NAME:
                case LANGUAGE_VI:
                    languageDefault = LANGUAGE_VI_SHORT_NAME;
                    break;
                case LANGUAGE_LAO_SHORT_NAME:
                case LANGUAGE_LAO:
                    languageDefault = LANGUAGE_LAO_SHORT_NAME;
                    break;
                case LANGUAGE_EN:
                case LANGUAGE_EN_SHORT_NAME:
                // Unrecognized codes are saved as "en"; for example SetDefault("fr") writes "en".
                default:
                    languageDefault = LANGUAGE_EN_SHORT_NAME;
                    break;
            }
            
            string path = System.IO.Path.Combine(PATH_LANGUAGE_FOLDER, LANGUAGE_DEFAULT_CONFIG_FILE);
            // The code is written as UTF-8 with no byte order mark and replaces the whole file.
            // False means the write failed, for instance because the Language folder does not
            // exist, since nothing here creates it.
            return WriteFileFromByte(Encoding.UTF8.GetBytes(languageDefault), path);
        }
    }
}
