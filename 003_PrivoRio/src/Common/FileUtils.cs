/*
 * Small static helpers that read a file into bytes or a single string, and write bytes to a file.
 * Each helper catches its own exceptions and reports failure by returning null or false, so
 * callers must check the result. Read failures are logged through Utils.LOG, while write failures
 * go only to the console.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace PrivoRio.Common
{
    /// <summary>
    /// Class phụ trợ cho file
    /// </summary>
    public class FileUtils
    {
        /// <summary>
        /// Đọc file thành dạng byte array
        /// </summary>
        /// <param name="filePath">Đường dẫn file</param>
        public static byte[] ReadFileToByte(string filePath)
        {
            // Both guard checks below throw only to reach the catch, so a null, empty or missing
            // path ends as a log entry and a null return, never an exception.
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new ArgumentNullException(CommonStrings.MSG_FILE_PATH_NOT_NULL);
                }

                if (!File.Exists(filePath))
                {
                    throw new NullReferenceException(CommonStrings.MSG_FILE_NOT_EXISTS);
                }


                // An existing but empty file yields a zero-length array, not null.
                return File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                Utils.LOG("Không thể đọc file", ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Đọc file thành dạng String
        /// </summary>
        /// <param name="filePath">Đường dẫn file</param>
        public static String ReadFileToString(string filePath)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new ArgumentNullException(CommonStrings.MSG_FILE_PATH_NOT_NULL);
                }
                           
                if(!File.Exists(filePath))
                {
                    throw new NullReferenceException(CommonStrings.MSG_FILE_NOT_EXISTS);
                }
                

                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing.
                using (var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var bs = new BufferedStream(fs))
                using (var sr = new StreamReader(bs))
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    string value;
                    // ReadLine drops line endings and nothing is appended between lines, so a file
                    // holding "a", newline, "b" returns "ab".
                    while ((value = sr.ReadLine()) != null)
                    {
                        stringBuilder.Append(value);
                    }

                    return stringBuilder.ToString();
                }
            }
            catch (Exception ex)
            {
                Utils.LOG("Không thể đọc file", ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Ghi byte array ra ổ cứng
        /// </summary>
        public static bool WriteFileFromByte(byte[] data, string filePath)
        {
            bool result = false;
            try
            {
                // Empty data also counts as invalid. It is caught below before any stream is
                // opened, so the result stays false and the target file is untouched.
                if (data == null || data.Length == 0)
                {
                    throw new ArgumentNullException(CommonStrings.MSG_ERROR_INPUTDATA);
                }

                // FileMode.Create truncates an existing file. The result becomes true only after
                // the write and flush succeed.
                using (FileStream outputFileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    var writer = new BinaryWriter(outputFileStream);
                    writer.Write(data);
                    writer.Flush();

                    result = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return result;
        }


    }
}
