using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using PluginUpdater.common;
using PrivoRio.SmartCA;

namespace SydeDex.common
{
    public class PluginConfig
    {
        private static readonly ILog _LOG = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
        public static String CONFIG_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\NORVOVAN Plugin\\Config";
        private const String LICENSE_CONFIG_FILE_NAME = "license.dat";
        private const String CONFIG_FILE_NAME = "config_file.dat";
        public const String LICENSE_FILE_NAME = "config_file_license.dat";
        public const String DEFAULT_DOMAIN = "sign-service.example";
        private const String LOG_FOLDER = "\\NORVOVAN Plugin\\Config";

        /// <summary>
        /// Returns null on any failure; callers treat null as "nothing to save".
        /// </summary>
        private static PluginCustomerInfo GetInfo()
        {
            try
            {
                var certinfo = GetAllCerts();
                var installerInfo = GetComputerInfo();
                installerInfo.CertInfo = certinfo;
                installerInfo.PluginVersion = GetRegConfig("Version");
                var phath = GetRegConfig("Path");
                if (!String.IsNullOrEmpty(phath))
                {
                    installerInfo.PluginName = Path.GetFileNameWithoutExtension(phath);
                }
                installerInfo.InstallDate = DateTime.Now;
                return installerInfo;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Write-once: an existing non-empty config file is never overwritten, so InstallDate keeps
        /// the first run's time.
        /// </summary>
        public static void SaveInfo()
        {
            try
            {
                PluginCustomerInfo installerInfo = GetInfo();
                if (installerInfo == null)
                {
                    return;
                }

                string configFile = Path.Combine(CONFIG_FOLDER, CONFIG_FILE_NAME);

                // Check file exist -> not update
                if (File.Exists(configFile))
                {
                    // A zero-length file is treated as missing and gets rewritten.
                    long length = new FileInfo(configFile).Length;
                    if (length > 0)
                    {
                        return;
                    }
                }
                var json =  JsonConvert.SerializeObject(installerInfo);
                FileUtils.WriteFileFromByte(Encoding.UTF8.GetBytes(json), configFile);              
            }
            catch { }
        }

        /// <summary>
        /// Merges the license keys from the license file and the certificates in the current user's
        /// store into the stored customer info, then reports it to the server when needed. Every
        /// failure is swallowed.
        /// </summary>
        public static void UpdateLicenseKey()
        {
            try
            {
                PluginCustomerInfo customerInfo = null;

                string configPath = Path.Combine(CONFIG_FOLDER, LICENSE_FILE_NAME);
                string configFile = Path.Combine(CONFIG_FOLDER, CONFIG_FILE_NAME);

                // An empty or missing config file falls back to freshly collected machine info.
                string fileContent = FileUtils.ReadFileToString(configFile);
                if (string.IsNullOrEmpty(fileContent))
                {
                    customerInfo = GetInfo();
                } else {
                    customerInfo = JsonConvert.DeserializeObject<PluginCustomerInfo>(fileContent);
                }

                if (customerInfo != null)
                {
                    //---------------------------------- Update license key ----------------------------------
                    string licesnseKey = FileUtils.ReadFileToString(configPath);                                     

                    bool hasLicesnseChange = false;
                    if (!string.IsNullOrEmpty(licesnseKey))
                    {
                        if (!string.IsNullOrEmpty(customerInfo.Domain)) // OK
                        {

                            // Add to saved license. Only for different licience key
                           
                            List<LicenseKeyInfo> pluginLicenseKeyInfo = JsonConvert.DeserializeObject<List<LicenseKeyInfo>>(customerInfo.Domain);
                            List<LicenseKeyInfo> savedLicenseKeyInfo = JsonConvert.DeserializeObject<List<LicenseKeyInfo>>(licesnseKey);
                                                     
                            // Union of the two lists: existing entries keep their order and only
                            // unseen saved entries are appended.
                            foreach (LicenseKeyInfo s in savedLicenseKeyInfo)
                            {
                                if (!CheckDomainExist(pluginLicenseKeyInfo, s))
                                {
                                    hasLicesnseChange = true;
                                    pluginLicenseKeyInfo.Add(s);
                                }
                            }

                            if (hasLicesnseChange)
                            {
                                customerInfo.Domain = JsonConvert.SerializeObject(pluginLicenseKeyInfo);
                            }                          
                        }
                        else
                        {
                            // With no keys yet, the license file content is copied as-is, without
                            // being parsed.
                            hasLicesnseChange = true;
                            customerInfo.Domain = licesnseKey;
                        }
                    } 
                   
                    // ------------------------------------ Update certs ----------------------------------

                    List<CertificateInfo> currentCertInfo = GetCertList();
                    bool hasCertChange = false;
                    if (!string.IsNullOrEmpty(customerInfo.CertInfo))
                    {
                        List<CertificateInfo> pluginCertInfo = JsonConvert.DeserializeObject<List<CertificateInfo>>(customerInfo.CertInfo);

                        // Add to saved cert list. Only for different serial
                        foreach (CertificateInfo cert in currentCertInfo)
                        {
                            if (!CheckCertExist(pluginCertInfo, cert))
                            {
                                hasCertChange = true;
                                pluginCertInfo.Add(cert);
                            }
                        }

                        if (hasCertChange)
                        {
                            customerInfo.CertInfo = JsonConvert.SerializeObject(pluginCertInfo);
                        }
                    }
                    else
                    {
                        // With no stored certificates, the whole current list replaces the empty
                        // value.
                        hasCertChange = true;
                        customerInfo.CertInfo = JsonConvert.SerializeObject(currentCertInfo);
                    }

                    // The merged data is posted when license keys or certificates were added, or
                    // when the flag file does not yet read "1". The flag is set only after the
                    // server answers code 200, so a refused or failed post is retried on the next
                    // call even if nothing changed.
                    if(hasLicesnseChange || hasCertChange || (GetRegLicenseVal() == false)) // Only update when certs or license key changed, or license not yet registered
                    {
                        String json = JsonConvert.SerializeObject(customerInfo);

                        // The config file is rewritten before the post, so merged keys and
                        // certificates are kept locally even when the server call fails.
                        FileUtils.WriteFileFromByte(Encoding.UTF8.GetBytes(json), configFile);

                        UpdateLicenseInfo(customerInfo);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Matches on serial number alone, case-insensitively; issuer is not compared, so equal
        /// serials from different issuers count as one certificate.
        /// </summary>
        private static bool CheckCertExist(List<CertificateInfo> certList, CertificateInfo cert)
        {
            foreach (CertificateInfo c in certList)
            {
                if (c.serial.ToLower().Equals(cert.serial.ToLower()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Two entries match only if the domain matches case-insensitively and official is the
        /// same, so the same domain with a different official flag is kept as a separate entry.
        /// </summary>
        private static bool CheckDomainExist(List<LicenseKeyInfo> licenseInfo, LicenseKeyInfo license)
        {
            foreach (LicenseKeyInfo licen in licenseInfo)
            {
                if (licen.Domain.ToLower().Equals(license.Domain.ToLower()) && licen.official == license.official)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks in HKLM, then the WOW6432Node view, then HKCU, and the first non-null value wins.
        /// A value that is not a string throws on the cast, and the catch returns whatever was
        /// found so far.
        /// </summary>
        private static string GetRegConfig(String keyName)
        {
            // Read 64bit client
            string subKey6432 = string.Format(@"SOFTWARE\NORVOVAN Software\NORVOVAN-CA Plugin");

            // Read client from 32bit
            string subKey32 = string.Format(@"SOFTWARE\WOW6432Node\NORVOVAN Software\NORVOVAN-CA Plugin");

            // Read from current user
            string subKeyCU = string.Format(@"SOFTWARE\NORVOVAN Software\NORVOVAN-CA Plugin");

            String regValue = null;
            try
            {
                using (RegistryKey rkey6432 = Registry.LocalMachine.OpenSubKey(subKey6432))
                {
                    if (rkey6432 != null)
                    {
                        // client 64bit
                        Object value = rkey6432.GetValue(keyName);
                        if (value != null)
                        {
                            regValue = (String)value;
                        }
                    }
                }

                // Not found -> check in client 32bit
                if (regValue == null)
                {
                    using (RegistryKey rkey32 = Registry.LocalMachine.OpenSubKey(subKey32))
                    {
                        if (rkey32 != null)
                        {
                            // client 32bit
                            Object value = rkey32.GetValue(keyName);
                            if (value != null)
                            {
                                regValue = (String)value;
                            }
                        }
                    }
                }

                // Not found -> check in client CU
                if (regValue == null)
                {
                    using (RegistryKey rkeyCU = Registry.CurrentUser.OpenSubKey(subKeyCU))
                    {
                        if (rkeyCU != null)
                        {
                            // client current user
                            Object value = rkeyCU.GetValue(keyName);
                            if (value != null)
                            {
                                regValue = (String)value;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return regValue;
        }

        /// <summary>
        /// The flag lives in license.dat in the config folder. It is true only when the trimmed
        /// content is exactly "1", and false when the file is missing or unreadable.
        /// </summary>
        private static Boolean GetRegLicenseVal()
        {
            string configFile = Path.Combine(CONFIG_FOLDER, LICENSE_CONFIG_FILE_NAME);
            try
            {
                string val = FileUtils.ReadFileToString(configFile);
                return val.Trim().Equals("1");
            }
            catch(Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Called only after the server answers code 200.
        /// </summary>
        private static void SetRegLicenseVal()
        {
            try
            {
                string configFile = Path.Combine(CONFIG_FOLDER, LICENSE_CONFIG_FILE_NAME);
                FileUtils.WriteFileFromByte(Encoding.UTF8.GetBytes("1"), configFile);
            }
            catch (Exception)
            {
            }
        }

        private static string GetAllCerts()
        {
            try
            {
                List<CertificateInfo> certList = GetCertList();
                String data = JsonConvert.SerializeObject(certList);
                return data;

            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Reads the current user's personal store. OpenExistingOnly keeps the store from being
        /// created when it is absent. Dates use the current culture's short date format.
        /// </summary>
        private static List<CertificateInfo> GetCertList()
        {
            try
            {
                var certList = new List<CertificateInfo>();
                using X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);
                foreach (X509Certificate2 mCert in store.Certificates)
                {
                    String serial = mCert.GetSerialNumberString();
                    String issuerCN = mCert.GetNameInfo(X509NameType.SimpleName, false);
                    String subjectCN = mCert.GetNameInfo(X509NameType.SimpleName, true);
                    String notAfter = mCert.NotAfter.ToShortDateString().Replace("//", "////");
                    String notBefore = mCert.NotBefore.ToShortDateString().Replace("//", "////");
                    // X509ContentType.Cert exports only the public certificate in DER form,
                    // without the private key.
                    string derData = Convert.ToBase64String(mCert.Export(X509ContentType.Cert));
                    if (serial == null || derData == null) return null;
                    CertificateInfo certInfo = new CertificateInfo(serial, derData, issuerCN, subjectCN, notBefore, notAfter);
                    certList.Add(certInfo);
                }
                return certList;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// If several interfaces qualify, the MAC of the last one wins. ClientMacAdress stays unset
        /// when none qualifies.
        /// </summary>
        private static PluginCustomerInfo GetComputerInfo()
        {
            PluginCustomerInfo updateInfo = new PluginCustomerInfo();
            updateInfo.ComputerName = System.Environment.MachineName;
            updateInfo.ClientOS = Environment.OSVersion.ToString();
            // Loop over each network interface, looking for an physical interface with a gateway configured
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                try
                {
                    // Does this interface have a Gateway configured?
                    GatewayIPAddressInformation gateway = (GatewayIPAddressInformation)n.GetIPProperties().GatewayAddresses[0];
                    if (gateway != null && !gateway.Address.ToString().Equals("0.0.0.0"))
                    {
                        // Make sure its not tunnel, loopback, etc (must be physical adapter to be of use?)
                        if (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            // Loop over each of the unicast IP addresses assigned via this network interface
                            UnicastIPAddressInformationCollection unicastIPAddresses = n.GetIPProperties().UnicastAddresses;

                            foreach (UnicastIPAddressInformation unicastIPAddress in unicastIPAddresses)
                            {
                                // Only take into account IPv4 (not IPV6) IP addresses
                                if (unicastIPAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    // PhysicalAddress.ToString gives hex digits without
                                    // separators, e.g. "001A2B3C4D5E".
                                    updateInfo.ClientMacAdress = n.GetPhysicalAddress().ToString();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return updateInfo;
        }

        /// <summary>
        /// Returns true only when the response body carries code 200. It throws only when the
        /// embedded certificate data cannot be decoded; every other failure returns false.
        /// </summary>
        public static Boolean UpdateLicenseInfo(PluginCustomerInfo installerInfo)
        {
            ServicePointManager.ServerCertificateValidationCallback += SslHelper.ValidateRemoteCertificate;

            byte[] data = null;
            string passwordForP12 = "";
            try
            {

                data = Convert.FromBase64String("<CLIENT_CERTIFICATE_P12_BASE64>");

                byte[] bytes = Convert.FromBase64String("<CLIENT_CERTIFICATE_PASSWORD_BASE64>");
                passwordForP12 = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception ex)
            {
                _LOG.Info("HandleQuery: Cannot parse ssl client certificate. " + ex.Message);
                throw new Exception(ex.Message, ex);
            }

            X509Certificate2 clientCertificate = new X509Certificate2();
            clientCertificate.Import(data, passwordForP12, X509KeyStorageFlags.Exportable);

            _LOG.Info(UpdaterConstant.ENPOINT_URL + UpdaterConstant.UPDATE_INSTALLER_INFO);
            RestClient client = new RestClient(UpdaterConstant.ENPOINT_URL + UpdaterConstant.UPDATE_INSTALLER_INFO);

            if (UpdaterConstant.PROXY)
            {
                _LOG.Info("Connect using proxy");
                try
                {
                    Uri myUri = new Uri("http://" + UpdaterConstant.PROXY_HOST + ":" + UpdaterConstant.PROXY_PORT);
                    WebProxy myWebProxy = new WebProxy(myUri, true, new string[] { }, new NetworkCredential(UpdaterConstant.PROXY_USER, UpdaterConstant.PROXY_PASS));
                    client.Proxy = myWebProxy;
                }
                catch (Exception ex)
                {
                    // The proxy is switched off in the stored config, so the next attempt connects
                    // directly.
                    UpdaterConstant.UpdateConfig("PROXY", false);
                    _LOG.Error("Cannot create proxy connection. error=" + ex.Message);
                    return false;
                }
            }
            else
            {
                _LOG.Info("Connect without proxy");
            }

            RestRequest request = new RestRequest();
            request.Method = Method.POST;
            request.AddHeader("Content-Type", "application/json");
            request.Parameters.Clear();
            String json = JsonConvert.SerializeObject(installerInfo);
            request.AddParameter("application/json", json, ParameterType.RequestBody);
            IRestResponse response = null;
            try
            {
                response = client.Execute(request);
            }
            catch (Exception ex)
            {
                _LOG.Error("HandleQuery: " + ex.Message);
                return false;
            }

            // Only transport errors are caught here. The HTTP status is not checked, so the
            // outcome comes from the code in the response body.
            if (response == null || response.ErrorException != null)
            {
                string message = $"{((int?)response?.StatusCode)} {response?.StatusCode} - {response?.ErrorMessage}";
                _LOG.Error("HandleQuery: " + message);
                return false;
            }

            String responseString = response.Content;
            _LOG.Info("Server response=" + responseString);
            if (!String.IsNullOrEmpty(responseString))
            {
                UpdateResponse updateResponse = null;
                try
                {
                    updateResponse = JsonConvert.DeserializeObject<UpdateResponse>(responseString);
                }
                catch (Exception ex)
                {
                    _LOG.Info("CheckForUpdate error. Message=" + ex.Message);
                    return false;
                }

                // Any code other than 200, including 201, leaves the flag unset, so the info is
                // posted again on the next run.
                switch (updateResponse.code)
                {
                    case 200:
                        SetRegLicenseVal();
                        return true;                       

                    case 201: // There following version

                        return false;

                    default:
                        return false;
                }
            }
            return false;
        }
    }
}
