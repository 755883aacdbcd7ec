using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrivoRio.Common;
using WebSocketsCmd.Server;

namespace DocumentScanner
{
    /// <summary>
    /// The documents a web page hands over: each is kept in DocumentHandle.TEMP_FOLDER and opened in
    /// its program through the shell; the page then polls for the ones changed on disk (less its
    /// ignore list), lists, previews (Base64) and deletes them. Files are named by their file name.
    /// </summary>
    public class Scanner
    {
        // Args: [0] file name, [1] the document as Base64. Answers the file name.
        public string OpenDocument(JArray jArray)
        {
            List<string> args = DocumentSigner.JArrayToArray(jArray);
            if (args.Count < 2 || string.IsNullOrEmpty(args[0]) || string.IsNullOrEmpty(args[1]))
            {
                return DocumentSigner.CreateJsonResult(-1, "", DocumentSigner.ERR_WRONG_ARGS);
            }
            try
            {
                string fileName = Path.GetFileName(args[0]);
                string path = DocumentHandle.GetPath(fileName);
                Directory.CreateDirectory(DocumentHandle.TEMP_FOLDER);
                File.WriteAllBytes(path, Convert.FromBase64String(args[1]));
                lock (DocumentHandle.handedOver)
                {
                    DocumentHandle.handedOver[fileName] = File.GetLastWriteTimeUtc(path);
                    // The shell opens the document in its program; under Mono on Linux that is xdg-open.
                    ProcessStartInfo shell = Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + path + "\"") { UseShellExecute = false } : new ProcessStartInfo(path) { UseShellExecute = true };
                    DocumentHandle.opened[fileName] = Process.Start(shell);
                }
                return DocumentSigner.CreateJsonResult(0, fileName, "");
            }
            catch (Exception ex)
            {
                Utils.LOG("OpenDocument", ex.Message);
                return DocumentSigner.CreateJsonResult(-1, "", ex.Message);
            }
        }

        public string OpenDwgDocument(JArray jArray)
        {
            return OpenDocument(jArray);
        }

        public string OpenDocumentLSN(JArray jArray)
        {
            return OpenDocument(jArray);
        }

        // Args: [0] file name. Answers "1" while the program it was opened in still runs, else "0".
        public string CheckThread(JArray jArray)
        {
            List<string> args = DocumentSigner.JArrayToArray(jArray);
            Process process = null;
            lock (DocumentHandle.handedOver)
            {
                if (args.Count > 0 && args[0] != null)
                {
                    DocumentHandle.opened.TryGetValue(Path.GetFileName(args[0]), out process);
                }
            }
            bool running = false;
            try
            {
                running = process != null && !process.HasExited;
            }
            catch (Exception ex)
            {
                Utils.LOG("CheckThread", ex.Message);
            }
            return DocumentSigner.CreateJsonResult(0, running ? "1" : "0", "");
        }

        // Answers the names of the documents changed on disk since they were handed over, less
        // the names on the ignore list.
        public string HandleFile(List<string> ignoreListFiles)
        {
            List<string> changed = new List<string>();
            lock (DocumentHandle.handedOver)
            {
                foreach (KeyValuePair<string, DateTime> document in DocumentHandle.handedOver)
                {
                    string path = DocumentHandle.GetPath(document.Key);
                    if (ignoreListFiles != null && ignoreListFiles.Contains(document.Key))
                    {
                        continue;
                    }
                    if (File.Exists(path) && File.GetLastWriteTimeUtc(path) > document.Value)
                    {
                        changed.Add(document.Key);
                    }
                }
            }
            return DocumentSigner.CreateJsonResult(0, JsonConvert.SerializeObject(changed), "");
        }

        // Args: [0] file name.
        public bool DeleteFile(JArray jArray)
        {
            List<string> args = DocumentSigner.JArrayToArray(jArray);
            if (args.Count < 1 || string.IsNullOrEmpty(args[0]))
            {
                return false;
            }
            try
            {
                string fileName = Path.GetFileName(args[0]);
                string path = DocumentHandle.GetPath(fileName);
                if (!File.Exists(path))
                {
                    return false;
                }
                File.Delete(path);
                lock (DocumentHandle.handedOver)
                {
                    DocumentHandle.handedOver.Remove(fileName);
                    DocumentHandle.opened.Remove(fileName);
                }
                return true;
            }
            catch (Exception ex)
            {
                Utils.LOG("DeleteFile", ex.Message);
                return false;
            }
        }

        // No args. Answers the names of the documents in the folder.
        public string GetAllFiles(JArray jArray)
        {
            List<string> files = new List<string>();
            if (Directory.Exists(DocumentHandle.TEMP_FOLDER))
            {
                foreach (string file in Directory.GetFiles(DocumentHandle.TEMP_FOLDER))
                {
                    files.Add(Path.GetFileName(file));
                }
            }
            return DocumentSigner.CreateJsonResult(0, JsonConvert.SerializeObject(files), "");
        }

        // Args: [0] file name. Answers the document as Base64.
        public string GetFilePreview(JArray jArray)
        {
            List<string> args = DocumentSigner.JArrayToArray(jArray);
            if (args.Count < 1 || string.IsNullOrEmpty(args[0]))
            {
                return DocumentSigner.CreateJsonResult(-1, "", DocumentSigner.ERR_WRONG_ARGS);
            }
            try
            {
                return DocumentSigner.CreateJsonResult(0, Convert.ToBase64String(File.ReadAllBytes(DocumentHandle.GetPath(args[0]))), "");
            }
            catch (Exception ex)
            {
                Utils.LOG("GetFilePreview", ex.Message);
                return DocumentSigner.CreateJsonResult(-1, "", ex.Message);
            }
        }
    }
}
