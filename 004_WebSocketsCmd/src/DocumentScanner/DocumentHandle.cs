using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PrivoRio.Common;

namespace DocumentScanner
{
    /// <summary>
    /// The one temporary folder that keeps the documents a web page hands over, with the time each
    /// was handed over and the program it was opened in. Start-up empties the folder.
    /// </summary>
    public class DocumentHandle
    {
        public static string TEMP_FOLDER = Path.Combine(Path.GetTempPath(), "DocumentScanner");

        // file name -> last write time (UTC) when it was handed over
        internal static Dictionary<string, DateTime> handedOver = new Dictionary<string, DateTime>();
        // file name -> program the shell opened it in
        internal static Dictionary<string, Process> opened = new Dictionary<string, Process>();

        internal static string GetPath(string fileName)
        {
            return Path.Combine(TEMP_FOLDER, Path.GetFileName(fileName));
        }

        public static void deleteTempFiles()
        {
            try
            {
                if (!Directory.Exists(TEMP_FOLDER))
                {
                    return;
                }
                foreach (string file in Directory.GetFiles(TEMP_FOLDER))
                {
                    File.Delete(file);
                }
                lock (handedOver)
                {
                    handedOver.Clear();
                    opened.Clear();
                }
            }
            catch (Exception ex)
            {
                Utils.LOG("deleteTempFiles", ex.Message);
            }
        }
    }
}
