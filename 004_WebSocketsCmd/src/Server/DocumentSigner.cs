using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace WebSocketsCmd.Server
{
    /// <summary>
    /// The functions a web page calls: each takes the request's Args array and answers the text sent
    /// back before RESPONSE_DATA_JOIN and the callback name. One instance per request, so the settings
    /// kept between requests are static.
    /// </summary>
    public class DocumentSigner
    {
        public static string ERR_NONE = "0";
        public static string ERR_WRONG_ARGS = "Wrong arguments";
        public static string ERR_INVALID_SIGNATURE = "Invalid signature";
        public static string RESPONSE_DATA_JOIN = "*";

        public static List<string> IgnoreListFiles { get; set; }

        private readonly object _logger;

        public DocumentSigner(object logger)
        {
            _logger = logger;
        }

        public static List<string> JArrayToArray(JArray jArray)
        {
            var list = new List<string>();
            if (jArray == null)
                return list;
            foreach (JToken token in jArray)
                list.Add(token.Type == JTokenType.String ? token.Value<string>() : token.Type == JTokenType.Null ? null : token.ToString(Formatting.None));
            return list;
        }

        public static string CreateJsonResult(int code, string data, string error)
        {
            return JsonConvert.SerializeObject(new DataResponse(code, data, null, error, null));
        }

        private static string NotDone() => CreateJsonResult(-1, "", ERR_WRONG_ARGS);

        public string GetCertInfo(JArray args) => NotDone();
        public string GetAllCertificates() => NotDone();
        public string GetAllCertificatesBase64() => NotDone();
        public string GetCertInfoAdvanced() => NotDone();
        public string ChooseFile() => NotDone();
        public string SignXML(JArray args) => NotDone();
        public string SignPDF(JArray args) => NotDone();
        public string SignOffice(JArray args) => NotDone();
        public string SignCMS(JArray args) => NotDone();
        public string SignHash(JArray args) => NotDone();
        public string SinArrData(JArray args) => NotDone();
        public string SinArrDataAdvanced(JArray args) => NotDone();
        public string SignPDFMutilplePages(JArray args) => NotDone();
        public string ViewValidFile(JArray args) => NotDone();
        public string SetLicenseKey(JArray args) => NotDone();
        public string SetLanguage(JArray args) => NotDone();
        public string SetGetCertFromUsbToken(JArray args) => NotDone();
        public string SetGetCertByPkcs11(JArray args) => NotDone();
        public string SetShowCertListDialog(JArray args) => NotDone();
        public string ConvertOfficeToPdf(JArray args) => NotDone();
        public string ClearPinCache(JArray args) => NotDone();
        public string VerifyPdfAdvanced(JArray args) => NotDone();
        public string SignArrDataSmartCA(JArray args) => NotDone();
        public string GetCertsSmartCA(JArray args) => NotDone();
        public int ValidateCertificate(JArray args) => -1;
        public int ValidateCertificateBase64(JArray args) => -1;
        public int CheckValidTime(JArray args) => -1;
        public int CheckValidTimeBase64(JArray args) => -1;
        public int CheckOCSP(JArray args) => -1;
        public int CheckOCSPBase64(JArray args) => -1;
        public int CheckCRL(JArray args) => -1;
        public int CheckCRLBase64(JArray args) => -1;
        public int ShowCertificateViewer(JArray args) => -1;
        public int SetIssuerCert(JArray args) => -1;
        public int CheckToken() => -1;
        public bool VerifyPdf(JArray args) => false;
    }
}
