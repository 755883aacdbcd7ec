namespace WebSockets.License
{
    /// <summary>
    /// The licence gate PluginWebSocketService asks before every function but CHECK_PLUGIN_RUN,
    /// SET_LICENSE_KEY and VERSION. The key material that would verify a licence is not in the
    /// code, so no key is ever applied and the gate stays shut.
    /// </summary>
    public static class LicenseKey
    {
        public static bool IsApply()
        {
            return false;
        }
    }
}
