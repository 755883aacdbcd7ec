/*
 * Converts between objects and JSON text, and between bytes, Base64 text and strings. The JSON
 * methods first try Newtonsoft's in-memory JsonConvert calls, and retry only when the caught
 * exception's message mentions System.OutOfMemoryException. The retry streams through a GUID-named
 * file in the system temp folder, which is deleted afterwards. EncodeBase64, Bytes2String and
 * String2Bytes also route their data through such temp files, while DecodeBase64 works in memory.
 * Failures are logged through Utils.LOG and give null or default(T), and the class has no fields,
 * so calls share no state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using PrivoRio;
using PrivoRio.Common;

namespace WebSocketsCmd.Server
{
    public class JsonConverter
    {
        /// <summary>
        /// Serializes obj with default JsonConvert settings. Returns null when serialization fails
        /// for a reason other than an out-of-memory message, or when the file fallback also fails.
        /// GC.Collect runs on every path before returning.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String ConvertObjectToJsonString(Object obj)
        {
            String result = null;
            try
            {
                result = JsonConvert.SerializeObject(obj);
            }
            catch(Exception ex)
            {
                
                    //Resolve Out of Memory
                Utils.LOG("ConvertObjectToJsonString: ", ex.Message);
                // Matches on the message text, not the exception type, so the fallback runs only
                // when that type name appears in the message; any other error leaves result null.
                if (ex.Message.Contains("System.OutOfMemoryException"))
                {
                    //Tao file moi 
                    
                    String filePath = null;
                    try
                    {
                        // A fresh GUID name keeps concurrent calls apart, and FileMode.CreateNew
                        // below throws rather than overwrite an existing file.
                        filePath = Path.GetTempPath() + Guid.NewGuid().ToString()+".tmp";
                        
                        using (var fileStream = File.Open(filePath, FileMode.CreateNew))
                        {
                            using (var streamWriter = new StreamWriter(fileStream))
                            {
                                using (JsonTextWriter jsonWriter = new JsonTextWriter(streamWriter))
                                {
                                    //If encounter exception: Use new JsonSerializer() to avoid limit converter
                                    var ser = new JsonSerializer();
                                    // IsoDateTimeConverter writes DateTime values as ISO 8601
                                    // strings, and Include keeps null members as explicit nulls in
                                    // the output.
                                    ser.Converters.Add(new IsoDateTimeConverter());
                                    ser.NullValueHandling = NullValueHandling.Include;

                                    //Write de-serialize object to file
                                    ser.Serialize(jsonWriter, obj);
                                    // Flushes the buffered JSON text to the file before the using
                                    // blocks end and the file is read back.
                                    streamWriter.Close();
                                }
                            }
                        }
                        //Read out result and delete temp file
                        result = File.ReadAllText(filePath);
                    }
                    catch(Exception ex2)
                    {
                        Utils.LOG("ConvertObjectToJsonString: ", ex2.Message);

                    }
                    // Runs after both success and failure of the fallback, so the temp file is
                    // removed either way. filePath is still null only if building the path threw,
                    // and File.Exists(null) returns false.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    
                }
            }

            Utils.LOG("ConvertObjectToJsonString", "AA");

            GC.Collect();
            return result;
        }


        /// <summary>
        /// Parses text into T and returns default(T), which is null for reference types such as
        /// JObject, on any failure, including when the out-of-memory fallback also fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T ConvertStringToObject<T>(String text)
        {
            try
            {
                T result = JsonConvert.DeserializeObject<T>(text);
                GC.Collect();
                return result;
            }
            catch(Exception ex)
            {
                Utils.LOG("ConvertStringToObject: ", ex.Message);
                //Resolve Out of Memory
                if (ex.Message.Contains("System.OutOfMemoryException"))
                {
                    //Tao file moi 

                    String filePath = null;
                    
                    try
                    {
                        filePath = Path.GetTempPath() + Guid.NewGuid().ToString() + ".tmp";

                        // The whole text is written out first so the JsonTextReader below can
                        // stream it from disk instead of from the string.
                        File.WriteAllText(filePath, text);

                        T fileResult;
                        using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {
                            using (var streamReader = new StreamReader(fileStream))
                            {
                                using (JsonReader jsonReader = new JsonTextReader(streamReader))
                                {
                                    //If encounter exception: Use new JsonSerializer() to avoid limit converter
                                    var ser = new JsonSerializer();
                                    // Ignore skips null JSON values instead of assigning them, so
                                    // matching members keep their initial values.
                                    ser.NullValueHandling = NullValueHandling.Ignore;

                                    //Write de-serialize object from file
                                    fileResult = ser.Deserialize<T>(jsonReader);
                                }
                            }
                        }
                        // Deletes the file on success before returning; the check after the catch
                        // covers the failure path.
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                        GC.Collect();
                        return fileResult;
                    }
                    catch (Exception ex2)
                    {
                        Utils.LOG("ConvertStringToObject: ", ex2.Message);
                    }
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    GC.Collect();
                    return default(T);
                }
            }
            GC.Collect();

            return default(T);
            
        }

        /// <summary>
        /// Lazily yields one T for each JSON object in the file, so the file opens only when
        /// enumeration starts and stays open until enumeration ends or the enumerator is disposed.
        /// After each Deserialize the reader sits on that object's closing brace, so objects nested
        /// inside it are not yielded on their own. For example, a file holding [{...},{...}] gives
        /// two items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> DeserializeIEnumerableOf<T>(string filePath) where T : class
        {
            using (var reader = new StreamReader(filePath))
            using (var jsonReader = new JsonTextReader(reader))
            {
                var jsonSerializer = JsonSerializer.Create();

                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == JsonToken.StartObject)
                    {
                        yield return jsonSerializer.Deserialize<T>(jsonReader);
                    }
                }
            }
        }
        /// <summary>
        /// Decodes Base64 text by writing it through a CryptoStream with FromBase64Transform into a
        /// MemoryStream. Logs and returns null if any step throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] DecodeBase64(String input)
        {
            byte[] decoded = null;
            try
            {
                using (var memory = new MemoryStream())
                {
                    using (var stream = memory)
                    using (var crypto = new CryptoStream(stream, new FromBase64Transform(), CryptoStreamMode.Write))
                    using (var writer = new StreamWriter(crypto))
                    {
                        writer.Write(input);
                        writer.Flush();
                        decoded = memory.ToArray();
                    }
                }
            }
            catch (Exception exx)
            {
                Utils.LOG("DecodeBase64: ", exx.Message);
            }
            return decoded;
        }

        /// <summary>
        /// Streams inFileName into outFileName as Base64 in 4096-byte reads, so neither file is
        /// held in memory whole. Exceptions propagate to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Encode(string inFileName, string outFileName)
        {
            ICryptoTransform base64Transform = new ToBase64Transform();

            using (var inFile = File.OpenRead(inFileName))
            using (var outFile = File.Create(outFileName))
            using (var base64 = new CryptoStream(outFile, base64Transform, CryptoStreamMode.Write))
            {
                var data = new byte[4096];
                int read;
                while ((read = inFile.Read(data, 0, data.Length)) > 0)
                    base64.Write(data, 0, read);

                // Emits the last partial 3-byte group with = padding. For example, 10 input bytes
                // are three full groups plus one leftover byte, giving 16 characters that end in
                // ==.
                base64.FlushFinalBlock();
            }
        }
        /// <summary>
        /// Base64-encodes input by handing it to FileUtils.WriteFileFromByte with one temp path,
        /// encoding that file into a second with Encode, and reading the text back. Returns null if
        /// any step throws, after deleting whichever temp files exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String EncodeBase64(byte[] input)
        {
            String fileTempInput = null;
            String fileTempOut = null;
            try
            {
                fileTempInput = Path.GetTempPath() + Guid.NewGuid().ToString() + ".tmp";
                fileTempOut = Path.GetTempPath() + Guid.NewGuid().ToString() + ".tmp";

                //Create temp file
                FileUtils.WriteFileFromByte(input, fileTempInput);

                //Optimize Big data encode
                Encode(fileTempInput, fileTempOut);

                String result = File.ReadAllText(fileTempOut);

                // Drops this method's reference to the array before GC.Collect; the caller's own
                // reference is unaffected.
                input = null;
                //Cleaner
                if (File.Exists(fileTempInput))
                {
                    File.Delete(fileTempInput);
                }

                if (File.Exists(fileTempOut))
                {
                    File.Delete(fileTempOut);
                }

                GC.Collect();

                return result;
            }
            catch(Exception ex)
            {
                Utils.LOG("EncodeBase64: ", ex.Message);
            }
            if (File.Exists(fileTempInput))
            {
                File.Delete(fileTempInput);
            }
            if (File.Exists(fileTempOut))
            {
                File.Delete(fileTempOut);
            }
            return null;
        }

        /// <summary>
        /// Turns bytes into text through a temp file read by StreamReader, which uses UTF-8 unless
        /// a byte order mark at the start names another encoding. Returns null on failure, and the
        /// temp file is deleted on both paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String Bytes2String(byte[] input)
        {
            String fileTemp = null;
            String result = null;
            try
            {
                //Create temp file
                fileTemp = Path.GetTempPath() + Guid.NewGuid().ToString() + ".tmp";
                FileUtils.WriteFileFromByte(input, fileTemp);

                using (StreamReader reader = new StreamReader(fileTemp))
                {
                    StringBuilder res = new StringBuilder();
                    char[] data = new char[4096];
                    int read;
                    // Reads 4096-char chunks into the StringBuilder until Read returns 0 at end of
                    // file.
                    while ((read = reader.Read(data, 0, data.Length)) > 0)
                    {
                        res.Append(data, 0, read);
                    }
                    result = res.ToString();
                }
            }
            catch(Exception ex)
            {
                Utils.LOG("Bytes2String: ", ex.Message);
            }
            if (File.Exists(fileTemp))
            {
                File.Delete(fileTemp);
            }

            return result;

        }

        /// <summary>
        /// Turns text into bytes through a temp file: File.WriteAllText writes the string as UTF-8
        /// without a byte order mark, and FileUtils.ReadFileToByte then reads that file. Returns
        /// null on failure, and the file is deleted on both paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] String2Bytes(String input)
        {
            String fileTemp = null;
            byte[] result = null;
            try
            {
                //Create temp file
                fileTemp = Path.GetTempPath() + Guid.NewGuid().ToString() + ".tmp";
                
                File.WriteAllText(fileTemp, input);
                result = FileUtils.ReadFileToByte(fileTemp);
                
            }
            catch (Exception ex)
            {
                Utils.LOG("Bytes2String: ", ex.Message);
            }

            if (File.Exists(fileTemp))
            {
                File.Delete(fileTemp);
            }

            return result;

        }
            

    }
}
