/*
 * Plain record of settable properties: an integer code plus data, type, path and error strings.
 */
namespace SelnoTra
{
    public class DataInfo
    {
        public int code { get; set; }
        public string data { get; set; }
        public string type { get; set; }
        public string path { get; set; }
        public string error { get; set; }
    }
}
