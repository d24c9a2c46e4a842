// Stand-in for the outside generic-HID helper that USBProg uses, not the helper itself. It
// holds only the members USBProg calls. No device of the vendor and product ID it is given is
// ever attached here, so it reports none and raises usbEvent never. Its Win32 calls are
// kernel32.dll's, as USBProg's own are, so they reach the same Windows stand-in.
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Prog3
{
    public class usbGenericHidCommunication
    {
        public const int WAIT_OBJECT_0 = 0;
        public const int WAIT_TIMEOUT = 0x102;

#pragma warning disable 67
        public event EventHandler usbEvent;
#pragma warning restore 67

        public usbGenericHidCommunication(int vid, int pid)
        {
        }

        public bool isDeviceAttached
        {
            get { return false; }
        }

        public bool isDeviceBroken
        {
            get { return false; }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetOverlappedResult(SafeFileHandle hFile, IntPtr lpOverlapped, ref int lpNumberOfBytesTransferred, bool bWait);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CancelIo(SafeFileHandle hFile);
    }
}
