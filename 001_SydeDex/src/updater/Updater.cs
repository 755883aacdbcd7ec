using log4net;
using Newtonsoft.Json;
using RestSharp;
using SydeDex.common;
using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace PluginUpdater.common
{
    /// <summary>
    /// Asks the update server whether a newer version than the installed one exists, and downloads
    /// its installer.
    /// </summary>
    public class Updater
    {
        private static readonly ILog _LOG = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
        private static string _errorMsg = "";
        private static int _msgType = MessageDialog.INFO_MESSAGE;

        /// <summary>
        /// The installed version, as the installer wrote it in the registry.
        /// </summary>
        public static string GetCurrentVersion()
        {
            return Utils.GetPluginRegValue("Version");
        }

        public static string GetErrorMsg()
        {
            return _errorMsg;
        }

        public static int GetMsgType()
        {
            return _msgType;
        }

        private static IWebProxy GetProxy()
        {
            if (!UpdaterConstant.PROXY)
            {
                return null;
            }
            Uri myUri = new Uri("http://" + UpdaterConstant.PROXY_HOST + ":" + UpdaterConstant.PROXY_PORT);
            return new WebProxy(myUri, true, new string[] { }, new NetworkCredential(UpdaterConstant.PROXY_USER, UpdaterConstant.PROXY_PASS));
        }

        /// <summary>
        /// True when the server names a newer version; MainDialog then holds its data. Otherwise
        /// GetErrorMsg and GetMsgType tell why.
        /// </summary>
        public static bool CheckForUpdate()
        {
            _msgType = MessageDialog.ERROR_MESSAGE;
            try
            {
                RestClient client = new RestClient(UpdaterConstant.ENPOINT_URL + UpdaterConstant.CHECK_UPDATE);
                client.Proxy = GetProxy();
                RestRequest request = new RestRequest(Method.POST);
                request.AddParameter("application/json", JsonConvert.SerializeObject(new { version = GetCurrentVersion() }), ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                if (response.ErrorException != null || response.StatusCode != HttpStatusCode.OK)
                {
                    _errorMsg = $"{(int)response.StatusCode} {response.StatusCode} - {response.ErrorMessage}";
                    _LOG.Error("CheckForUpdate: " + _errorMsg);
                    return false;
                }
                _LOG.Info("Server response=" + response.Content);
                UpdateResponse updateResponse = JsonConvert.DeserializeObject<UpdateResponse>(response.Content);
                if (updateResponse.code == 201)
                {
                    MainDialog.UpdateInfo = updateResponse;
                    return true;
                }
                _msgType = updateResponse.code == 200 ? MessageDialog.INFO_MESSAGE : MessageDialog.ERROR_MESSAGE;
                _errorMsg = updateResponse.message;
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                _LOG.Error("CheckForUpdate error. Message=" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Writes the installer MainDialog.UpdateInfo names into the updater's folder, reporting the
        /// percentage done, and returns its path.
        /// </summary>
        public static string DownloadInstaller(Action<int> progress)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Utils.UPDATE_FOLDER + "\\" + Utils.AUTO_UPDATE_EXE;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MainDialog.UpdateInfo.url);
            request.Proxy = GetProxy();
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                long total = response.ContentLength > 0 ? response.ContentLength : MainDialog.UpdateInfo.size;
                byte[] buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    done += read;
                    progress(total > 0 ? (int)(done * 100 / total) : 0);
                }
            }
            progress(100);
            return path;
        }
    }
}
