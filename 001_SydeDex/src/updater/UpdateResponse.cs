namespace PluginUpdater.common
{
    /// <summary>
    /// The update server's answer. To the version check: 201 when a newer version follows (its
    /// version, release date, size in bytes and download url filled), 200 when the sent version is the
    /// newest, with message. To the installer-info upload: 200 when saved.
    /// </summary>
    public class UpdateResponse
    {
        public int code { get; set; }
        public string message { get; set; }
        public string version { get; set; }
        public string releaseDate { get; set; }
        public long size { get; set; }
        public string url { get; set; }
    }
}
