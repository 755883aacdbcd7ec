/*
 * Groups five strings, jsArr, type, serial, clearPIN and sigOptions, into one object with public
 * getters and setters. Nothing here checks or converts them, and any property left unassigned
 * stays null, which consumers must handle.
 */
using System.Runtime.CompilerServices;

namespace WebSocketsCmd.Server
{
    public class SignerParameters
    {
        public string jsArr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string type { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string serial { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string clearPIN { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string sigOptions { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
    }
}
