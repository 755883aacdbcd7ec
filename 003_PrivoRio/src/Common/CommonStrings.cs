namespace PrivoRio.Common
{
    /// <summary>
    /// Messages of the file helpers.
    /// </summary>
    public class CommonStrings
    {
        public const string MSG_FILE_PATH_NOT_NULL = "File name is null";
        public const string MSG_FILE_NOT_EXISTS = "File not found. check file name.";
        public const string MSG_ERROR_INPUTDATA = "Data null";
    }
}
