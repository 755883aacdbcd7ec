using Newtonsoft.Json.Linq;
using SydeDex.common;
using System;
using System.IO;
using System.Text;

namespace PluginUpdater.common
{
    /// <summary>
    /// The updater's settings, kept as one JSON object in the updater's folder (Utils.UPDATE_FOLDER,
    /// Utils.UPDATE_INFO_FILE). A key missing from the file keeps the value written here.
    /// </summary>
    public class UpdaterConstant
    {
        public static string CONFIG_FILE = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Utils.UPDATE_FOLDER + Utils.UPDATE_INFO_FILE;
        public const string CHECK_UPDATE = "plugin/check-update";
        public const string UPDATE_INSTALLER_INFO = "plugin/installer-info";

        public static string ENPOINT_URL = "https://" + PluginConfig.DEFAULT_DOMAIN + "/";
        public static bool PROXY = false;
        public static string PROXY_HOST = "";
        public static string PROXY_PORT = "";
        public static string PROXY_USER = "";
        public static string PROXY_PASS = "";
        public static bool AUTO_CHECK_UPDATE = true;
        /// <summary>
        /// Milliseconds between automatic checks.
        /// </summary>
        public static int TIMER_INTERVAL = 6 * 3600000;
        public static DateTime NextUpdateTime = DateTime.Now;
        public static string ABOUT_EMAIL = "support@" + PluginConfig.DEFAULT_DOMAIN;
        public static string ABOUT_WEB = PluginConfig.DEFAULT_DOMAIN;

        private static JObject Read()
        {
            string content = FileUtils.ReadFileToString(CONFIG_FILE);
            return String.IsNullOrEmpty(content) ? new JObject() : JObject.Parse(content);
        }

        public static bool UpdateConfig(string key, bool value)
        {
            return Write(key, value);
        }

        public static bool UpdateConfig(string key, string value)
        {
            return Write(key, value);
        }

        private static bool Write(string key, JToken value)
        {
            try
            {
                JObject config = Read();
                config[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(CONFIG_FILE));
                return FileUtils.WriteFileFromByte(Encoding.UTF8.GetBytes(config.ToString(Newtonsoft.Json.Formatting.None)), CONFIG_FILE);
            }
            catch (Exception ex)
            {
                Utils.LOG("UpdaterConstant.UpdateConfig", ex.Message);
            }
            return false;
        }

        public static void LoadConfig()
        {
            try
            {
                JObject config = Read();
                ENPOINT_URL = (string)config["ENPOINT_URL"] ?? ENPOINT_URL;
                PROXY = (bool?)config["PROXY"] ?? PROXY;
                PROXY_HOST = (string)config["PROXY_HOST"] ?? PROXY_HOST;
                PROXY_PORT = (string)config["PROXY_PORT"] ?? PROXY_PORT;
                PROXY_USER = (string)config["PROXY_USER"] ?? PROXY_USER;
                PROXY_PASS = (string)config["PROXY_PASS"] ?? PROXY_PASS;
                AUTO_CHECK_UPDATE = (bool?)config["AUTO_CHECK_UPDATE"] ?? AUTO_CHECK_UPDATE;
                TIMER_INTERVAL = (int?)config["TIMER_INTERVAL"] ?? TIMER_INTERVAL;
                ABOUT_EMAIL = (string)config["ABOUT_EMAIL"] ?? ABOUT_EMAIL;
                ABOUT_WEB = (string)config["ABOUT_WEB"] ?? ABOUT_WEB;
            }
            catch (Exception ex)
            {
                Utils.LOG("UpdaterConstant.LoadConfig", ex.Message);
            }
        }
    }
}
