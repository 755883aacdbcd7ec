using System;
using System.IO;

namespace PluginConfig
{
    /// <summary>
    /// The plug-in's configuration folder, the one the tray updater keeps its config and licence
    /// files in (001 PluginConfig.CONFIG_FOLDER).
    /// </summary>
    public static class AppConfig
    {
        public static string CONFIG_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\NORVOVAN Plugin\\Config";

        /// <summary>
        /// Makes sure the configuration folder exists. Returns false when it cannot be made. The
        /// flag's meaning is not known: the one caller (Program.Main) passes false.
        /// </summary>
        public static bool Config(bool flag)
        {
            try
            {
                Directory.CreateDirectory(CONFIG_FOLDER);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
