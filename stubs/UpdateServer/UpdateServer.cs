// Stand-in for the tray updater's update server (001_SydeDex, PluginUpdater.common.Updater and
// PluginConfig.UpdateLicenseInfo), which can't be had. A small HTTP server on 127.0.0.1 that answers
// the version check and the installer-info upload from what it is sent and the version it is started
// with, and serves the installer file it is given.
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        private readonly Version version;
        private readonly string installer;

        public UpdateServer(int port, string version, string installer)
        {
            baseUrl = "http://127.0.0.1:" + port + "/";
            this.version = new Version(version);
            this.installer = Path.GetFullPath(installer);
            listener.Prefixes.Add(baseUrl);
        }

        /// <summary>
        /// usage: UpdateServer PORT VERSION INSTALLER_FILE (serves until killed)
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: UpdateServer PORT VERSION INSTALLER_FILE");
                Environment.Exit(2);
            }
            new UpdateServer(int.Parse(args[0]), args[1], args[2]).Start();
            Console.WriteLine("update server on http://127.0.0.1:" + args[0] + "/, version " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Handle(listener.GetContext());
                    }
                    catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Console.WriteLine(context.Request.HttpMethod + " " + path);
            byte[] body;
            try
            {
                if (path == "/download/" + Path.GetFileName(installer))
                {
                    body = File.ReadAllBytes(installer);
                    context.Response.ContentType = "application/octet-stream";
                }
                else if (path == "/plugin/check-update" || path == "/plugin/installer-info")
                {
                    string request = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    JObject json = JObject.Parse(request);
                    JObject answer = path == "/plugin/check-update" ? CheckUpdate((string)json["version"]) : InstallerInfo(json);
                    body = Encoding.UTF8.GetBytes(answer.ToString());
                    context.Response.ContentType = "application/json";
                }
                else
                {
                    context.Response.StatusCode = 404;
                    body = new byte[0];
                }
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 400;
                body = Encoding.UTF8.GetBytes(new JObject { ["code"] = 400, ["message"] = ex.Message }.ToString());
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private bool IsOlder(string clientVersion)
        {
            return !Version.TryParse(clientVersion, out Version v) || v < version;
        }

        /// <summary>
        /// 201 with the installer's data when the sent version is older than ours (or missing), else
        /// 200 with a message.
        /// </summary>
        private JObject CheckUpdate(string clientVersion)
        {
            if (!IsOlder(clientVersion))
            {
                return new JObject { ["code"] = 200, ["message"] = "Version " + clientVersion + " is the newest version." };
            }
            FileInfo file = new FileInfo(installer);
            return new JObject
            {
                ["code"] = 201,
                ["version"] = version.ToString(),
                ["releaseDate"] = file.LastWriteTime.ToString("dd/MM/yyyy"),
                ["size"] = file.Length,
                ["url"] = baseUrl + "download/" + file.Name
            };
        }

        /// <summary>
        /// Takes the installation's info (PluginCustomerInfo): 200 when it names its computer, and
        /// prints it.
        /// </summary>
        private JObject InstallerInfo(JObject info)
        {
            if (String.IsNullOrEmpty((string)info["ComputerName"]))
            {
                return new JObject { ["code"] = 400, ["message"] = "ComputerName missing" };
            }
            Console.WriteLine(info.ToString());
            return new JObject { ["code"] = 200 };
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
