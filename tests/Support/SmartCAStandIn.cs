using System;
using System.Diagnostics;
using System.IO;

namespace Security.Tests.Support
{
    /// <summary>
    /// Starts stubs/SmartCAServer/smartca_server.py once per test run on 127.0.0.1 (a free port,
    /// 10 minutes at most) and points SmartCAAPI at it through SMARTCA_SERVICE_URL. Call Start()
    /// before the first use of PrivoRio.SmartCA.SmartCAAPI: service_url is read once.
    /// </summary>
    public static class SmartCAStandIn
    {
        public const string User = "user01";
        static readonly Lazy<string> url = new Lazy<string>(Launch);

        public static string Start() => url.Value;

        static string Launch()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "SmartCAServer", "smartca_server.py")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/')) ?? throw new FileNotFoundException("smartca_server.py");
            var p = Process.Start(new ProcessStartInfo("python3",
                $"\"{Path.Combine(dir, "stubs", "SmartCAServer", "smartca_server.py")}\" --port 0 --user {User} --lifetime 600")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            p.BeginErrorReadLine();
            EventHandler stop = (s, e) => { try { p.Kill(); } catch (Exception) { } };
            AppDomain.CurrentDomain.DomainUnload += stop;
            AppDomain.CurrentDomain.ProcessExit += stop;
            string line = p.StandardOutput.ReadLine() ?? throw new InvalidOperationException("SmartCA stand-in did not start");
            string baseUrl = line.Substring(line.IndexOf("http", StringComparison.Ordinal)) + "SAPI/api/";
            Environment.SetEnvironmentVariable("SMARTCA_SERVICE_URL", baseUrl);
            return baseUrl;
        }
    }
}
