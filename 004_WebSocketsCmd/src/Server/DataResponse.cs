/*
 * Holds one response record: an integer code plus data, type, error and serial strings, set either
 * property by property or all at once through the second constructor.
 */
namespace WebSocketsCmd.Server
{
    public class DataResponse
    {
        public int code { get; set; }

        public string data { get; set; }

        public string type { get; set; }

        public string error { get; set; }

        public string serial { get; set; }

        /// <summary>
        /// Leaves code at 0 and every string null until assigned.
        /// </summary>
        public DataResponse() { }

        public DataResponse(int code, string data, string type, string error, string serial)
        {
            this.code = code;
            this.data = data;
            this.type = type;
            this.error = error;
            this.serial = serial;
        }
    }
}
