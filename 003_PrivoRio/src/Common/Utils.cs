/*
 * Writes timestamped lines to a per-day log file under the user's application data folder, and
 * builds diagnostic text: a JSON summary of the machine and a detailed dump of an exception.
 * LogException gathers the message, the inner exception and the file-and-line frames from
 * GetAllFootprints, then hands everything to LOG, which is the single writer of the log file.
 * Every logging path swallows its own errors, so logging never throws into the caller.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace PrivoRio.Common
{
    /// <summary>
    /// Các hàm tiện ích: ghi log và lấy thông tin máy tính
    /// </summary>
    public class Utils
    {
        // Log categories (first argument of LOG)
        public const string KEY_CREDENTIALS = "CREDENTIALS";
        public const string KEY_SIGNATURE = "SIGNATURE";
        // Keys of the signature labels in LanguageOption.LANGUAGE_DICT (the LanguageOption constants)
        public const string KEY_DESCRPTION = LanguageOption.LABEL_SIG_SIGNER;
        public const string KEY_EMAIL = LanguageOption.LABEL_SIG_MAIL;
        public const string KEY_COMPANY = LanguageOption.LABEL_SIG_ORGANIZATION;
        public const string KEY_POSITION = LanguageOption.LABEL_SIG_POSITION;
        public const string KEY_SIGNED_TIME = LanguageOption.LABEL_SIG_SIGNING_TIME;
        public const string KEY_ENCRYPT_PDF = "ENCRYPT_PDF";
        public const string KEY_CONNECTION = "CONNECTION";
        public const string KEY_OTP = "OTP";

        static string pathLogFolder;
        static string pathLogFile;

        /// <summary>
        /// The file name is fixed when the class is first used, so a process that keeps running
        /// past midnight keeps appending to the earlier day's file.
        /// </summary>
        static Utils()
        {
            pathLogFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Logs";
            pathLogFile = Path.Combine(pathLogFolder, DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        #region Log

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LOG(string funcName, string log)
        {
            // A failure to create the folder or append is only printed to the console. Callers
            // such as FileUtils rely on LOG never throwing.
            try
            {
                //folder log
                if (!Directory.Exists(pathLogFolder))
                {
                    Directory.CreateDirectory(pathLogFolder);
                }

                // Each entry starts with local time, then the category or function name, then the
                // text, separated by " : ".
                string logMessage = DateTime.Now.ToString() + " : " + funcName + " : " + log;

                File.AppendAllText(pathLogFile, logMessage + Environment.NewLine);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion


        /// <summary>
        /// Hàm lấy thông tin máy tính (tên máy, hệ điều hành, MAC Address) dạng JSON
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetComputerInfo()
        {
            string macAddress = "";
            string computerName = Environment.MachineName;
            string osInfo = Environment.OSVersion.ToString();

            // An interface that throws anywhere in this block is simply skipped by the empty
            // catch.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                try
                {
                    // Indexing the first gateway throws when an interface has none, which skips
                    // interfaces without a default route.
                    var info = nic.GetIPProperties().GatewayAddresses[0];
                    if (info != null && !info.Address.ToString().Equals("0.0.0.0"))
                    {
                        if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            foreach (UnicastIPAddressInformation ip in nic.GetIPProperties().UnicastAddresses)
                            {
                                if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    // The MAC is overwritten on each match, so with several
                                    // qualifying Wi-Fi or Ethernet adapters the last one
                                    // enumerated wins. With none, the field stays empty.
                                    macAddress = nic.GetPhysicalAddress().ToString();
                                }
                            }
                        }
                    }


                }
                catch (Exception) { }
            }

            // The JSON object carries the properties macAddress, computerName and osInfo.
            return JsonConvert.SerializeObject(new ComputerInfo(computerName, osInfo, macAddress));
        }

        /// <summary>
        /// Ghi log thông tin chi tiết của một Exception
        /// </summary>
        /// <param name="functionName">Tên (Method) có xuất hiện Exception</param>
        /// <param name="ex">Thông tin Exception</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogException(string functionName, Exception ex)
        {
            try
            {
                string innerStackTrace = "";
                string innerMessage = "";
                string message = "";

                string footprint = "";

                // Each read of InnerException is wrapped separately because it is null when there
                // is no inner exception. The resulting NullReferenceException leaves the matching
                // string empty.
                try
                {
                    innerMessage = ex.InnerException.Message;
                }
                catch (Exception e1) { }

                try
                {
                    innerStackTrace = ex.InnerException.StackTrace;
                }
                catch (Exception e1) { }

                try
                {
                    footprint = GetAllFootprints(ex);
                }
                catch (Exception e3) { }

                message = @"Source : " + ex.ToString() + @"; "
                        + @"Message : " + ex.Message + @"; "
                        + @"innerStackTrace : " + innerStackTrace + @"; "
                        + @"innerMessage : " + innerMessage + @"; "
                        + @"StackTrace : " + ex.StackTrace + @"; "
                        + @"footprint : " + footprint;

                // The whole text is wrapped in braces and written as one LOG entry under the given
                // function name.
                message = @"Unhandle error at : { " + message + " }";

                LOG(functionName, message);
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Lấy stacktrace chi tiết của một exception
        /// </summary>
        /// <param name="x"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAllFootprints(Exception x)
        {
            // Passing true asks for file and line data, which is available only when debugging
            // symbols are present.
            var st = new StackTrace(x, true);
            var frames = st.GetFrames();
            var traceString = new StringBuilder();

            foreach (var frame in frames)
            {
                // Frames without a line number are skipped, so without symbols the result may be
                // empty.
                if (frame.GetFileLineNumber() < 1)
                    continue;

                traceString.Append("File: " + frame.GetFileName());
                traceString.Append(", Method:" + frame.GetMethod().Name);
                traceString.Append(", LineNumber: " + frame.GetFileLineNumber().ToString());
                // Each kept frame ends with an arrow separator, so the result has a trailing "
                // -->  ".
                traceString.Append("  -->  ");
            }

            return traceString.ToString();
        }

    }

    /// <summary>
    /// Data holder that GetComputerInfo serializes to JSON.
    /// </summary>
    public class ComputerInfo
    {
        public string macAddress { get; set; }
        public string computerName { get; set; }
        public string osInfo { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComputerInfo(string computerName, string osInfo, string macAddress)
        {
            this.computerName = computerName;
            this.osInfo = osInfo;
            this.macAddress = macAddress;
        }
    }

}
