/*
 * Provides static helpers that read and write files, append timestamped lines to a per-day log
 * under the user's roaming application data folder, and turn a scan outcome into a JSON reply.
 * GetDataScanned reads a scanned file through ReadFileToByte and passes either its Base64 text or
 * a failure code to GetResult, which serializes a DataInfo object. The read helpers send failures
 * to LOG and return null instead of throwing, so callers must test for null. The log path is fixed
 * once by the static constructor.
 */
using Newtonsoft.Json;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using TwainDotNet;
using TwainDotNet.WinFroms;

namespace SelnoTra
{
    public class SelnoTraCommon
    {
        private static string pathLogFolder;
        private static string pathLogFile;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static SelnoTraCommon()
        {
            // This gives the Scanner\Logs folder under roaming application data; the folder is
            // created later by LOG, not here.
            pathLogFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Scanner\\Logs";
            // The date is read only once, when the type is first used, so a process running past
            // midnight keeps appending to the first day's file, whose name is eight digits of
            // year, month and day followed by .log.
            pathLogFile = Path.Combine(pathLogFolder, DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        // Hàm đọc file
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadFileToString(string filePath)
        {
            // Both checks below throw only to reach the catch, so an empty path or a missing file
            // is logged and ends in a null return.
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new ArgumentNullException("Filepath is not null or empty");
                }

                if (!File.Exists(filePath))
                {
                    throw new NullReferenceException("Filepath is not exist.");
                }

                // FileShare.ReadWrite lets the file be read while another process still holds it
                // open for writing.
                using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (BufferedStream bs = new BufferedStream(fs))
                    {
                        using (StreamReader sr = new StreamReader(bs))
                        {
                            StringBuilder stringBuilder = new StringBuilder();

                            string temp;
                            // ReadLine strips line endings and nothing adds them back, so a file
                            // with the lines "a" and "b" returns "ab".
                            while ((temp = sr.ReadLine()) != null)
                            {
                                stringBuilder.Append(temp);
                            }

                            return stringBuilder.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SelnoTraCommon.LOG("SelnoTraCommon.ReadFileToString", e.Message);
            }

            return null;
        }

        // Viết Log
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LOG(string funcName, string log)
        {
            // Any failure here, such as a folder that cannot be created, goes only to the console,
            // so logging never throws to its caller.
            try
            {
                if (!Directory.Exists(pathLogFolder))
                {
                    Directory.CreateDirectory(pathLogFolder);
                }

                // The timestamp uses the current culture's default date and time format.
                string text = DateTime.Now.ToString() + " | " + funcName + " | " + log;
                File.AppendAllText(pathLogFile, text + Environment.NewLine);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        // Hàm đọc file
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ReadFileToByte(string filePath)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new ArgumentNullException("Filepath is not null or empty");
                }

                if (!File.Exists(filePath))
                {
                    throw new NullReferenceException("Filepath is not exist.");
                }

                return File.ReadAllBytes(filePath);
            }
            catch (Exception e)
            {
                SelnoTraCommon.LOG("SelnoTraCommon.ReadFileToByte", e.Message);
            }

            // Any failure is logged and reported only as null.
            return null;
        }

        // Hàm ghi file
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool WriteFileFromByte(byte[] data, string filePath)
        {
            // This stays false unless the write completes; errors go to the console, not to the
            // log file.
            bool isOk = false;

            try
            {
                // An empty array counts as a failure, so a zero-byte file is never written.
                if (data == null || data.Length == 0)
                {
                    throw new ArgumentNullException("Data is not null or empty");
                }

                // FileMode.Create truncates an existing file at filePath or creates a new one.
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    bw.Write(data);
                    bw.Flush();

                    isOk = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return isOk;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetResult(SCAN_RESULT code, string data, string type, string path)
        {
            // Codes without their own case, such as scUnknown and scFileNull, keep this default
            // message.
            var error = "Hxxxx Unknown";

            switch (code)
            {
                case SCAN_RESULT.scScanComplete:
                    error = "H000 Không có lỗi";
                    break;
                case SCAN_RESULT.scInvalidArg:
                    error = "H001 Tham số đầu vào nhận giá trị sai";
                    break;
                case SCAN_RESULT.scNoScannerAvailable:
                    error = "H002 Máy scan đang sử dụng bởi một tiến trình khác";
                    break;
                case SCAN_RESULT.scScanFailed:
                    error = "H003 Quá trình scan bị lỗi";
                    break;
                case SCAN_RESULT.scUserCancel:
                    error = "H004 Người dùng hủy thao tác";
                    break;
                case SCAN_RESULT.scUnknown:
                    break;
            }

            // The enum is stored as its integer value, so JSON readers see a number rather than
            // the member name.
            DataInfo dataInfo = new DataInfo
            {
                code = (int)code,
                data = data,
                type = type,
                error = error,
                path = path
            };

            return JsonConvert.SerializeObject(dataInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDataScanned(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                // An empty path stops here before any file access, and the reply carries no type.
                return GetResult(SCAN_RESULT.scInvalidArg, null, null, path);
            }

            byte[] bytes = SelnoTraCommon.ReadFileToByte(path);
            
            if (bytes != null)
            {
                // The whole file is sent as Base64 text, about a third larger than the input:
                // every 3 bytes become 4 characters. The type is always reported as PDF, and the
                // file content is not checked.
                return GetResult(SCAN_RESULT.scScanComplete, Convert.ToBase64String(bytes), "PDF", path);
            }

            // A null from ReadFileToByte covers both a missing and an unreadable file; scFileNull
            // has no case in GetResult, so its message is the default one.
            return GetResult(SCAN_RESULT.scFileNull, null, "PDF", path);
        }
    }
}
