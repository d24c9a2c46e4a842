/*
 * Mirrors the Windows SetupAPI SP_DEVICE_INTERFACE_DATA record, whose cbSize must hold the
 * struct's marshaled size before the call.
 */
namespace Prog3
{
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    internal struct SP_DEVICE_INTERFACE_DATA
    {
        internal int cbSize;
        internal Guid InterfaceClassGuid;
        internal int Flags;
        internal IntPtr Reserved;
    }
}
