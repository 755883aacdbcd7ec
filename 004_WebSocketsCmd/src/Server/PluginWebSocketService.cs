/*
 * Treats each text frame on a WebSocket connection as a JSON request and replies on the same
 * socket. A frame is parsed into an integer function id, an argument array and a callback string,
 * then checked against the license state. It is then dispatched through a switch to
 * DocumentSigner, Scanner or ScanProcessing. The reply is the handler's string, then
 * DocumentSigner.RESPONSE_DATA_JOIN, then the callback. Handler objects are created fresh for each
 * frame, but DocumentSigner.IgnoreListFiles is reached through the type and so carries over
 * between frames. Errors before or during dispatch are logged and answered with a CreateJsonResult
 * error that still carries the callback.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using WebSockets.Server;
using WebSockets.License;
using WebSockets.Common;
using PrivoRio.Signatures;
using DocumentScanner;
using PluginProtocol;
using WebSockets.Server.WebSocket;


namespace WebSocketsCmd.Server
{
    class PluginWebSocketService : WebSocketService
    {
        private readonly IWebSocketLogger _logger;

        /// <summary>
        /// Field names of the request JSON, set in the constructor; a request looks like {"Funcid":
        /// n, "Args": [...], "Callback": "..."}.
        /// </summary>
        private readonly string FUNC_ID, FUNC_CALLBACK, FUNC_ARGS;

        public PluginWebSocketService(Stream stream, System.Net.Sockets.TcpClient tcpClient, string header, IWebSocketLogger logger) : base(stream, tcpClient, header, true, logger)
        {
            FUNC_ID = "Funcid";
            FUNC_CALLBACK = "Callback";
            FUNC_ARGS = "Args";

            _logger = logger;
        }

        /// <summary>
        /// Handles one frame from start to end. Sends no reply when the selected handler returns
        /// null.
        /// </summary>
        protected override void OnTextFrame(string text)
        {
            // Starts as ERR_NONE so replies for frames that fail before the Callback field is read
            // still carry a callback value.
            string callback = DocumentSigner.ERR_NONE;
            try
            {
                JObject requestObj = null;
                int funcId = -1;
                JArray funcArgs = null;
                string returnStr = "";
                // New instances for each frame. scanner is used by several cases below, while two
                // cases replace it with a fresh Scanner.
                DocumentSigner userFunction = new DocumentSigner(_logger);
                CertificateHandle _handle = new CertificateHandle();
                Scanner scanner = new Scanner();
                try
                {
                    //Sometime, socket sent heartbeat checking between servers (includes any text). So, need to ignore this
                    if (text.Equals("CHECKALIVE"))
                    {
                        Send("CHECK OK");
                        return;
                    }
                    // ConvertStringToObject returns null for text it cannot parse, so the indexing
                    // on the next line throws and the catch answers with ERR_WRONG_ARGS.
                    requestObj = new JsonConverter().ConvertStringToObject<JObject>(text);
                    funcId = requestObj[FUNC_ID].Value<int>();
                    funcArgs = requestObj[FUNC_ARGS].Value<JArray>();
                    // Callback is read last, so if Funcid or Args fail, the error reply still uses
                    // ERR_NONE as its callback.
                    callback = requestObj[FUNC_CALLBACK].Value<string>();
                }
                catch (Exception ex)
                {
                    _logger.Error(this.GetType(), ex);
                    returnStr = DocumentSigner.CreateJsonResult(-1, "", DocumentSigner.ERR_WRONG_ARGS);
                    Send(returnStr + DocumentSigner.RESPONSE_DATA_JOIN + callback);
                    return;
                }
                // Without an applied license, only the run check, license setting and version
                // requests are served. Every other id gets an error that names
                // ConnectionDetails.domainConnect.
                if (!LicenseKey.IsApply())
                {
                    if (!funcId.Equals((int)ProtocolType.CHECK_PLUGIN_RUN) && !funcId.Equals((int)ProtocolType.SET_LICENSE_KEY) && !funcId.Equals((int)ProtocolType.VERSION))
                    {
                        returnStr = DocumentSigner.CreateJsonResult(-1, "", "Plugin is not running: " + ConnectionDetails.domainConnect);
                        _logger.Information(this.GetType(), "Plugin is not running: " + ConnectionDetails.domainConnect);
                        Send(returnStr + DocumentSigner.RESPONSE_DATA_JOIN + callback);
                        return;
                    }
                }
                _logger.Information(this.GetType(), funcId.ToString());
                // An id with no matching case leaves returnStr as "", so the client still gets a
                // reply made of the join marker and the callback.
                switch (funcId)
                {
                    case (int)ProtocolType.GET_INFO_DEVICE:
                        returnStr = userFunction.GetCertInfo(funcArgs);
                        break;
                    case (int)ProtocolType.SIGNATURE_XML:
                        returnStr = userFunction.SignXML(funcArgs);
                        break;
                    case (int)ProtocolType.SIGNATURE_DOCUMENT_PDF:
                        returnStr = userFunction.SignPDF(funcArgs);
                        break;
                    case (int)ProtocolType.SIGNATURE_DOCUMENT_OFFICE:
                        returnStr = userFunction.SignOffice(funcArgs);
                        break;
                    case (int)ProtocolType.SIGNATURE_CMS:
                        returnStr = userFunction.SignCMS(funcArgs);
                        break;
                    case (int)ProtocolType.SIGN_HASH:
                        returnStr = userFunction.SignHash(funcArgs);
                        break;
                    case (int)ProtocolType.SIGN_RAW_DATA:
                        returnStr = userFunction.SinArrData(funcArgs);
                        break;
                    case (int)ProtocolType.SIGN_RAW_DATA_ADVACED:
                        returnStr = userFunction.SinArrDataAdvanced(funcArgs);
                        break;
                    case (int)ProtocolType.SIGNATURE_DOCUMENT_PDF_MUTILPLE_PAGES:
                        returnStr = userFunction.SignPDFMutilplePages(funcArgs);
                        break;
                    case (int)ProtocolType.CHECK_CERT_STANDARD:
                        // The results of these checks are turned into text with ToString before
                        // sending.
                        returnStr = userFunction.ValidateCertificate(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.CHECK_CERT_STANDART_BASE64:
                        returnStr = userFunction.ValidateCertificateBase64(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.CHECK_CERT_TIME_VALID:
                        returnStr = userFunction.CheckValidTime(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.CHECK_CERT_TIME_VALID_BASE64:
                        returnStr = userFunction.CheckValidTimeBase64(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.CHECK_CERT_OCSP:
                        returnStr = userFunction.CheckOCSP(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.CHECK_CERT_OCSP_BASE64:
                        returnStr = userFunction.CheckOCSPBase64(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.CHECK_CERT_CRL_LIST:
                        returnStr = userFunction.CheckCRL(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.CHECK_CERT_CRL_LIST_BASE64:
                        returnStr = userFunction.CheckCRLBase64(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.CHOOSE_FILE:
                        returnStr = userFunction.ChooseFile();
                        break;
                    case (int)ProtocolType.CERT_INFO_AS_BASE64:
                        // One argument or none returns the computer info, as CERT_INFO does; two
                        // or more go to ViewValidFile.
                        if(funcArgs.Count <= 1)
                        {
                            returnStr = PrivoRio.Common.Utils.GetComputerInfo();
                        }
                        else
                        {
                            returnStr = userFunction.ViewValidFile(funcArgs);
                        }
                        break;
                    case (int)ProtocolType.CERT_INFO:
                        returnStr = PrivoRio.Common.Utils.GetComputerInfo();
                        break;
                    case (int)ProtocolType.SET_LICENSE_KEY:
                        returnStr = userFunction.SetLicenseKey(funcArgs);
                        break;
                    case (int)ProtocolType.CHECK_PLUGIN_RUN:
                        _logger.Information(this.GetType(), "CHECK_PLUGIN_RUN");
                        returnStr = DocumentSigner.ERR_NONE;
                        break;
                    case (int)ProtocolType.VERSION:
                        _logger.Information(this.GetType(), "VERSION: " + Program.VERSION);
                        returnStr = Program.VERSION;
                        break;
                    case (int)ProtocolType.SHOW_CERT_VIEWER:
                        returnStr = userFunction.ShowCertificateViewer(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.SET_LANGUAGE:
                        returnStr = userFunction.SetLanguage(funcArgs);
                        break;
                    case (int)ProtocolType.SCAN_DOCUMENT:
                        returnStr = new ScanProcessing().Scan(funcArgs);
                        break;
                    case (int)ProtocolType.GET_SCAN_PREVIEW:
                        returnStr = new ScanProcessing().GetDataScanned(funcArgs);
                        break;
                    case (int)ProtocolType.OPEN_SCAN_DOCUMENT:
                        returnStr = scanner.OpenDocument(funcArgs);
                        break;
                    case (int)ProtocolType.CHECK_SCAN_DOCUMENT_FILE:
                        // Uses whatever list SET_IGNORE_FILES last stored, possibly from an
                        // earlier frame or connection.
                        returnStr = scanner.HandleFile(DocumentSigner.IgnoreListFiles);
                        break;
                    case (int)ProtocolType.DELETE_SCAN_DOCUMENT:
                        returnStr = scanner.DeleteFile(funcArgs).ToString();
                        break;
                    case (int)ProtocolType.SET_IGNORE_FILES:
                        // Args[0] must be a string that holds a JSON array. For example, a first
                        // element whose text is ["a.pdf","b.pdf"] stores a two-item list, and
                        // empty Args stores null.
                        List<String> ignoreListFileJsonStr = DocumentSigner.JArrayToArray(funcArgs);
                        string ignoreListFile = ignoreListFileJsonStr.Count > 0 ? ignoreListFileJsonStr[0] : null;
                        DocumentSigner.IgnoreListFiles = ignoreListFile != null ? JsonConvert.DeserializeObject<List<string>>(ignoreListFile) : null;
                        returnStr = DocumentSigner.ERR_NONE;
                        break;
                    case (int)(ProtocolType.GET_ALL_SCAN_FILES):
                        // A new Scanner is used here, so these two cases don't work on the
                        // instance made at the top of the frame.
                        scanner = new Scanner();
                        returnStr = scanner.GetAllFiles(funcArgs);
                        break;
                    case (int)(ProtocolType.GET_CURRENT_SCAN_FILE_PREVIEW):
                        scanner = new Scanner();
                        returnStr = scanner.GetFilePreview(funcArgs);
                        break;
                    case (int)(ProtocolType.SET_CHECK_TOKEN):
                        returnStr = userFunction.CheckToken().ToString();
                        break;
                    case (int)(ProtocolType.SET_GET_CERT_FROM_USBTOKEN):
                        returnStr = userFunction.SetGetCertFromUsbToken(funcArgs);
                        break;
                    case (int)(ProtocolType.SET_GET_CERT_BY_PKCS11):
                        returnStr = userFunction.SetGetCertByPkcs11(funcArgs);
                        break;
                    case (int)(ProtocolType.SET_SHOW_CERT_DIALOG):
                        returnStr = userFunction.SetShowCertListDialog(funcArgs);
                        break;
                    case (int)(ProtocolType.CONVERT_OFFICE_TO_PDF):
                        returnStr = userFunction.ConvertOfficeToPdf(funcArgs);
                        break;
                    case (int)(ProtocolType.VERIFY_PDF):
                        // The boolean is mapped to ERR_NONE or ERR_INVALID_SIGNATURE rather than
                        // sent as text.
                        if (userFunction.VerifyPdf(funcArgs))
                            returnStr = DocumentSigner.ERR_NONE;
                        else
                            returnStr = DocumentSigner.ERR_INVALID_SIGNATURE;
                        break;
                    case (int)(ProtocolType.CLEAR_PIN_CACHE):
                        returnStr = userFunction.ClearPinCache(funcArgs);
                        break;
                    case (int)(ProtocolType.VERIFY_PDF_DETAIL):
                        returnStr = userFunction.VerifyPdfAdvanced(funcArgs);
                        break;
                    case (int)(ProtocolType.OPEN_DWG_DOCUMENT):
                        returnStr = scanner.OpenDwgDocument(funcArgs);
                        break;
                    case (int)(ProtocolType.GET_ALL_CERTIFICATE):
                        returnStr = userFunction.GetAllCertificates();
                        break;
                    case (int)(ProtocolType.OPEN_DOCUMENT_LSN):
                        returnStr = scanner.OpenDocumentLSN(funcArgs);
                        break;
                    // This label comes from functionId rather than ProtocolType. Both share one
                    // switch, so its value must differ from every ProtocolType id used here, or
                    // the switch will not compile.
                    case (int)functionId.CheckThread:
                        returnStr = scanner.CheckThread(funcArgs);
                        break;
                    case (int)(ProtocolType.SET_ISSUER_CERT):
                        returnStr = userFunction.SetIssuerCert(funcArgs).ToString();
                        break;
                    case (int)(ProtocolType.GET_LIST_CERTIFICATES):
                        returnStr = userFunction.GetAllCertificatesBase64();
                        break;
                    case (int)(ProtocolType.GET_CERT_INFO_ADVANCED):
                        returnStr = userFunction.GetCertInfoAdvanced();
                        break;
                    case (int)(ProtocolType.SIGNATURE_RAW_DATA_SMARTCA):
                        returnStr = userFunction.SignArrDataSmartCA(funcArgs);
                        break;
                    case (int)(ProtocolType.GET_CERT_SMARTCA):
                        returnStr = userFunction.GetCertsSmartCA(funcArgs);
                        break;
                }
                if (returnStr != null)
                {
                    try
                    {
                        // Send failures are only logged here, so they never reach the outer catch
                        // and cause a second error reply.
                        Send(returnStr + DocumentSigner.RESPONSE_DATA_JOIN + callback);
                        _logger.Information(this.GetType(), "Send Testing Ended");
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(this.GetType(), ex);
                    }
                    returnStr = null;
                }
            }
            catch (Exception exx)
            {
                // Catches exceptions from the license check or any handler, and reports the
                // message text to the client with the callback that was read earlier.
                _logger.Error(this.GetType(), exx);
                // Kept in its own try so that a failing Send here is logged and cannot escape
                // OnTextFrame.
                try
                {
                    Send(DocumentSigner.CreateJsonResult(-1, "", exx.Message) + DocumentSigner.RESPONSE_DATA_JOIN + callback);
                }
                catch (Exception ex)
                {
                    _logger.Error(this.GetType(), ex);
                }
            }
        }
    }
}
