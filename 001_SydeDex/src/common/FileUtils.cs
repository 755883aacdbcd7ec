/*
 * Static helpers that read a whole file as bytes or as one string, and write a byte array to a
 * file. Each one turns failure into a null or false result instead of letting an exception escape.
 * The string reader logs its failures through Utils.LOG, the byte writer prints them to the
 * console, and the byte reader drops them silently.
 */
using System;
using System.IO;
using System.Text;
using SydeDex.common;
using static SydeDex.common.Utils;

namespace SydeDex.common
{
    public class FileUtils
    {
        public static byte[] ReadFileToByte(string filePath)
        {
            byte[] fileData = null;
            // The two checks throw only so that control jumps to the empty catch. A null or empty
            // path, a missing file or a read error all return null, so callers must check for
            // null.
            try
            {
                if (String.IsNullOrEmpty(filePath))
                {
                    throw new ArgumentNullException("File name is null");
                }
                if (!File.Exists(filePath))
                {
                    throw new NullReferenceException("File not found. check file name.");
                }
                fileData = File.ReadAllBytes(filePath);
            }
            catch (Exception)
            { }
            return fileData;
        }

        public static String ReadFileToString(String filePath)
        {
            try
            {
                if (String.IsNullOrEmpty(filePath))
                {
                    throw new ArgumentNullException("File name is null");
                }
                if (!File.Exists(filePath))
                {
                    throw new NullReferenceException("File not found. check file name.");
                }

                // FileShare.ReadWrite lets the file be read while another handle has it open for
                // writing.
                using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (BufferedStream bs = new BufferedStream(fs))
                using (StreamReader sr = new StreamReader(bs))
                {
                    StringBuilder result = new StringBuilder();
                    string line;
                    // Lines are appended with no separator. A file holding "en" and a trailing
                    // newline yields just "en", and a two-line file comes back joined into one
                    // line.
                    while ((line = sr.ReadLine()) != null)
                    {
                        result.Append(line);
                    }
                    return result.ToString();
                }
            }
            catch (Exception ex)
            {
                Utils.LOG("FileUtils.ReadFileToString", ex.Message);
            }
            return null;
        }

        public static bool WriteFileFromByte(byte[] data, String filePath)
        {
            bool result = false;
            try
            {
                // An empty array is rejected like null, so writing zero bytes returns false and
                // leaves any existing file untouched.
                if (data == null || data.Length == 0)
                {
                    throw new ArgumentNullException("Data null");
                }
                // FileMode.Create replaces an existing file. A missing parent folder makes the
                // constructor throw, which ends in a false result.
                using (FileStream Stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    BinaryWriter Writer = new BinaryWriter(Stream);
                    Writer.Write(data);
                    Writer.Flush();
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
