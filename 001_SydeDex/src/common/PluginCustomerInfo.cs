/*
 * Declares two data-only classes with no behavior: one holds license key details (an official
 * flag, a domain and a validity window), the other holds plugin install and client machine
 * details.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Net.Sockets;
using SydeDex.common;
using RestSharp;
using log4net;
namespace SydeDex
{
    namespace common
    {
        public class LicenseKeyInfo
        {
            public bool official { get; set; }
            public string Domain { get; set; }
            /// <summary>
            /// The validity bounds are plain strings, so any date parsing or comparison is done by
            /// the code that reads them.
            /// </summary>
            public string validFrom { get; set; }
            public string validTo { get; set; }
        }
        public class PluginCustomerInfo
        {
            public DateTime InstallDate { get; set; }
            public string PluginVersion { get; set; }
            public string PluginName { get; set; }
            public string ClientOS { get; set; }
            public string ComputerName { get; set; }
            public string ClientMacAdress { get; set; }
            public string Domain { get; set; }
            public string CertInfo { get; set; }
        }
    }
}
