/*
 * Provides two shared services: looking up a string value for the plugin in the registry, and
 * appending timestamped lines to a daily text log under roaming AppData. Registry failures go to
 * log4net, while LOG writes its own file and reports its own failures only to the console. Neither
 * method lets an exception reach the caller.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;

namespace SydeDex.common
{
    class Utils
    {
        public const string APP_NAME = "NORVOVAN-CA Plugin";
        public const string UPDATE_INFO_FILE = @"\autoupdate.dat";
        public const string UPDATE_FOLDER = @"\NORVOVAN Plugin\Updater";
        public const string AUTO_UPDATE_EXE = "PluginAutoUpdate.exe";
        /// <summary>
        /// Searches three places in order and stops at the first non-null value. It checks the
        /// machine key, then the machine key under WOW6432Node that holds 32-bit entries on 64-bit
        /// Windows, then the same path under the current user. Returns null if none of them has the
        /// value.
        /// </summary>
        public static string GetPluginRegValue(string regKey)
        {
            string path = string.Format(@"SOFTWARE\NORVOVAN Software\{0}", APP_NAME);
            string path6432 = string.Format(@"SOFTWARE\WOW6432Node\NORVOVAN Software\{0}", APP_NAME);
            string result = null;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        object v = key.GetValue(regKey);
                        if (v != null)
                        {
                            // A value stored as a non-string type, such as a DWORD, makes this
                            // cast throw. The catch below then ends the whole search and null is
                            // returned.
                            result = (string)v;
                        }
                    }
                }
                if (result == null)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path6432))
                    {
                        if (key != null)
                        {
                            object v = key.GetValue(regKey);
                            if (v != null)
                            {
                                result = (string)v;
                            }
                        }
                    }
                }
                if (result == null)
                {
                    //get profile
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
                    {
                        if (key != null)
                        {
                            object v = key.GetValue(regKey);
                            if (v != null)
                            {
                                result = (string)v;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _LOG.Error(ex);
            }
            return result;
        }

        //private Setting. Only use when log function ready
        private const string LOG_FOLDER = @"\NORVOVAN Plugin";
        /// <summary>
        /// Logger named after the declaring type, found by reflection when the static fields
        /// initialize.
        /// </summary>
        private static readonly ILog _LOG = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
        private static string pathLogFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + LOG_FOLDER;
        /// <summary>
        /// The date is fixed when the class initializes, in dd-MM-yyyy form. A process running past
        /// midnight keeps appending to the file named for the day it started.
        /// </summary>
        private static string pathLogFile = System.IO.Path.Combine(pathLogFolder, DateTime.Now.ToString("dd-MM-yyyy") + ".txt");
        public static void LOG(string funcName, string log)
        {
            try
            {
                //check create folder
                if (!Directory.Exists(pathLogFolder))
                {
                    Directory.CreateDirectory(pathLogFolder);
                }
                //write file
                /*
                 * TIME\tFUNCTION\tLOG\n
                 */
                string context = DateTime.Now.ToString() + "\t[" + funcName + "]\t" + log;
                // AppendAllText creates the file on first use. Each entry is local time, a tab,
                // the bracketed function name, a tab and the message.
                File.AppendAllText(pathLogFile, context + Environment.NewLine);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
