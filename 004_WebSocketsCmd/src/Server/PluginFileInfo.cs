/*
 * Carries a path, a base64 string and an integer error. Unset strings stay null and error defaults
 * to 0, so an unset error reads the same as zero.
 */
using System.Runtime.CompilerServices;

namespace WebSocketsCmd.Server
{
    public class PluginFileInfo
    {
        public string path { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string base64 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public int error { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
    }
}
