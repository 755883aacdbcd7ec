/*
 * Holds three strings, data, type and sigOptions, as a plain settable object with no checks or
 * defaults, so each one is null until it is assigned.
 */
using System.Runtime.CompilerServices;

namespace WebSocketsCmd.Server
{
    public class ObjData
    {
        public string data { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string type { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string sigOptions { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
    }
}
