/*
 * Calls a remote signing service over HTTPS with JSON POST requests: it looks up a user's
 * certificates, signs a list of file hashes, and checks a transaction's status. Each public method
 * builds a request object, passes it with a relative path to Query, and deserializes the returned
 * JSON into a response model. Query returns null on any transport error or non-200 status. Callers
 * therefore see a null result for every failure except a signing reply whose data is missing,
 * which also fills the out message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using RestSharp;
using static PrivoRio.SmartCA.SmartCAModel;

namespace PrivoRio.SmartCA
{
    public class SmartCAAPI
    {
        /// <summary>
        /// Service-provider credentials sent in the body of the sign and get-certificate requests;
        /// they are shared by all calls.
        /// </summary>
        static string sp_id = "YOUR_SP_ID";
        static string sp_password = "YOUR_SP_PASSWORD";
        /// <summary>
        /// Base URL read from the SMARTCA_SERVICE_URL environment variable when set, otherwise the
        /// built-in default; Query appends each method's relative path to it directly.
        /// </summary>
        static string service_url = Environment.GetEnvironmentVariable("SMARTCA_SERVICE_URL") ?? "https://signing-api.example:9443/SAPI/api/";


        /// <summary>
        /// lấy trạng thái của giao dịch
        /// </summary>
        /// <param name="transactionID"></param>
        /// <returns></returns>
        public static ResStatus GetTransactionsStatus(string transactionID)
        {
            // The parameters travel in the query string, yet Query still sends a POST whose body
            // is the serialized empty object, "{}".
            string serviceUri = $"v1/get-transactions-status?sp_id=YOUR_SP_ID&transaction_id={transactionID}";
            string jsonResponse = Query(new object(), serviceUri);
            if (jsonResponse != null)
            {
                // Only a non-null reply is parsed; a failed request yields null without touching
                // the deserializer.
                return JsonConvert.DeserializeObject<ResStatus>(jsonResponse);
            }

            return null;
        }

        /// <summary>
        /// Ký file PDF, XML, hoặc file với số hiệu băm để lấy chữ ký số CMS
        /// </summary>
        /// <returns></returns>
        public static DataSign SignHash(out string mess, List<SignFile> dataSign, string uid, string serialNumber)
        {
            // mess stays empty unless a reply arrives whose data is null, so an empty message with
            // a null result means the request itself failed.
            mess = "";
            string serviceUri = $"v1/sign";

            // Each call gets a fresh GUID as transaction_id, so repeated calls with the same files
            // are sent as separate transactions.
            var jsonResponse = Query(
                new ReqSign
                {
                    sp_id = sp_id,
                    sp_password = sp_password,
                    user_id = uid, //email
                    transaction_id = Guid.NewGuid().ToString(), //id đinh danh giao dịch (Tránh đang lặp)
                    transaction_desc = "Ký Pdf",
                    sign_files = dataSign,
                    serial_number = serialNumber,

                }, serviceUri);
            if (jsonResponse != null)
            {
                ResSign res = JsonConvert.DeserializeObject<ResSign>(jsonResponse);
                // A parsed reply without data is the service reporting an error; its raw JSON is
                // logged and its message is handed back to the caller.
                if (res.data == null)
                {
                    Common.Utils.LOG("SmartCA Error", $"Signing hash failed with {jsonResponse}");
                    mess = res.message;
                }
                // Here res.data may be null, which matches the failure result of the branch below.
                return res.data;
            }

            return null;
        }


        /// <summary>
        /// Lấy danh sách chứng thư số
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public static List<UserCertificate> GetSmartCACert(string uid)
        {
            string serviceUri = "/v1/get-certificate";

            // serial_number is sent empty here so that the reply covers the user's certificates
            // rather than one chosen by serial.
            var jsonResponse = Query(
                new ReqGetCert
                {
                    sp_id = sp_id,
                    sp_password = sp_password,
                    user_id = uid, //email
                    serial_number = "",
                    transaction_id = Guid.NewGuid().ToString(), //id đinh danh giao dịch (Tránh đang lặp)
                }, serviceUri);

            if (jsonResponse != null)
            {
                ResGetCert res = JsonConvert.DeserializeObject<ResGetCert>(jsonResponse);
                // A reply without data gives null, the same as a failed request, so callers cannot
                // tell the two apart.
                if (res.data != null)
                    return res.data.user_certificates;
            }

            return null;
        }

        /// <summary>
        /// Overload that asks the service for one serial number and then still picks the match out
        /// of the returned list itself.
        /// </summary>
        public static UserCertificate GetSmartCACert(string uid, string serialNumber)
        {
            string serviceUri = "/v1/get-certificate";
            Common.Utils.LOG("SmartCA CertInfo", $"Begin uid={uid} serial={serialNumber}");

            var jsonResponse = Query(
                new ReqGetCert
                {
                    sp_id = sp_id,
                    sp_password = sp_password,
                    user_id = uid, //email
                    serial_number = serialNumber,
                    transaction_id = Guid.NewGuid().ToString(), //id đinh danh giao dịch (Tránh đang lặp)
                }, serviceUri);

            if (jsonResponse != null)
            {
                ResGetCert res = JsonConvert.DeserializeObject<ResGetCert>(jsonResponse);
                if (res.data != null)
                {
                    // Comparison is exact, case-sensitive string equality; the first certificate
                    // whose serial matches is returned.
                    foreach (var cert in res.data.user_certificates)
                    {
                        if (cert.serial_number == serialNumber)
                        {
                            return cert;
                        }
                    }
                    // Data was present but no entry matched the serial, so the result is null.
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Hàm đẩy request và trả lại json response
        /// </summary>
        /// <param name="req"></param>
        /// <param name="serviceUri"></param>
        /// <returns></returns>
        private static string Query(System.Object req, string serviceUri)
        {
            // This sets the protocol for the whole process's ServicePointManager, not only for
            // this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // A new client is built for every call, pointed at the base URL joined with the
            // relative path.
            var client = new RestClient(service_url + serviceUri);
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            string reqJson = JsonConvert.SerializeObject(req);
            // The request object is serialized with Newtonsoft and sent as the raw JSON body.
            request.AddParameter("application/json", reqJson, ParameterType.RequestBody);
            IRestResponse response = null;
            try
            {
                // Exceptions thrown out of Execute are caught below; errors RestSharp records on
                // the response are checked afterwards.
                response = client.Execute(request);
            }
            catch (Exception ex)
            {
                Common.Utils.LOG("SmartCA Error", "Request " + serviceUri + " Error " + ex.Message);
                return null;
            }

            // Transport problems reported through ErrorException rather than thrown are treated
            // the same as a thrown exception: logged, then null.
            if (response == null || response.ErrorException != null)
            {
                Common.Utils.LOG("SmartCA Error", "Response error = " + response.ErrorException?.ToString());
                return null;
            }

            // Any status other than 200, including other 2xx codes, counts as failure; the status
            // and body are logged for diagnosis.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Common.Utils.LOG("SmartCA Error", $"Response HttpStatusCode = {response.StatusCode} content = {response.Content}");
                return null;
            }

            return response.Content;
        }


    }
}
