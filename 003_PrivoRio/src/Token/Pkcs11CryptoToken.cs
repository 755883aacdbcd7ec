/*
 * Finds a connected USB token by trying PKCS#11 driver DLLs from System32, and reads its
 * certificates through Pkcs11Interop. CheckToken tries candidates in this order: names cached from
 * earlier successes, DLLs registered as Windows CSPs, the configured comma-separated list, and
 * finally every DLL in System32 that loads as a PKCS#11 library. DetectToken does the per-DLL
 * probe, and on success it records curDllName and curSlotID and adds the name to the cache. That
 * cache, the configured list and the names already found not to be PKCS#11 live in a Pkcs11Driver
 * object. It is loaded from %AppData%\SignCoreData\config.cfg in the constructor and written back
 * there on a background thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using PrivoRio.Common;

namespace PrivoRio.Token
{
    /// <summary>
    /// Dùng thư viện Pkcs11Interop
    /// Link github: https://github.com/Pkcs11Interop/Pkcs11Interop/releases/download/V1.0.1/Pkcs11Interop_1.0.1.msi
    /// </summary>
    public class Pkcs11CryptoToken
    {
        /// <summary>
        /// Persistent state: dllList (configured names), dllFound (names that once found a token)
        /// and dllListNotPkcs11 (System32 files that failed to load). It is replaced by the
        /// deserialized config file when that file can be read.
        /// </summary>
        Pkcs11Driver _pkcs11Driver;

        /// <summary>
        /// Fallback driver name that CheckToken puts into dllList when the configured list is
        /// empty.
        /// </summary>
        static string _dllNameFixed = "FTSafesignCSP11";

        /// <summary>
        /// Shared Pkcs11Interop factories used to load libraries and build search attributes;
        /// static so the static helpers can use them too.
        /// </summary>
        static readonly Pkcs11InteropFactories Factories = new Pkcs11InteropFactories();

        /// <summary>
        /// Tên dll usb token đang kết nối
        /// </summary>
        public string curDllName { get; set; }

        /// <summary>
        /// SlotID đang sử dụng
        /// </summary>
        public ulong curSlotID { get; set; }
        /// <summary>
        /// Khởi tạo class CryptoToken để sử dụng các hàm trong class. 
        /// </summary>
        /// <param name="dllList">list tên dll phân tách nhau dấu phẩy.</param>
        public Pkcs11CryptoToken(string dllList)
        {
            // Starts from an empty driver object, so a missing, empty or unparsable config file
            // still leaves _pkcs11Driver non-null.
            _pkcs11Driver = new Pkcs11Driver();
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SignCoreData";
            byte[] fileData = FileUtils.ReadFileToByte(folder + "\\config.cfg");
            if (fileData != null)
            {
                // Encoding.Default is used here and in the background writer, so the file
                // round-trips with the machine's default code page.
                string json = Encoding.Default.GetString(fileData);
                try
                {
                    if (!string.IsNullOrEmpty(json))
                    {
                        Pkcs11Driver obj = JsonConvert.DeserializeObject<Pkcs11Driver>(json);
                        if (obj != null)
                        {
                            _pkcs11Driver = obj;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.LOG("Khong Deserialize Object Json.", ex.Message);
                }

            }

            // A non-empty dllList argument replaces the list stored in the file; the cached
            // dllFound and dllListNotPkcs11 entries are kept.
            if (!string.IsNullOrEmpty(dllList))
            {
                _pkcs11Driver.dllList = dllList;
            }
        }

        /// <summary>
        /// Lãy thông tin banner của token
        /// </summary>
        /// <param name="pkcs11Driver">Dll name.</param> 
        public static List<ITokenInfo> GetListTokenInfo(string pkcs11Driver)
        {
            List<ITokenInfo> tokenInfos = new List<ITokenInfo>();
            try
            {
                // The driver name is a bare name; ".dll" is appended and it is loaded from the
                // system directory with multi-threaded initialization.
                using (IPkcs11Library pkcs11 = Factories.Pkcs11LibraryFactory.LoadPkcs11Library(Factories,
                    System.IO.Path.Combine(Environment.SystemDirectory, pkcs11Driver + ".dll"),
                    AppType.MultiThreaded))
                {
                    foreach (ISlot slot in pkcs11.GetSlotList(SlotsType.WithTokenPresent))
                    {
                        ISlotInfo slotInfo = slot.GetSlotInfo();

                        // The method returns on the first slot holding a token, so the list has at
                        // most one entry.
                        if (slotInfo.SlotFlags.TokenPresent)
                        {
                            ITokenInfo tokenInfo = slot.GetTokenInfo();
                            tokenInfos.Add(tokenInfo);
                            // Returning inside the using block still disposes the library before
                            // the caller receives the token info.
                            return tokenInfos;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Load failures and PKCS#11 errors are swallowed, so a broken driver and "no token"
            // both produce an empty list.
            return tokenInfos;
        }

        /// <summary>
        /// Lấy danh sách chứng thư số trên token
        /// </summary>
        /// <param name="pkcs11Driver">Dll name.</param> 
        /// <param name="slotID">Slot ID.</param> 
        public List<X509Certificate2> GetObjectCerts(string pkcs11Driver, ulong slotID)
        {

            List<X509Certificate2> certs = new List<X509Certificate2>();
            try
            {
                string dllDirPath = System.IO.Path.Combine(Environment.SystemDirectory, pkcs11Driver + ".dll");
                // pkcs11Driver is used as the load path exactly as passed, so callers supply a
                // full path or a name the Windows loader can resolve.
                dllDirPath = pkcs11Driver;
                using (IPkcs11Library pkcs11 = Factories.Pkcs11LibraryFactory.LoadPkcs11Library(Factories, dllDirPath, AppType.MultiThreaded))
                {
                    ILibraryInfo libraryInfo = pkcs11.GetInfo();
                    Utils.LOG(MethodBase.GetCurrentMethod().Name, "0. DLL implementation: " + pkcs11Driver);

                    var slots = pkcs11.GetSlotList(SlotsType.WithTokenPresent);
                    foreach (ISlot slot in slots)
                    {
                        ISlotInfo slotInfo = slot.GetSlotInfo();
                        // Only the slot whose ID equals slotID, as recorded by DetectToken in
                        // curSlotID, is searched.
                        if (slotInfo.SlotId == slotID && slotInfo.SlotFlags.TokenPresent)
                        {
                            ITokenInfo tokenInfo = slot.GetTokenInfo();
                            // The session is read-only and never logged in, so the search only
                            // sees certificate objects a public session may read.
                            using (ISession session = slot.OpenSession(SessionType.ReadOnly))
                            {
                                List<IObjectAttribute> attributes = new List<IObjectAttribute>();
                                // Search template: objects of class certificate that are stored on
                                // the token, not session objects.
                                attributes.Add(Factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, CKO.CKO_CERTIFICATE));
                                attributes.Add(Factories.ObjectAttributeFactory.Create(CKA.CKA_TOKEN, true));

                                // FindAllObjects runs the whole search (Init, Find, Final) itself.
                                List<IObjectHandle> foundObjects = session.FindAllObjects(attributes);

                                foreach (var item in foundObjects)
                                {
                                    List<CKA> list = new List<CKA>() { CKA.CKA_VALUE, CKA.CKA_ID };
                                    // Both CKA_VALUE and CKA_ID are requested, but only the first,
                                    // the certificate's DER value, is used to build the
                                    // X509Certificate2.
                                    IObjectAttribute objAttr = session.GetAttributeValue(item, list)[0];
                                    byte[] bytes = objAttr.GetValueAsByteArray();
                                    X509Certificate2 cert = new X509Certificate2(bytes);
                                    certs.Add(cert);
                                }
                                session.CloseSession();
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // An error partway through is logged and the certificates read so far are still
                // returned.
                Utils.LOG(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
            return certs;
        }


        /// <summary>
        /// Tìm usb token trên lần lượt từng dll trong list
        /// </summary>
        /// <param name="dllList">List</param> 
        public int DetectTokenByList(string[] dllList, List<string> dllListChecked)
        {
            try
            {
                int result = 0;
                if (dllList != null && dllList.Length > 0)
                {
                    // With no checked list every name is tried; otherwise names already tried by
                    // the caller are skipped.
                    if (dllListChecked == null)
                    {
                        foreach (var item in dllList)
                        {
                            result = DetectToken(item);
                            if (result == 1)
                            {
                                return result;
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in dllList)
                        {
                            if (!dllListChecked.Contains(item))
                            {
                                result = DetectToken(item);
                                if (result == 1)
                                {
                                    return result;
                                }
                            }
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Utils.LOG("DetectTokenByList", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Load thư viện PKCS#11 của nhà cung cấp chữ ký số có
        /// chứa usb token đang kết nối
        /// </summary>
        /// <param name="dllName">Tên dll thư viện.</param> 
        public int DetectToken(string dllName)
        {
            try
            {
                if (!string.IsNullOrEmpty(dllName))
                {
                    var dir = System.IO.Path.Combine(Environment.SystemDirectory, dllName + ".dll");
                    // The existence check uses the untrimmed name, while GetListTokenInfo receives
                    // the trimmed one.
                    if (System.IO.File.Exists(dir))
                    {
                        List<ITokenInfo> tokenInfos = GetListTokenInfo(dllName.Trim());
                        foreach (var itemTokenInfo in tokenInfos)
                        {

                            // Success caches the name in dllFound, which writes the config only if
                            // it is new, so the next CheckToken tries it first.
                            SaveDllFound(dllName);
                            curDllName = dllName;
                            // The slot ID is kept so later calls such as GetObjectCerts can target
                            // the same token.
                            curSlotID = itemTokenInfo.SlotId;

                            Utils.LOG("DetectToken", "0. Phát hiện thư viện và ổ đĩa khả dụng: " + dllName);

                            return 1; // Thanh cong
                        }
                    }
                }
                return 0; // Khong tim thay token
            }
            catch (Exception ex)
            {
                Utils.LOG("DetectToken", ex.Message);
                return -1; // Bi loi
            }
        }

        /// <summary>
        /// Returns the list in descending ordinal-culture order: it sorts ascending in place and
        /// then copies it backwards. For example, ["a","c","b"] is left as ["a","b","c"] and
        /// ["c","b","a"] is returned. The input list is mutated by the sort.
        /// </summary>
        List<string> SortList(List<string> list)
        {
            try
            {
                list.Sort();
                List<string> reversed = new List<string>();
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    reversed.Add(list[i]);
                }
                return reversed;
            }
            catch (Exception)
            {
                // If sorting throws, the caller gets the input list unchanged in order.
                return list;
            }
        }

        /// <summary>
        /// Tìm usb token đang kết nối qua các thư viện đã biết và có trên máy
        /// </summary>
        public int CheckToken()
        {
            try
            {
                int result = 0;
                if (_pkcs11Driver.dllFound != null && _pkcs11Driver.dllFound.Count > 0)
                {
                    // The sorted copy replaces dllFound, so the cached order is persisted the next
                    // time the driver object is saved.
                    _pkcs11Driver.dllFound = SortList(_pkcs11Driver.dllFound);
                    foreach (var item in _pkcs11Driver.dllFound)
                    {
                        result = DetectToken(item);
                        if (result == 1)
                        {
                            return result;
                        }
                    }
                }
                // Registry CSP drivers are collected excluding names already in dllFound, since
                // those were just tried.
                List<string> dllListFromCspSubKey = GetCspDriverList(_pkcs11Driver.dllFound);
                if (dllListFromCspSubKey != null && dllListFromCspSubKey.Count > 0)
                {
                    dllListFromCspSubKey = SortList(dllListFromCspSubKey);
                    foreach (var item in dllListFromCspSubKey)
                    {
                        result = DetectToken(item);
                        if (result == 1)
                        {
                            return result;
                        }
                    }
                }


                if (string.IsNullOrEmpty(_pkcs11Driver.dllList))
                {
                    _pkcs11Driver.dllList = _dllNameFixed;
                }

                // Builds the set of names already tried in the first two stages, without
                // duplicates, so the configured list only probes new names.
                List<string> dllListChecked = new List<string>();
                if (_pkcs11Driver.dllFound != null)
                {
                    foreach (var item in _pkcs11Driver.dllFound)
                    {
                        if (!dllListChecked.Contains(item))
                        {
                            dllListChecked.Add(item);
                        }
                    }
                }

                if (dllListFromCspSubKey != null)
                {
                    foreach (var item in dllListFromCspSubKey)
                    {
                        if (!dllListChecked.Contains(item))
                        {
                            dllListChecked.Add(item);
                        }
                    }
                }

                // The configured list is split on commas only; entries are not trimmed here.
                string[] dllList = _pkcs11Driver.dllList.Split(new char[] { ',' });
                result = DetectTokenByList(dllList, dllListChecked);
                if (result == 1)
                {
                    return result;
                }



                // Every name known so far, configured, cached or from the registry, is combined to
                // exclude it from the System32 scan.
                List<string> dllListNewAll = new List<string>(dllList);
                foreach (var item in dllListChecked)
                {
                    if (!dllListNewAll.Contains(item))
                    {
                        dllListNewAll.Add(item);
                    }
                }

                // Loads every remaining DLL in System32 as a trial PKCS#11 library, which is the
                // slowest step and is reached only when everything else failed.
                List<string> dllListDifference = GetDriverListOnPC(dllListNewAll); ;
                dllListDifference = SortList(dllListDifference);
                // A null checked list makes DetectTokenByList try every scanned name.
                result = DetectTokenByList(dllListDifference.ToArray(), null);
                foreach (var item in dllListDifference)
                {
                    // Each DLL that loaded as PKCS#11 is appended to dllList whether or not it
                    // found a token, so the next run tries it in the cheaper third stage.
                    _pkcs11Driver.dllList = _pkcs11Driver.dllList + "," + item;
                }
                // Persists the grown dllList together with the dllListNotPkcs11 entries
                // GetDriverListOnPC added, so later scans skip known non-PKCS#11 files.
                SaveDllFound(_pkcs11Driver);

                Utils.LOG("CheckToken", "Thử tất cả kết quả = " + result);

                return result;
            }
            catch (Exception ex)
            {
                Utils.LOG("CheckToken", ex.Message);
                return -1; // Bi loi
            }
        }

        /// <summary>
        /// Lưu lại tên dll để lần sau có thể sử dụng lại nhanh hơn dùng thread
        /// </summary>
        public void SaveDllFound(string dllName)
        {
            try
            {
                if (_pkcs11Driver.dllFound == null)
                {
                    _pkcs11Driver.dllFound = new List<string>();
                }

                if (!_pkcs11Driver.dllFound.Contains(dllName))
                {

                    _pkcs11Driver.dllFound.Add(dllName);
                    SaveDllFound(_pkcs11Driver);
                }
            }
            catch (Exception ex)
            {
                Utils.LOG("SaveDllFound", ex.Message);
            }
        }



        /// <summary>
        /// The try/catch only covers creating and starting the thread; serialization and the file
        /// write run on that thread after this method returns.
        /// </summary>
        public void SaveDllFound(Pkcs11Driver pkcs11Driver)
        {
            try
            {
                new Thread(() =>
                {
                    // As a background thread it does not keep the process alive, so the write may
                    // not complete if the application exits right away.
                    Thread.CurrentThread.IsBackground = true;
                    string json = JsonConvert.SerializeObject(pkcs11Driver);
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SignCoreData";
                    // The folder is created on demand so the first save succeeds on a machine that
                    // has never stored config.cfg.
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder); // tao thu muc
                    }
                    FileUtils.WriteFileFromByte(Encoding.Default.GetBytes(json), folder + "\\config.cfg");
                }).Start();
                Utils.LOG("SaveDllFound", "SaveDllFound");
            }
            catch (Exception ex)
            {
                Utils.LOG("SaveDllFound", ex.Message);
            }
        }

        /// <summary>
        /// Kiểm tra tên thư viện có đúng hay không
        /// </summary>
        /// <param name="pkcs11Driver">Tên dll thư viện.</param> 
        public static bool CheckPkcs11Driver(string pkcs11Driver)
        {
            try
            {
                using (IPkcs11Library pkcs11 = Factories.Pkcs11LibraryFactory.LoadPkcs11Library(Factories, pkcs11Driver, AppType.MultiThreaded))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Lãy danh sách dll hỗ trợ pkcs#11 từ
        /// các CSP đăng ký trong registry
        /// </summary>
        public static List<string> GetCspDriverList(List<string> dllListChecked)
        {
            List<string> listResults = new List<string>();
            try
            {
                string baseRegistryKey = @"SOFTWARE\Microsoft\Cryptography\Defaults\Provider\";
                using (var keyLocalMachine = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(baseRegistryKey))
                {
                    if (keyLocalMachine != null)
                    {
                        string[] lSubKeyNames = keyLocalMachine.GetSubKeyNames();
                        foreach (var subKey in lSubKeyNames)
                        {
                            Microsoft.Win32.RegistryKey serviceAccount = Microsoft.Win32.Registry.LocalMachine;
                            using var keyCsp = serviceAccount.OpenSubKey(baseRegistryKey + "\\" + subKey);
                            if (keyCsp != null)
                            {
                                try
                                {
                                    object appName = keyCsp.GetValue("Image Path");
                                    string value = (string)appName;
                                    // Providers whose key name contains "eps-" are left out of the
                                    // candidate list.
                                    if (subKey.Contains("eps-") == false) // loai bo ngoai le
                                    {
                                        try
                                        {
                                            // A missing Image Path value makes value null and
                                            // throws; the inner catch logs it and moves on to the
                                            // next provider.
                                            string[] dirList = value.Split(new char[] { '\\' });
                                            string fileName = dirList[dirList.Length - 1];

                                            string[] fileNameList = fileName.Split(new char[] { '.' });
                                            string ext = fileNameList[fileNameList.Length - 1];
                                            // The extension test is case-sensitive, so an Image
                                            // Path ending in ".DLL" is not used.
                                            if (ext.Equals("dll"))
                                            {
                                                // Strips ".dll" and then a trailing "CS". For
                                                // example, "VendorCS.dll" gives "VendorCS" and then
                                                // "Vendor", while "Vendor.dll" gives "Vendor". A
                                                // name shorter than two characters throws here and
                                                // is logged by the inner catch.
                                                string name = fileName.Substring(0, fileName.Length - 4);
                                                string end = name.Substring(name.Length - 2, 2);
                                                if (end.Equals("CS"))
                                                {
                                                    string pkcs11Name = name.Substring(0, name.Length - 2);
                                                    if (dllListChecked == null || (!dllListChecked.Contains(pkcs11Name)))
                                                    {
                                                        listResults.Add(pkcs11Name);
                                                    }
                                                }
                                                else
                                                {
                                                    if (dllListChecked == null || (!dllListChecked.Contains(name)))
                                                    {
                                                        listResults.Add(name);
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exx)
                                        {
                                            Utils.LOG(MethodBase.GetCurrentMethod().Name, exx.Message);
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    Utils.LOG(MethodBase.GetCurrentMethod().Name, ex.Message);
                                }
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Utils.LOG(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
            return listResults;

        }

        /// <summary>
        /// Lãy danh sách dll hỗ trợ pkcs#11 từ
        /// thư mục hệ thống
        /// </summary>
        public List<string> GetDriverListOnPC(List<string> dllListChecked)
        {
            List<string> listResults = new List<string>();
            DirectoryInfo systemDirectory = new DirectoryInfo(Environment.SystemDirectory);
            FileInfo[] Files = systemDirectory.GetFiles("*.dll");

            // The exclusion list is created on first use so it can be filled during this scan.
            if (_pkcs11Driver.dllListNotPkcs11 == null)
            {
                _pkcs11Driver.dllListNotPkcs11 = new List<string>();
            }
            foreach (FileInfo file in Files)
            {
                // The comparison uses the full file name with extension, matching how entries are
                // added to dllListNotPkcs11 below.
                if (dllListChecked.Contains(file.Name) ||
                    _pkcs11Driver.dllListNotPkcs11.Contains(file.Name))
                {
                    continue;
                }

                if (CheckPkcs11Driver(System.IO.Path.Combine(Environment.SystemDirectory, file.Name)) == true)
                {
                    // Bare name: DetectToken appends ".dll".
                    listResults.Add(System.IO.Path.GetFileNameWithoutExtension(file.Name));
                }
                else
                {
                    // Only the in-memory list changes here; the caller's SaveDllFound writes it to
                    // config.cfg.
                    _pkcs11Driver.dllListNotPkcs11.Add(file.Name);
                }
            }

            return listResults;
        }
    }
}
