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
        /// Makes sure the configuration folder exists; with reset, empties it first.
        /// Returns false when the folder cannot be made.
        /// </summary>
        public static bool Config(bool reset)
        {
            try
            {
                if (reset && Directory.Exists(CONFIG_FOLDER))
                    Directory.Delete(CONFIG_FOLDER, true);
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
