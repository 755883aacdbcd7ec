/*
 * Extends the response record with a PdfSignature, so one object carries the base fields and a
 * signature layout.
 */
namespace WebSocketsCmd.Server
{
    public class PdfDataResponse : DataResponse
    {
        public PdfSignature signature { get; set; }

        public PdfDataResponse() { }
        /// <summary>
        /// The base parameterless constructor runs first, then each field is assigned here;
        /// signature is stored without a null check.
        /// </summary>
        public PdfDataResponse(int code, string data, string type, string error, string serial, PdfSignature signature)
        {
            this.code = code;
            this.data = data;
            this.type = type;
            this.error = error;
            this.serial = serial;
            this.signature = signature;
        }
    }
}
