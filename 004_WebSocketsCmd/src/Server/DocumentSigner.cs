/*
 * Carries out web-page requests for signing, listing and checking certificates, verifying PDFs,
 * converting Office files and remote signing. Each public method turns its Args array into strings
 * with JArrayToArray and reads positions through Arg, where missing or empty gives null. It
 * answers JSON, mostly a DataResponse built by Answer or CreateJsonResult, or else a plain int,
 * bool or "0". Requests that may open a window go through OnSta, which runs them on a fresh STA
 * thread, waits, and turns a throw into code -1. The SET_ requests write static fields that later
 * requests read: the token flag and driver list, and the issuer that the OCSP and CRL checks fall
 * back to.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using PrivoRio.Common;
using PrivoRio.Signatures;
using PdfSigner = PrivoRio.Common.PdfSigner;
using PrivoRio.Token;
using PrivoRio.SmartCA;
using WebSockets.Common;

namespace WebSocketsCmd.Server
{
    /// <summary>
    /// The functions a web page calls: each takes the request's Args array and answers the text sent
    /// back before RESPONSE_DATA_JOIN and the callback name. One instance per request, so the settings
    /// kept between requests are static.
    /// </summary>
    public class DocumentSigner
    {
        /// <summary>
        /// The setters answer this bare text rather than a JSON DataResponse, so their answer has a
        /// different shape from the other functions.
        /// </summary>
        public static string ERR_NONE = "0";
        public static string ERR_WRONG_ARGS = "Wrong arguments";
        public static string ERR_INVALID_SIGNATURE = "Invalid signature";
        public static string RESPONSE_DATA_JOIN = "*";

        public static List<string> IgnoreListFiles { get; set; }

        /// <summary>Settings of SET_GET_CERT_FROM_USBTOKEN, SET_GET_CERT_BY_PKCS11 and SET_ISSUER_CERT, kept for the life of the program (SET_SHOW_CERT_DIALOG's is CertificateHandle.ShowCertListDialog).</summary>
        private static bool getCertFromUsbToken = false;
        /// <summary>
        /// Null until SET_GET_CERT_BY_PKCS11 gives a list; it is passed as it stands to each new
        /// Pkcs11CryptoToken.
        /// </summary>
        private static string pkcs11Drivers = null;
        /// <summary>
        /// Replaced only by a successful SET_ISSUER_CERT; a parse failure there leaves the earlier
        /// certificate in place.
        /// </summary>
        private static X509Certificate2 issuerCert = null;

        /// <summary>
        /// May be null; OnSta logs through it with ?., so a null logger only skips the log entry.
        /// </summary>
        private readonly IWebSocketLogger _logger;

        public DocumentSigner(IWebSocketLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Turns each token into text. A string token gives its value, a null token gives null, and
        /// anything else gives compact JSON: the number 5 gives "5" and an object gives its JSON
        /// text. A null array gives an empty list, so Arg then yields null for every index.
        /// </summary>
        public static List<string> JArrayToArray(JArray jArray)
        {
            var list = new List<string>();
            if (jArray == null)
                return list;
            foreach (JToken token in jArray)
                list.Add(token.Type == JTokenType.String ? token.Value<string>() : token.Type == JTokenType.Null ? null : token.ToString(Formatting.None));
            return list;
        }

        /// <summary>
        /// Wraps a result in a DataResponse with no type and no serial; callers pass 0 for success
        /// and -1 for failure.
        /// </summary>
        public static string CreateJsonResult(int code, string data, string error)
        {
            return JsonConvert.SerializeObject(new DataResponse(code, data, null, error, null));
        }

        /// <summary>
        /// A null output, as after a failed sign, becomes "" rather than throwing.
        /// </summary>
        private static string Base64(byte[] bytes) => bytes == null ? "" : Convert.ToBase64String(bytes);

        /// <summary>
        /// Empty or missing text gives null instead of an empty array. Text that is not Base64
        /// still throws FormatException, which the callers' try blocks turn into an error answer.
        /// </summary>
        private static byte[] FromBase64(string text) => string.IsNullOrEmpty(text) ? null : Convert.FromBase64String(text);

        /// <summary>The certificate of this serial in CurrentUser\My, or the one chosen from the store when serial is empty.</summary>
        private static X509Certificate2 FindCertificate(string serial, out int code)
        {
            var handle = new CertificateHandle();
            // An empty serial opens the chooser on the store; otherwise the serial is looked up.
            // Either way a null certificate comes back with the code CertificateHandle set, and
            // Answer then reports that code.
            return string.IsNullOrEmpty(serial) ? handle.LoadCertificateFromWindowsStore(out code, false) : handle.GetCertificate(serial, out code, false);
        }

        private static DataResponse Answer(int code, byte[] output, string type, X509Certificate2 cert)
        {
            // The error text is the ERROR name of the code, so 2 gives "CERT_NOT_FOUND". A code
            // with no name, such as -1, gives its number as text, and success leaves the error
            // null. The serial is filled in whenever a certificate was found, even if signing
            // failed.
            return new DataResponse(code, Base64(output), type, code == (int)ERROR.SUCCESS ? null : ((ERROR)code).ToString(), cert?.GetSerialNumberString());
        }

        /// <summary>Runs a request on its own STA thread (the certificate list, PIN and placement windows need one); a throw answers code -1.</summary>
        private string OnSta(Func<string> job)
        {
            try
            {
                // RunSta rethrows a job's exception wrapped with the same message, so the answer's
                // error text is the job's own message.
                return RunSta(job);
            }
            catch (Exception ex)
            {
                _logger?.Error(GetType(), ex);
                return CreateJsonResult(-1, "", ex.Message);
            }
        }

        /// <summary>Signs one document with cert by its kind: pdf, xml, office, else CMS (options: the digest).</summary>
        private static DataResponse SignOne(byte[] data, string type, string options, X509Certificate2 cert)
        {
            byte[] output;
            int code;
            // The type is matched case-sensitively. Anything other than "xml", "pdf" or "office",
            // including null, is signed as CMS.
            switch (type)
            {
                case "xml":
                    // For xml, options is XmlSigner JSON; a null passes no XmlSigner to the
                    // signer.
                    code = new Xml(data).Sign(out output, cert, options == null ? null : JsonConvert.DeserializeObject<XmlSigner>(options));
                    break;
                case "pdf":
                    // PDF returns here because its answer also carries the placement rectangle
                    // that SignPdf adds.
                    return SignPdf(data, options == null ? new PdfSigJSOption() : JsonConvert.DeserializeObject<PdfSigJSOption>(options), cert, false);
                case "office":
                    code = new Office(data).Sign(out output, cert);
                    break;
                default:
                    // For CMS, options is the digest name; when none is given, SHA1 is used.
                    code = new Cms(data) { DigestAlgorithm = options ?? "SHA1" }.Sign(out output, cert);
                    break;
            }
            return Answer(code, output, type, cert);
        }

        /// <summary>
        /// A missing index and empty text both read as null. For args ["", "x"], index 0 gives null
        /// and index 1 gives "x", so callers only test for null.
        /// </summary>
        private static string Arg(List<string> args, int i) => args.Count > i && !string.IsNullOrEmpty(args[i]) ? args[i] : null;

        /// <summary>
        /// Only "1" or "true" in any letter case counts; "yes", "0" and null are false.
        /// </summary>
        private static bool IsTrue(string value) => value != null && (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase));

        /// <summary>Runs a job that may open a window on its own STA thread, as ScanProcessing does, and waits for it.</summary>
        private static T RunSta<T>(Func<T> job)
        {
            T result = default(T);
            Exception error = null;
            var thread = new Thread(delegate ()
            {
                try { result = job(); }
                catch (Exception ex) { error = ex; }
            });
            // This must be set before Start, because the dialogs and the certificate viewer run
            // inside job need an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join blocks the request until the job ends, including any modal window, so each
            // request still answers synchronously.
            thread.Join();
            // The job's exception is caught on its own thread and raised again here; otherwise a
            // throw on the worker thread would never reach this caller.
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        /// <summary>The certificates listed: those of the USB token when SET_GET_CERT_FROM_USBTOKEN asked so, else those of CurrentUser\My.</summary>
        private static List<X509Certificate2> StoreCertificates()
        {
            // With the token flag set, the store is not read at all. A CheckToken result other
            // than 1 (no token, or failure) gives an empty list rather than an error.
            if (getCertFromUsbToken)
            {
                var token = new Pkcs11CryptoToken(pkcs11Drivers);
                if (token.CheckToken() != 1)
                    return new List<X509Certificate2>();
                // The library path is the system directory joined with the driver name that
                // CheckToken settled on plus ".dll", and the slot is the one CheckToken found.
                return token.GetObjectCerts(Path.Combine(Environment.SystemDirectory, token.curDllName + ".dll"), token.curSlotID);
            }
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // OpenExistingOnly makes Open throw, instead of creating the store, when the store is
            // missing; the callers' try blocks turn that into code -1.
            store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
            try { return store.Certificates.Cast<X509Certificate2>().ToList(); }
            finally { store.Close(); }
        }

        private static CertificateInfo ToCertificateInfo(X509Certificate2 cert)
        {
            // GetNameInfo with false reads the subject and with true reads the issuer. The dates
            // use the current culture's short date format, so their text can differ between
            // machines.
            return new CertificateInfo(cert.GetSerialNumberString(), Convert.ToBase64String(cert.Export(X509ContentType.Cert)),
                cert.GetNameInfo(X509NameType.SimpleName, false), cert.GetNameInfo(X509NameType.SimpleName, true),
                cert.NotBefore.ToShortDateString(), cert.NotAfter.ToShortDateString())
            {
                email = cert.GetNameInfo(X509NameType.EmailName, false)
            };
        }

        private static CertificateInfoAdvanced ToCertificateInfoAdvanced(X509Certificate2 cert)
        {
            var info = ToCertificateInfo(cert);
            var usage = new CertKeyusage();
            // A certificate with no key-usage extension leaves every flag false, the same as one
            // whose extension sets none.
            var ext = cert.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
            if (ext != null)
            {
                X509KeyUsageFlags f = ext.KeyUsages;
                usage.EncipherOnly = f.HasFlag(X509KeyUsageFlags.EncipherOnly);
                usage.CrlSign = f.HasFlag(X509KeyUsageFlags.CrlSign);
                usage.KeyCertSign = f.HasFlag(X509KeyUsageFlags.KeyCertSign);
                usage.KeyAgreement = f.HasFlag(X509KeyUsageFlags.KeyAgreement);
                usage.DataEncipherment = f.HasFlag(X509KeyUsageFlags.DataEncipherment);
                usage.KeyEncipherment = f.HasFlag(X509KeyUsageFlags.KeyEncipherment);
                usage.NonRepudiation = f.HasFlag(X509KeyUsageFlags.NonRepudiation);
                usage.DigitalSignature = f.HasFlag(X509KeyUsageFlags.DigitalSignature);
                usage.DecipherOnly = f.HasFlag(X509KeyUsageFlags.DecipherOnly);
            }
            return new CertificateInfoAdvanced(info.serial, info.base64, info.subjectCN, info.issuerCN, info.notBefore, info.notAfter)
            {
                email = info.email,
                KeySize = cert.PublicKey.Key.KeySize,
                SignatureAlgorithm = cert.SignatureAlgorithm.FriendlyName,
                KeyUsage = usage
            };
        }

        /// <summary>GET_INFO_DEVICE: [serial], the CertificateInfo of that certificate or of the one chosen.</summary>
        public string GetCertInfo(JArray args)
        {
            return OnSta(delegate ()
            {
                int code;
                X509Certificate2 cert = FindCertificate(Arg(JArrayToArray(args), 0), out code);
                // A null certificate answers with the lookup's code alone and no data.
                if (cert == null)
                    return JsonConvert.SerializeObject(Answer(code, null, null, null));
                // The CertificateInfo is serialized into data as a JSON string inside the outer
                // JSON, so the page has to parse it twice.
                return JsonConvert.SerializeObject(new DataResponse(code, JsonConvert.SerializeObject(ToCertificateInfo(cert)), null, null, cert.GetSerialNumberString()));
            });
        }

        /// <summary>GET_ALL_CERTIFICATE: every certificate of CurrentUser\My as a CertificateInfo list.</summary>
        public string GetAllCertificates()
        {
            try
            {
                // This goes through StoreCertificates, so with SET_GET_CERT_FROM_USBTOKEN on, the
                // list is the token's. An empty token or store answers code 0 with "[]".
                return CreateJsonResult(0, JsonConvert.SerializeObject(StoreCertificates().Select(ToCertificateInfo).ToList()), null);
            }
            catch (Exception ex)
            {
                return CreateJsonResult(-1, "", ex.Message);
            }
        }

        /// <summary>GET_LIST_CERTIFICATES: the DER (Base64) of every certificate of CurrentUser\My.</summary>
        public string GetAllCertificatesBase64()
        {
            try
            {
                // Uses the same source as GetAllCertificates. Each item is only the certificate's
                // DER encoding, with no private key.
                return CreateJsonResult(0, JsonConvert.SerializeObject(StoreCertificates().Select(c => Convert.ToBase64String(c.Export(X509ContentType.Cert))).ToList()), null);
            }
            catch (Exception ex)
            {
                return CreateJsonResult(-1, "", ex.Message);
            }
        }

        /// <summary>GET_CERT_INFO_ADVANCED: the CertificateInfoAdvanced of the certificate chosen from the store.</summary>
        public string GetCertInfoAdvanced()
        {
            return OnSta(delegate ()
            {
                int code;
                // A null serial always leads to the chooser, so this request cannot name a
                // certificate.
                X509Certificate2 cert = FindCertificate(null, out code);
                if (cert == null)
                    return JsonConvert.SerializeObject(Answer(code, null, null, null));
                return JsonConvert.SerializeObject(new DataResponse(code, JsonConvert.SerializeObject(ToCertificateInfoAdvanced(cert)), null, null, cert.GetSerialNumberString()));
            });
        }

        /// <summary>CHOOSE_FILE: an open-file dialog; answers a PluginFileInfo (error 0 read, 1 cancelled, 2 unreadable).</summary>
        public string ChooseFile()
        {
            return OnSta(delegate ()
            {
                // error starts at 1, so a closed or cancelled dialog answers with it unchanged and
                // with no path.
                var result = new PluginFileInfo { error = 1 };
                using (var dialog = new OpenFileDialog())
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return JsonConvert.SerializeObject(result);
                    // path is set before the read, so an unreadable file answers error 2 with its
                    // path but no base64.
                    result.path = dialog.FileName;
                    try
                    {
                        result.base64 = Convert.ToBase64String(File.ReadAllBytes(dialog.FileName));
                        result.error = 0;
                    }
                    catch (Exception)
                    {
                        result.error = 2;
                    }
                }
                return JsonConvert.SerializeObject(result);
            });
        }

        /// <summary>SIGNATURE_XML: [Base64 XML, XmlSigner JSON]; XmlSigner.CertificateSerial picks the certificate.</summary>
        public string SignXML(JArray args)
        {
            return OnSta(delegate ()
            {
                List<string> list = JArrayToArray(args);
                // The options JSON is parsed here only to get the serial; SignOne parses the same
                // text again for signing.
                XmlSigner options = Arg(list, 1) == null ? null : JsonConvert.DeserializeObject<XmlSigner>(Arg(list, 1));
                int code;
                // cert may be null here. SignOne still passes it to the Xml signer, and the
                // answer's code is whatever that signer returns.
                X509Certificate2 cert = FindCertificate(options?.CertificateSerial, out code);
                return JsonConvert.SerializeObject(SignOne(FromBase64(Arg(list, 0)), "xml", Arg(list, 1), cert));
            });
        }

        /// <summary>SIGNATURE_DOCUMENT_PDF: [Base64 PDF, PdfSigJSOption JSON]; the option's CertificateSerial picks the certificate, NotaryStep > 0 signs as notary.</summary>
        public string SignPDF(JArray args) => SignPdfRequest(args, false);

        /// <summary>SIGNATURE_DOCUMENT_PDF_MUTILPLE_PAGES: as SignPDF, on every page of PagesArray.</summary>
        public string SignPDFMutilplePages(JArray args) => SignPdfRequest(args, true);

        private string SignPdfRequest(JArray args, bool multiplePages)
        {
            return OnSta(delegate ()
            {
                List<string> list = JArrayToArray(args);
                // With no options JSON a default PdfSigJSOption is made, so options is never null
                // below.
                PdfSigJSOption options = Arg(list, 1) == null ? new PdfSigJSOption() : JsonConvert.DeserializeObject<PdfSigJSOption>(Arg(list, 1));
                int code;
                X509Certificate2 cert = FindCertificate(options.CertificateSerial, out code);
                return JsonConvert.SerializeObject(SignPdf(FromBase64(Arg(list, 0)), options, cert, multiplePages));
            });
        }

        private static PdfDataResponse SignPdf(byte[] data, PdfSigJSOption options, X509Certificate2 cert, bool multiplePages)
        {
            PdfSigner signer = PdfCommon.BuildPdfSigOption(options, options.AdvancedCustom);
            var pdf = new Pdf(data);
            byte[] output;
            // The mode is picked in this order: multiple pages first, with NotaryStep not looked
            // at; then NotaryStep above 0 for the notary signature; otherwise a plain signature.
            // For example, multiplePages false with NotaryStep 1 gives SignEnotary.
            int code = multiplePages ? pdf.SignMultiplePages(out output, cert, signer)
                : options.NotaryStep > 0 ? pdf.SignEnotary(out output, cert, signer)
                : pdf.Sign(out output, cert, signer);
            DataResponse answer = Answer(code, output, "pdf", cert);
            // The rectangles are read from the signer after signing, so the answer holds the page
            // and coordinates the signer has when signing returns, along with the _SoVB and
            // _NgayVB rectangles.
            var placement = new PdfSignature(signer.page, signer.llx, signer.lly, signer.urx, signer.ury, signer.llx_SoVB, signer.lly_SoVB, signer.urx_SoVB, signer.ury_SoVB,
                signer.llx_NgayVB, signer.lly_NgayVB, signer.urx_NgayVB, signer.ury_NgayVB);
            // Copies the plain answer's fields into a PdfDataResponse that adds the placement.
            return new PdfDataResponse(answer.code, answer.data, answer.type, answer.error, answer.serial, placement);
        }

        /// <summary>SIGNATURE_DOCUMENT_OFFICE: [Base64 package, serial].</summary>
        public string SignOffice(JArray args)
        {
            return OnSta(delegate ()
            {
                List<string> list = JArrayToArray(args);
                int code;
                // Args[1] is the serial, and an empty one shows the chooser. Office signing takes
                // no options, so null is passed.
                X509Certificate2 cert = FindCertificate(Arg(list, 1), out code);
                return JsonConvert.SerializeObject(SignOne(FromBase64(Arg(list, 0)), "office", null, cert));
            });
        }

        /// <summary>SIGNATURE_CMS: [Base64 data, serial, digest].</summary>
        public string SignCMS(JArray args)
        {
            return OnSta(delegate ()
            {
                List<string> list = JArrayToArray(args);
                int code;
                X509Certificate2 cert = FindCertificate(Arg(list, 1), out code);
                // Args[2] goes to SignOne as the digest name; an empty one falls back to SHA1
                // there.
                return JsonConvert.SerializeObject(SignOne(FromBase64(Arg(list, 0)), "cms", Arg(list, 2), cert));
            });
        }

        /// <summary>SIGN_HASH: [Base64 hash, serial, digest]; the raw RSA signature of the hash.</summary>
        public string SignHash(JArray args)
        {
            return OnSta(delegate ()
            {
                List<string> list = JArrayToArray(args);
                int code;
                X509Certificate2 cert = FindCertificate(Arg(list, 1), out code);
                byte[] output;
                // Takes the same args as SignCMS, but calls SignHash on the given bytes instead of
                // building a CMS over data. The lookup's code is overwritten by the signing code.
                code = new Cms(FromBase64(Arg(list, 0))) { DigestAlgorithm = Arg(list, 2) ?? "SHA1" }.SignHash(out output, cert);
                return JsonConvert.SerializeObject(Answer(code, output, "hash", cert));
            });
        }

        /// <summary>SIGN_RAW_DATA: [SignerParameters JSON]; every item of jsArr signed with the one certificate, stopping at the first failure.</summary>
        public string SinArrData(JArray args)
        {
            return OnSta(delegate ()
            {
                string json = Arg(JArrayToArray(args), 0);
                if (json == null)
                    return CreateJsonResult(-1, "", ERR_WRONG_ARGS);
                SignerParameters parameters = JsonConvert.DeserializeObject<SignerParameters>(json);
                // jsArr is itself a JSON string holding the list of Base64 items; when it is
                // missing, nothing is signed.
                List<string> items = parameters.jsArr == null ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(parameters.jsArr);
                int code;
                X509Certificate2 cert = FindCertificate(parameters.serial, out code);
                var signatures = new List<string>();
                foreach (string item in items)
                {
                    byte[] output;
                    var cms = new Cms(FromBase64(item)) { DigestAlgorithm = parameters.sigOptions ?? "SHA1" };
                    // Type "hash" signs each item with SignHash and "data" with SignData; any
                    // other value, including null, goes through the CMS Sign.
                    code = parameters.type == "hash" ? cms.SignHash(out output, cert) : parameters.type == "data" ? cms.SignData(out output, cert) : cms.Sign(out output, cert);
                    // The first failure answers with its code alone and drops the signatures made
                    // so far.
                    if (code != (int)ERROR.SUCCESS)
                        return JsonConvert.SerializeObject(Answer(code, null, parameters.type, cert));
                    signatures.Add(Base64(output));
                }
                // code holds the last signing result, or, with no items, the lookup's code. An
                // empty jsArr therefore answers that lookup code with data "[]".
                return JsonConvert.SerializeObject(new DataResponse(code, JsonConvert.SerializeObject(signatures), parameters.type, null, cert?.GetSerialNumberString()));
            });
        }

        /// <summary>SIGN_RAW_DATA_ADVACED: [JSON list of ObjData, serial]; each item signed by its type with the one certificate.</summary>
        public string SinArrDataAdvanced(JArray args)
        {
            return OnSta(delegate ()
            {
                List<string> list = JArrayToArray(args);
                if (Arg(list, 0) == null)
                    return CreateJsonResult(-1, "", ERR_WRONG_ARGS);
                List<ObjData> items = JsonConvert.DeserializeObject<List<ObjData>>(Arg(list, 0));
                int code;
                X509Certificate2 cert = FindCertificate(Arg(list, 1), out code);
                // Each item is signed on its own, so one failure does not stop the rest. The
                // answer is a bare JSON array of per-item responses, not wrapped by
                // CreateJsonResult. A pdf item uses the certificate chosen here, not a serial in
                // its own options.
                return JsonConvert.SerializeObject(items.Select(item => SignOne(FromBase64(item.data), item.type, item.sigOptions, cert)).ToList());
            });
        }

        /// <summary>CERT_INFO_AS_BASE64 with two items: [Base64 PDF, ...]; the signature viewer on its own STA thread.</summary>
        public string ViewValidFile(JArray args)
        {
            // Only Args[0] is read, and the viewer's answer text is returned as it stands.
            return OnSta(() => new Pdf().ViewValidFile(Arg(JArrayToArray(args), 0)));
        }

        /// <summary>SET_LICENSE_KEY: the key material to check a licence is not in the program, so every key is refused.</summary>
        public string SetLicenseKey(JArray args)
        {
            // The arguments are not read; the answer is always code -1.
            return CreateJsonResult(-1, "", "License key refused");
        }

        /// <summary>SET_LANGUAGE: [language], kept as the default language of the dialogs.</summary>
        public string SetLanguage(JArray args)
        {
            string language = Arg(JArrayToArray(args), 0);
            if (language == null)
                return CreateJsonResult(-1, "", ERR_WRONG_ARGS);
            // Success answers the bare "0" and failure answers a JSON DataResponse, so the two
            // outcomes have different shapes.
            return LanguageOption.SetDefault(language) ? ERR_NONE : CreateJsonResult(-1, "", "Language not saved");
        }

        /// <summary>SET_GET_CERT_FROM_USBTOKEN: ["true"|"false"], certificate lists come from the USB token.</summary>
        public string SetGetCertFromUsbToken(JArray args)
        {
            // Any value other than "1" or "true", including a missing argument, turns the token
            // source off.
            getCertFromUsbToken = IsTrue(Arg(JArrayToArray(args), 0));
            return ERR_NONE;
        }

        /// <summary>SET_GET_CERT_BY_PKCS11: [driver list, comma separated], the PKCS#11 libraries the token functions try.</summary>
        public string SetGetCertByPkcs11(JArray args)
        {
            // An empty or missing argument resets the list to null rather than keeping the earlier
            // one.
            pkcs11Drivers = Arg(JArrayToArray(args), 0);
            return ERR_NONE;
        }

        /// <summary>SET_SHOW_CERT_DIALOG: ["true"|"false"], whether the certificate list is shown when no serial is given.</summary>
        public string SetShowCertListDialog(JArray args)
        {
            // The flag is kept in CertificateHandle's static field, not in this class.
            CertificateHandle.ShowCertListDialog = IsTrue(Arg(JArrayToArray(args), 0));
            return ERR_NONE;
        }

        /// <summary>CONVERT_OFFICE_TO_PDF: [document Base64, file extension (default docx)]; LibreOffice headless converts it.</summary>
        public string ConvertOfficeToPdf(JArray args)
        {
            List<string> list = JArrayToArray(args);
            string data = Arg(list, 0);
            if (data == null)
                return CreateJsonResult(-1, "", ERR_WRONG_ARGS);
            // Each call gets a fresh folder, which keeps concurrent conversions apart; the finally
            // block below removes it with all its contents.
            string folder = Path.Combine(Path.GetTempPath(), "office2pdf-" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(folder);
                // The extension tells the converter the input format. A leading dot is trimmed, so
                // ".xlsx" gives document.xlsx, and no extension gives document.docx.
                string input = Path.Combine(folder, "document." + (Arg(list, 1) ?? "docx").TrimStart('.'));
                File.WriteAllBytes(input, Convert.FromBase64String(data));
                // -env:UserInstallation points the converter at a profile inside this folder,
                // given in URL form with forward slashes, so the user's own profile is not used;
                // the output is written to the same folder.
                var start = new ProcessStartInfo("soffice", "-env:UserInstallation=file://" + folder.Replace('\\', '/') + "/profile --headless --convert-to pdf --outdir \"" + folder + "\" \"" + input + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (var process = Process.Start(start))
                {
                    // Waits at most 180000 ms, which is 3 minutes; after that the process is
                    // killed and a timeout error is answered.
                    if (!process.WaitForExit(180000))
                    {
                        process.Kill();
                        return CreateJsonResult(-1, "", "Conversion timed out");
                    }
                }
                // The converter names its output after the input, so document.docx becomes
                // document.pdf. If that file is missing after a normal exit, the conversion
                // failed.
                string output = Path.ChangeExtension(input, ".pdf");
                if (!File.Exists(output))
                    return CreateJsonResult(-1, "", "Conversion failed");
                return CreateJsonResult(0, Convert.ToBase64String(File.ReadAllBytes(output)), null);
            }
            catch (Exception ex)
            {
                return CreateJsonResult(-1, "", ex.Message);
            }
            finally
            {
                // Delete errors are swallowed, so cleanup never replaces the answer already
                // chosen.
                try { Directory.Delete(folder, true); } catch (Exception) { }
            }
        }

        /// <summary>CLEAR_PIN_CACHE: this program keeps no PIN (each request opens the store afresh), so there is nothing to clear.</summary>
        public string ClearPinCache(JArray args) => ERR_NONE;

        /// <summary>VERIFY_PDF_DETAIL: [Base64 PDF, "true" to check OCSP]; PdfValidatorResponse JSON.</summary>
        public string VerifyPdfAdvanced(JArray args)
        {
            try
            {
                // Code 0 wraps the result list. Any throw, such as from bad Base64, answers -1
                // with its message and no results.
                return JsonConvert.SerializeObject(new PdfValidatorResponse(0, null, VerifyRequest(args)));
            }
            catch (Exception ex)
            {
                return JsonConvert.SerializeObject(new PdfValidatorResponse(-1, ex.Message, null));
            }
        }

        private static List<VerifyResult> VerifyRequest(JArray args)
        {
            List<string> list = JArrayToArray(args);
            // Args[1] turns the OCSP check on only for "1" or "true".
            return new PdfValidator().Verify(FromBase64(Arg(list, 0)), IsTrue(Arg(list, 1)));
        }

        /// <summary>SIGNATURE_RAW_DATA_SMARTCA: [user id, serial, JSON list of SignFile]; the remote service signs the hashes.</summary>
        public string SignArrDataSmartCA(JArray args)
        {
            List<string> list = JArrayToArray(args);
            // Args[1], the serial, may be empty, but the user id and the SignFile list may not.
            if (Arg(list, 0) == null || Arg(list, 2) == null)
                return CreateJsonResult(-1, "", ERR_WRONG_ARGS);
            try
            {
                string message;
                var signed = SmartCAAPI.SignHash(out message, JsonConvert.DeserializeObject<List<SmartCAModel.SignFile>>(Arg(list, 2)), Arg(list, 0), Arg(list, 1));
                // A null result means the service gave no signatures, and the message it set
                // becomes the error text.
                return signed == null ? CreateJsonResult(-1, "", message) : CreateJsonResult(0, JsonConvert.SerializeObject(signed), null);
            }
            catch (Exception ex)
            {
                return CreateJsonResult(-1, "", ex.Message);
            }
        }

        /// <summary>GET_CERT_SMARTCA: [user id, serial]; the user's certificates at the remote service.</summary>
        public string GetCertsSmartCA(JArray args)
        {
            List<string> list = JArrayToArray(args);
            if (Arg(list, 0) == null)
                return CreateJsonResult(-1, "", ERR_WRONG_ARGS);
            var handle = new SmartCAHandle();
            // With no serial, the user's certificates are asked for by user id alone; otherwise
            // only the one serial is asked for.
            string certs = Arg(list, 1) == null ? handle.GetCertSmartCAByUid(Arg(list, 0)) : handle.GetCertSmartCAByUid(Arg(list, 0), Arg(list, 1));
            // The service's answer text is passed on as data without being parsed.
            return certs == null ? CreateJsonResult(-1, "", "No answer from the service") : CreateJsonResult(0, certs, null);
        }

        /// <summary>The certificate of Args[0]: a serial of CurrentUser\My, or (base64) the DER itself.</summary>
        private static X509Certificate2 CheckedCertificate(List<string> list, bool base64)
        {
            string value = Arg(list, 0);
            if (value == null)
                return null;
            int code;
            // With base64 true, Args[0] is read as DER, and bad input throws. With base64 false,
            // the serial is looked up in the store, the lookup's code is ignored, and a miss gives
            // null.
            return base64 ? new X509Certificate2(Convert.FromBase64String(value)) : new CertificateHandle().GetCertificate(value, out code, false);
        }

        /// <summary>The issuer from the stores or the certificate's AIA, else the one SET_ISSUER_CERT gave.</summary>
        private static X509Certificate2 IssuerOf(X509Certificate2 cert) => CertificateHandle.GetIssuerCert(cert) ?? issuerCert;

        /// <summary>
        /// Shared by the eight check requests: it picks the certificate and runs the given check. A
        /// missing certificate or any throw answers GENERAL, which is 6.
        /// </summary>
        private static int Check(JArray args, bool base64, Func<X509Certificate2, List<string>, ValidateStatus> check)
        {
            try
            {
                List<string> list = JArrayToArray(args);
                X509Certificate2 cert = CheckedCertificate(list, base64);
                return (int)(cert == null ? ValidateStatus.GENERAL : check(cert, list));
            }
            catch (Exception)
            {
                return (int)ValidateStatus.GENERAL;
            }
        }

        private static ValidateStatus ValidTime(X509Certificate2 cert, List<string> list)
        {
            // Args[1] is an optional date text; when it is absent, the certificate is checked
            // against the current local time.
            return CertificateHandle.CheckValidTime(cert, Arg(list, 1) == null ? DateTime.Now : CertificateHandle.ConvertStringToDate(Arg(list, 1)));
        }

        private static ValidateStatus Ocsp(X509Certificate2 cert, List<string> list)
        {
            X509Certificate2 issuer = IssuerOf(cert);
            // Both certificates are sent as Base64 DER, and null is sent when no issuer is found.
            // The int answer is cast straight to ValidateStatus.
            return (ValidateStatus)new CertificateHandle().CheckOCSPBase64(Convert.ToBase64String(cert.RawData), issuer == null ? null : Convert.ToBase64String(issuer.RawData), Arg(list, 1));
        }

        private static ValidateStatus Crl(X509Certificate2 cert, List<string> list)
        {
            // Args[1] and Args[2] are passed to the CRL client as they stand.
            return new CrlClient().CheckCRL(cert, IssuerOf(cert), Arg(list, 1), Arg(list, 2));
        }

        /// <summary>The time check; then OCSP, and the CRL when OCSP gives no answer.</summary>
        private static ValidateStatus Standard(X509Certificate2 cert, List<string> list)
        {
            ValidateStatus status = ValidTime(cert, list);
            // A failed time check, for example EXPIRED, answers at once, before OCSP or the CRL is
            // tried.
            if (status != ValidateStatus.SUCCESS)
                return status;
            status = Ocsp(cert, list);
            // Only UNKNOW from OCSP falls through to the CRL; GOOD or REVOKED is final. The same
            // Args[1] reaches all three checks, and the time check reads it as a date.
            return status == ValidateStatus.UNKNOW ? Crl(cert, list) : status;
        }

        /// <summary>
        /// Each pair differs only in how Args[0] names the certificate; the answer is the
        /// ValidateStatus number.
        /// </summary>
        public int ValidateCertificate(JArray args) => Check(args, false, Standard);
        public int ValidateCertificateBase64(JArray args) => Check(args, true, Standard);
        public int CheckValidTime(JArray args) => Check(args, false, ValidTime);
        public int CheckValidTimeBase64(JArray args) => Check(args, true, ValidTime);
        public int CheckOCSP(JArray args) => Check(args, false, Ocsp);
        public int CheckOCSPBase64(JArray args) => Check(args, true, Ocsp);
        public int CheckCRL(JArray args) => Check(args, false, Crl);
        public int CheckCRLBase64(JArray args) => Check(args, true, Crl);

        /// <summary>SHOW_CERT_VIEWER: [certificate Base64]; the system certificate viewer on its own STA thread. 0 shown, 1 bad certificate, -1 failed.</summary>
        public int ShowCertificateViewer(JArray args)
        {
            X509Certificate2 cert;
            try
            {
                // A missing argument makes FromBase64String throw, so it answers 1, the same as a
                // malformed certificate.
                cert = new X509Certificate2(Convert.FromBase64String(Arg(JArrayToArray(args), 0)));
            }
            catch (Exception)
            {
                return 1;
            }
            try
            {
                // RunSta waits for the job, so 0 comes back only once DisplayCertificate returns.
                return RunSta(delegate () { X509Certificate2UI.DisplayCertificate(cert); return 0; });
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>SET_ISSUER_CERT: [issuer certificate Base64], used by the checks when neither the store nor the certificate gives the issuer. 0 kept, 1 bad certificate.</summary>
        public int SetIssuerCert(JArray args)
        {
            try
            {
                issuerCert = new X509Certificate2(Convert.FromBase64String(Arg(JArrayToArray(args), 0)));
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>SET_CHECK_TOKEN: 1 when a USB token answers through one of the PKCS#11 libraries, 0 none, -1 failure.</summary>
        public int CheckToken()
        {
            // Each call makes a new token object with the current driver list and returns its
            // answer unchanged.
            return new Pkcs11CryptoToken(pkcs11Drivers).CheckToken();
        }

        /// <summary>VERIFY_PDF: as VerifyPdfAdvanced; true when every signature verifies.</summary>
        public bool VerifyPdf(JArray args)
        {
            try
            {
                // All on an empty list gives true, so a result list with no entries counts as
                // verified; any throw answers false.
                return VerifyRequest(args).All(r => r.code == VERIFY_RESULT.vefSigSucess);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
