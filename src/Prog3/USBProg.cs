using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Reflection;
using System.Threading;
using Prog3.Authentication;

namespace Prog3
{
    /// <summary>
    /// Device I/O runs on the calling thread and can hold it for up to 3 s per write and 10 s per
    /// read, so long command sequences such as GetInfo block the control's UI while they run.
    /// </summary>
    public class USBProg : UserControl, IProg3
    {
        /// <summary>
        /// Interface class used both for the device-change notification filter and for the Setup
        /// API enumeration, so the notifications and the search cover the same set of devices.
        /// </summary>
        private Guid InterfaceClassGuid = new Guid(0x4D1E55B2, 0xF16F, 0x11CF, 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30);
        /// <summary>
        /// Substring matched against each device's hardware ID; it is rewritten on every search, so
        /// it always holds the ID of the last search.
        /// </summary>
        private string m_DeviceIDToFind = "";

        /// <summary>
        /// Release strings decoded by IsTxPresent from the five-byte reply layout and cleared for
        /// the other new-layout replies.
        /// </summary>
        string m_TxHWRel;
        string m_TxFWRel;
        /// <summary>
        /// Prompt text and caption stored by the wait methods for WaitForTx_Tick to show when the
        /// tries run out.
        /// </summary>
        string m_strMsg;
        string m_strCaption;
        /// <summary>
        /// Selects which branch WaitForTx_Tick runs: waiting for a transmitter to appear or to be
        /// taken away.
        /// </summary>
        WaitType m_WaitFor;
        /// <summary>
        /// Checks left before the wait prompt is shown; WaitForTx_Tick counts it down and resets it
        /// to 10 for insertion or 5 for removal when the user chooses to keep waiting.
        /// </summary>
        int m_NumTries = 10;
        /// <summary>
        /// Replaced with new instances by each LinkUSB call; command methods fill m_TxPacket before
        /// sending and read the device's answer from m_RxPacket.
        /// </summary>
        Packet m_TxPacket;
        Packet m_RxPacket;
        usbGenericHidCommunication UsbComm;
        /// <summary>
        /// Index 0 is set to 0 by InitializeBuffer and indices 1 to 64 carry the packet; both
        /// buffers are shared by every exchange, so a reply is only valid until the next command is
        /// sent.
        /// </summary>
        private byte[] OUTBuffer = new byte[65];
        private byte[] INBuffer = new byte[65];

        /// <summary>
        /// CheckIfPresentAndGetUSBDevicePath lower-cases the stored value, so after a search this
        /// reads back in lower case.
        /// </summary>
        public string DeviceIDToFind
        {
            get { return m_DeviceIDToFind; }
            set { m_DeviceIDToFind = value; }
        }

        public string TxHWRel
        {
            get { return m_TxHWRel; }
            set { m_TxHWRel = value; }
        }

        public string TxFWRel
        {
            get { return m_TxFWRel; }
            set { m_TxFWRel = value; }
        }

        bool m_bFlgIsTxPresent;
        /// <summary>
        /// Supplies the user name and password bytes sent during the authentication handshake.
        /// </summary>
        Authentication.Authentication m_aut = new Authentication.Authentication();
        /// <summary>
        /// Starts at 433; later set from GetInfo and SetFrequency read-backs and set to FREQ_ERR by
        /// ResetInfo.
        /// </summary>
        FrequencyEnum m_Freq = FrequencyEnum.FREQ_433;

        /// <summary>
        /// Written by IsTxPresent on each check and by the wait timer; WaitForTxUSB returns it and
        /// WaitForRemoveTxUSB returns its negation.
        /// </summary>
        public bool TxPresent
        {
            get { return (m_bFlgIsTxPresent); }
            set { m_bFlgIsTxPresent = value; }
        }

        /// <summary>
        /// Page and Substitutive are copied by GetTxBinCode from the last TxData it read.
        /// </summary>
        short m_Page;
        short m_Substitutive;
        [ComVisible(true)]
        public short Page
        {
            get { return m_Page; }
            set { m_Page = value; }
        }
        [ComVisible(true)]
        public short Substitutive
        {
            get { return m_Substitutive; }
            set { m_Substitutive = value; }
        }

        string m_DevName;
        string m_DevSerNum;
        string m_DevFwRel;
        string m_DevHwRel;

        public string DevName
        {
            get { return m_DevName; }
            set { m_DevName = value; }
        }

        public string DevSerNum
        {
            get { return m_DevSerNum; }
            set { m_DevSerNum = value; }
        }

        public FrequencyEnum Frequency
        {
            get { return m_Freq; }
            set
            {
                m_Freq = value;
            }
        }

        public string DevFwRel
        {
            get { return m_DevFwRel; }
            set { m_DevFwRel = value; }
        }

        public string DevHwRel
        {
            get { return m_DevHwRel; }
            set { m_DevHwRel = value; }
        }

        /// <summary>
        /// Setting this only changes the flag; no handles are opened or closed and no refresh runs.
        /// </summary>
        public bool USBState
        {
            get { return AttachedState; }
            set { AttachedState = value; }
        }

        [ComVisible(true)]
        public string DevInfo
        {
            get
            {
                // Builds the tooltip text; null fields, as left by ResetInfo, append nothing, so a
                // disconnected device shows the labels with empty values and the frequency as
                // FREQ_ERR.
                StringBuilder strInfoDev = new StringBuilder();
                strInfoDev.Append("\nDevice name: ");
                strInfoDev.Append(DevName);
                strInfoDev.Append("\nDevice Serial number: ");
                strInfoDev.Append(DevSerNum);
                strInfoDev.Append("\nDevice Firmware Release: ");
                strInfoDev.Append(DevFwRel);
                strInfoDev.Append("\nDevice Hardware Release: ");
                strInfoDev.Append(DevHwRel);
                strInfoDev.Append("\nDevice Frequency: ");
                strInfoDev.Append(Frequency.ToString());
                return strInfoDev.ToString();
            }
        }

        public USBProg()
        {
            // Must run first: it creates StatusLed and the menu items the handlers use. Reading
            // Handle below creates the window handle, and that window's WndProc receives the
            // device notifications.
            InitializeComponent();

            // Register to receive device-change messages.

            IntPtr myNotificationFilter = IntPtr.Zero;
            // The filter asks Windows to send WM_DEVICECHANGE to this control for interfaces of
            // InterfaceClassGuid, the same class that the device search enumerates.
            DEV_BROADCAST_DEVICEINTERFACE MyBroadcastInterface = new DEV_BROADCAST_DEVICEINTERFACE();
            MyBroadcastInterface.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            MyBroadcastInterface.dbcc_size = (uint)Marshal.SizeOf(MyBroadcastInterface);
            MyBroadcastInterface.dbcc_reserved = 0;
            MyBroadcastInterface.dbcc_classguid = InterfaceClassGuid;

            // The structure is copied into unmanaged memory because RegisterDeviceNotification
            // takes a pointer to the filter.
            myNotificationFilter = Marshal.AllocHGlobal(Marshal.SizeOf(MyBroadcastInterface));
            Marshal.StructureToPtr(MyBroadcastInterface, myNotificationFilter, false);
            RegisterDeviceNotification(Handle, myNotificationFilter, DEVICE_NOTIFY_WINDOW_HANDLE);

            // A second source of attach and detach information; its usbEvent updates the same
            // state flags through UsbComm_usbEvent.
            UsbComm = new usbGenericHidCommunication(1155, 41255);
            UsbComm.usbEvent += new EventHandler(UsbComm_usbEvent);
        }

        [ComRegisterFunctionAttribute()]
        public static void RegisterClass(string i_Key)
        {
            // COM registration passes the full key path starting with HKEY_CLASSES_ROOT\; the
            // prefix is stripped because the path is opened relative to Registry.ClassesRoot.
            StringBuilder strKeyname = new StringBuilder(i_Key);
            strKeyname.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey rkRegistryKey = Registry.ClassesRoot.OpenSubKey(strKeyname.ToString(), true);

            // An empty Control subkey marks the COM class as a control for hosts that list
            // controls.
            RegistryKey rkControlSubKey = rkRegistryKey.CreateSubKey("Control");
            rkControlSubKey.Close();

            //Open subkey for writing. 
            //http://support.microsoft.com/?scid=kb%3Ben-us%3B321027&x=12&y=22
            RegistryKey rkInproc32SubKey = rkRegistryKey.OpenSubKey("InprocServer32", true);

            //Add a value that specifies the code base to the subkey.
            String codebase = Assembly.GetExecutingAssembly().CodeBase;
            // CodeBase lets COM find the assembly by its file location rather than only by
            // assembly name.
            rkInproc32SubKey.SetValue(@"CodeBase", codebase);
            rkInproc32SubKey.Close();
            rkRegistryKey.Close();
        }

        [ComUnregisterFunctionAttribute()]
        public static void UnregisterClass(string i_Key)
        {
            // Both deletions below pass false for throwOnMissing, so unregistering a class whose
            // entries are already gone does not throw.
            StringBuilder key = new StringBuilder(i_Key);
            key.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Open base key for writing.
            RegistryKey rkRegistryKey = Registry.ClassesRoot.OpenSubKey(key.ToString(), true);
            //Delete subkey.
            rkRegistryKey.DeleteSubKey("Control", false);

            //Open subkey for writing.  
            //http://support.microsoft.com/?scid=kb%3Ben-us%3B321027&x=12&y=22
            RegistryKey rkSubKey = rkRegistryKey.OpenSubKey("InprocServer32", true);
            //Delete value.
            rkSubKey.DeleteValue("CodeBase", false);
            rkRegistryKey.Close();
        }

        private void UsbComm_usbEvent(object sender, EventArgs e)
        {
            // Mirrors UsbComm's view into the flags read by WndProc and the command methods; the
            // software link is on only for an attached, working device, which switches WndProc's
            // device-change handling on or off.
            AttachedButBroken = UsbComm.isDeviceBroken;
            AttachedState = UsbComm.isDeviceAttached;
            if (UsbComm.isDeviceAttached == true && UsbComm.isDeviceBroken == false)
            {
                bFlgIsSoftwareLink = true;
            }
            else
            {
                bFlgIsSoftwareLink = false;
            }
            // Refreshes with the full info query, the same path used for the default device.
            UpdateData();
        }

        /// <summary>
        /// Opened by LinkUSB or WndProc on DevicePath; writes go through the first handle and reads
        /// through the second.
        /// </summary>
        private SafeFileHandle WriteHandleToUSBDevice = null;
        private SafeFileHandle ReadHandleFromUSBDevice = null;
        /// <summary>
        /// Set by a successful CheckIfPresentAndGetUSBDevicePath and kept until the next match.
        /// </summary>
        private string DevicePath = null;
        /// <summary>
        /// Counters filled by the last write and read; GetDataFromUSBDevice returns BytesRead, and
        /// callers treat 0 as no reply.
        /// </summary>
        private uint BytesWritten = 0;
        private uint BytesRead = 0;

        // variabili di stato 
        bool AttachedState = false;
        /// <summary>
        /// Set by UpdateData and UpdateGenericData whenever the device is attached and cleared by
        /// WndProc when the device is gone; GetInfo and SetFrequency send nothing unless it is
        /// true.
        /// </summary>
        bool AutenticatedState = false;
        /// <summary>
        /// True when the device was found but its two handles could not both be opened; the refresh
        /// methods then treat the link as disconnected.
        /// </summary>
        bool AttachedButBroken = false;
        /// <summary>
        /// Gate for WndProc: device-change messages are acted on only while this is true.
        /// </summary>
        bool bFlgIsSoftwareLink = false;

        /// <summary>
        /// Connected and Disconnected are raised on every refresh, so a subscriber can receive the
        /// same one several times for one state.
        /// </summary>
        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler ChangeFrequency;
        public event EventHandler TxIsPresent;
        public event EventHandler TxIsRemoved;

        private void mHzToolStripMenuItem433_CheckedChanged(object sender, EventArgs e)
        {
            if (mHzToolStripMenuItem433.Checked == true)
            {
                // Unchecking 868 raises its CheckedChanged, whose handler does nothing while
                // unchecked, so only one SET_FREQ request is sent.
                mHzToolStripMenuItem868.Checked = false;
                // SetFrequency returns FREQ_ERR unless the device echoes 433 or 868, and it
                // refreshes Frequency from a follow-up read, so ChangeFrequency fires when the
                // echo differs from the stored frequency, including when nothing is sent because
                // the link is not up, unless Frequency is already FREQ_ERR.
                if (SetFrequency(FrequencyEnum.FREQ_433) != Frequency)
                {
                    if (ChangeFrequency!= null)
                    {
                        ChangeFrequency(this, EventArgs.Empty);
                    }
                }

                // The tooltip is rebuilt so it shows the frequency just read back from the device.
                ProgInfo.SetToolTip(StatusLed, this.DevInfo);
            }
        }

        private void mHzToolStripMenuItem868_CheckedChanged(object sender, EventArgs e)
        {
            if (mHzToolStripMenuItem868.Checked == true)
            {
                // Same steps as the 433 handler, with the two menu items swapped.
                mHzToolStripMenuItem433.Checked = false;
                if (SetFrequency(FrequencyEnum.FREQ_868) != Frequency)
                {
                    if (ChangeFrequency != null)
                    {
                        ChangeFrequency(this, EventArgs.Empty);
                    }
                }
                ProgInfo.SetToolTip(StatusLed, this.DevInfo);
            }
        }

        public bool IsUSBConnected()
        {
            return AttachedState;
        }

        public string GetDevHwRel()
        {
            return (DevHwRel);
        }

        public string GetDevFwRel()
        {
            return (DevFwRel);
        }

        public string GetDevSerNum()
        {
            return (DevSerNum);
        }

        public string GetDevName()
        {
            return (DevName);
        }

        public string GetDevFreq()
        {
            // Any value other than FREQ_433 or FREQ_868, such as FREQ_ERR after a disconnect,
            // yields an empty string.
            string DevFreq = "";
            if (Frequency == FrequencyEnum.FREQ_433)
            {
                DevFreq = "433 MHz";
            }
            if (Frequency == FrequencyEnum.FREQ_868)
            {
                DevFreq = "868 MHz";
            }
            return (DevFreq);
        }

        public short GetPage()
        {
            return (Page);
        }

        public short GetSubstitutive()
        {
            return (Substitutive);
        }

        public bool LinkUSB(string DeviceID = "")
        {
            bool ris = false;
            // Fresh packets on every link; the command methods fill m_TxPacket and read replies
            // from m_RxPacket.
            m_TxPacket = new Packet();
            m_RxPacket = new Packet();
            // Set before the search so WndProc keeps watching device-change messages even when the
            // device is not found now, and links it when it arrives.
            bFlgIsSoftwareLink = true;
            if (CheckIfPresentAndGetUSBDevicePath(DeviceID) == true)
            {
                // Two handles on the same path, one per direction; the last error is read right
                // after each CreateFile because the next call can overwrite it.
                WriteHandleToUSBDevice = CreateFile(DevicePath, GENERIC_WRITE, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, GENERIC_WRITE, IntPtr.Zero);
                uint writeHandleErrorCode = (uint)Marshal.GetLastWin32Error();
                ReadHandleFromUSBDevice = CreateFile(DevicePath, GENERIC_READ, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, GENERIC_WRITE, IntPtr.Zero);
                uint readHandleErrorCode = (uint)Marshal.GetLastWin32Error();

                if (writeHandleErrorCode == ERROR_SUCCESS &&
                    readHandleErrorCode == ERROR_SUCCESS)
                {
                    // The device is attached to the PC
                    AttachedState = true;
                    AttachedButBroken = false;
                    ris = true;
                }
                else
                {
                    // Either the device was not really attached,
                    // or it was attached, but a permission violation occurred during the enumeration process

                    AttachedState = false;
                    AttachedButBroken = true;

                    // If only one handle opened, it is closed so the device is not left half open.
                    if (writeHandleErrorCode == ERROR_SUCCESS)
                    {
                        WriteHandleToUSBDevice.Close();
                    }

                    if (readHandleErrorCode == ERROR_SUCCESS)
                    {
                        ReadHandleFromUSBDevice.Close();
                    }
                }
            }
            else
            {
                AttachedState = false;
                AttachedButBroken = false;
            }

            // The default ID goes through UpdateData, which also runs GetInfo; any other ID only
            // refreshes the icon, the events and the tooltip.
            if (DeviceID == "")
                UpdateData();
            else
                UpdateGenericData();

            return ris;
        }


        #region CheckIfPresentAndGetUSBDevicePath

        const uint DIGCF_PRESENT = 0x00000002;
        const uint DIGCF_DEVICEINTERFACE = 0x00000010;
        const short FILE_ATTRIBUTE_NORMAL = 0x00000080;
        const short INVALID_HANDLE_VALUE = -1;
        const uint GENERIC_READ = 0x80000000;
        const uint GENERIC_WRITE = 0x40000000;
        const uint CREATE_NEW = 1;
        const uint CREATE_ALWAYS = 2;
        const uint OPEN_EXISTING = 3;
        //Share Modes
        const uint FILE_SHARE_READ = 0x00000001;
        const uint FILE_SHARE_WRITE = 0x00000002;

        /// <summary>
        /// WndProc reacts to arrival, removal pending, removal complete and configuration change,
        /// all carried in the wParam of WM_DEVICECHANGE.
        /// </summary>
        const uint WM_DEVICECHANGE = 0x0219;
        const uint DBT_DEVICEARRIVAL = 0x8000;
        const uint DBT_DEVICEREMOVEPENDING = 0x8003;
        const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// Several managed signatures bind to the same user32 SendMessage entry point, each
        /// marshalling wParam and lParam differently.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage
            (int hwnd, uint wMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hwnd, uint wMsg,
                                      int wParam, string lParam);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hwnd, uint wMsg,
                                      int wParam, out int lParam);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int GetNbFiles(int hwnd, uint wMsg,
                                     int wParam, int lParam);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int GetFileNames(int hwnd, uint wMsg,
                                       [MarshalAs(UnmanagedType.LPArray)]
                                       IntPtr[] wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hwnd, uint wMsg,
                   int wParam, StringBuilder lParam);

        /// <summary>
        /// Returns a device information set that must be released with
        /// SetupDiDestroyDeviceInfoList.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr SetupDiGetClassDevs(
           ref Guid ClassGuid,
           IntPtr Enumerator,
           IntPtr hwndParent,
           uint Flags
        );

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(
            IntPtr DeviceInfoSet,
            IntPtr DeviceInfoData,
            ref Guid InterfaceClassGuid,
            uint MemberIndex,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData
        );

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiDestroyDeviceInfoList(
            IntPtr DeviceInfoSet
        );

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInfo(
            IntPtr DeviceInfoSet,
            uint MemberIndex,
            ref SP_DEVINFO_DATA DeviceInterfaceData
        );

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceRegistryProperty(
            IntPtr DeviceInfoSet,
            ref SP_DEVINFO_DATA DeviceInfoData,
            uint Property,
            ref uint PropertyRegDataType,
            IntPtr PropertyBuffer,
            uint PropertyBufferSize,
            ref uint RequiredSize
        );

        /// <summary>
        /// Two overloads: this one can report the required buffer size, the next one fills a
        /// caller-allocated buffer.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(
          IntPtr DeviceInfoSet,
          ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
          IntPtr DeviceInterfaceDetailData,
          uint DeviceInterfaceDetailDataSize,
          ref uint RequiredSize,
          IntPtr DeviceInfoData
        );

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(
          IntPtr DeviceInfoSet,
          ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
          IntPtr DeviceInterfaceDetailData,
          uint DeviceInterfaceDetailDataSize,
          IntPtr RequiredSize,
          IntPtr DeviceInfoData
        );

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetCommTimeouts(
                SafeFileHandle hFile,
                ref _COMMTIMEOUTS lpCommTimeouts);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(
            string lpFileName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile
        );

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WriteFile
        (
            SafeFileHandle hFile ,
            byte[] lpBuffer,
            uint nNumberOfBytesToWrite,
            ref uint lpNumberOfBytesWritten,
            IntPtr lpOverlapped
        );

        /// <summary>
        /// Takes an unmanaged buffer pointer so the buffer stays at a fixed address while an
        /// overlapped read is pending.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ReadFile(
            SafeFileHandle hFile,
            IntPtr lpBuffer,
            uint nNumberOfBytesToRead,
            ref uint lpNumberOfBytesRead,
            IntPtr lpOverlapped
        );

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        internal struct _COMMTIMEOUTS
        {
            internal uint ReadIntervalTimeout;
            internal uint ReadTotalTimeoutMultiplier;
            internal uint ReadTotalTimeoutConstant;
            internal uint WriteTotalTimeoutMultiplier;
            internal uint WriteTotalTimeoutConstant;
        }

        internal struct SP_DEVICE_INTERFACE_DATA
        {
            internal uint cbSize;
            internal Guid InterfaceClassGuid;
            internal uint Flags;
            internal uint Reserved;
        }

        /// <summary>
        /// Only cbSize is marshalled into native memory; the path itself is read from the returned
        /// block 4 bytes past its start.
        /// </summary>
        internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            internal uint cbSize;
            internal char[] DevicePath;
        }
        /// ********************
        internal struct SP_DEVINFO_DATA
        {
            internal uint cbSize;
            internal Guid ClassGuid;
            internal uint DevInst; // This is actually an opaque "handle" managed by SETUPAPI
            internal uint Reserved;
        }
        /// ********************
        internal struct DEV_BROADCAST_DEVICEINTERFACE
        {
            internal uint dbcc_size;
            internal uint dbcc_devicetype;
            internal uint dbcc_reserved;
            internal Guid dbcc_classguid;
            internal char[] dbcc_name;
        }
        /// ********************
        const uint DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;
        const uint DBT_CONFIGCHANGED = 0x0018;
        const uint DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        const uint ERROR_SUCCESS = 0;
        const uint ERROR_NO_MORE_ITEMS = 259;
        /// <summary>
        /// Property code for the hardware ID list; its first entry is matched against
        /// DeviceIDToFind.
        /// </summary>
        const uint SPDRP_HARDWAREID = 0x00000001;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, uint Flags);
        /// ********************

        bool CheckIfPresentAndGetUSBDevicePath(string DevID = "")
        {
            // Walks the present interfaces of InterfaceClassGuid by index, reads each device's
            // hardware ID and returns true for the first one containing DeviceIDToFind, with
            // DevicePath set to its interface path. Any exception gives false.
            try
            {
                IntPtr hDevInfo = IntPtr.Zero;
                SP_DEVICE_INTERFACE_DATA DevIntfData = new SP_DEVICE_INTERFACE_DATA();
                SP_DEVICE_INTERFACE_DETAIL_DATA DevIntfDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
                SP_DEVINFO_DATA DevData = new SP_DEVINFO_DATA();
                uint Index = 0;
                uint Required = 0;
                uint PropertyRegDataType = 0;
                uint RequiredSize = 0;
                IntPtr ptrBuf = IntPtr.Zero;
                bool Success = false;
                uint myError;

                // An empty ID falls back to the default ID string, which WndProc also compares
                // against when it chooses UpdateData.
                if (DevID == "")
                {
                    DeviceIDToFind = "Vid_04d8&Pid_003f";
                }
                else
                {
                    DeviceIDToFind = DevID;
                }

                hDevInfo = SetupDiGetClassDevs(
                      ref InterfaceClassGuid,
                      IntPtr.Zero,
                      IntPtr.Zero,
                      DIGCF_PRESENT | DIGCF_DEVICEINTERFACE
                );

                // A zero handle means no set was returned; every return below destroys the set
                // first.
                if (hDevInfo != IntPtr.Zero)
                {
                    do
                    {
                        DevIntfData.cbSize = (uint)Marshal.SizeOf(DevIntfData);
                        // Enumeration fails once the index passes the last interface, so running
                        // out of devices returns false through the else branch.
                        if (SetupDiEnumDeviceInterfaces(
                                 hDevInfo,
                                 IntPtr.Zero,
                                 ref InterfaceClassGuid,
                                 Index,
                                 ref DevIntfData
                           )
                        )
                        {
                            myError = (uint)Marshal.GetLastWin32Error();
                            if (myError == ERROR_NO_MORE_ITEMS)
                            {
                                SetupDiDestroyDeviceInfoList(hDevInfo);
                                return (false);
                            }
                        }
                        else
                        {
                            myError = (uint)Marshal.GetLastWin32Error();
                            SetupDiDestroyDeviceInfoList(hDevInfo);
                            return (false);
                        }

                        // cbSize must be set before the call, or the Setup API rejects the
                        // structure.
                        DevData.cbSize = (uint)Marshal.SizeOf(DevData);
                        /// ********************
                        SetupDiEnumDeviceInfo(hDevInfo, Index, ref DevData);

                        // The first call only reports the size in bytes the property needs; the
                        // buffer is allocated to that size and the second call fills it.
                        SetupDiGetDeviceRegistryProperty(hDevInfo, ref DevData, SPDRP_HARDWAREID, ref PropertyRegDataType, IntPtr.Zero, 0, ref RequiredSize);
                        ptrBuf = Marshal.AllocHGlobal((int)RequiredSize);

                        /// ********************
                        SetupDiGetDeviceRegistryProperty(hDevInfo, ref DevData, SPDRP_HARDWAREID, ref PropertyRegDataType, ptrBuf, RequiredSize, ref Required);

                        // The hardware ID property is a list of strings; reading it as one string
                        // stops at the first terminator, so only the first ID is compared.
                        string s = Marshal.PtrToStringUni(ptrBuf);
                        Marshal.FreeHGlobal(ptrBuf);

                        // Both sides are lower-cased, so the match ignores case: an ID given in
                        // upper case still matches the same ID in lower case.
                        s = s.ToLowerInvariant();
                        DeviceIDToFind = DeviceIDToFind.ToLowerInvariant();
                        Success = s.Contains(DeviceIDToFind);

                        if (Success)
                        {
                            DevIntfDetailData.cbSize = (uint)Marshal.SizeOf(DevIntfDetailData);
                            // Size query, as for the property: the detail block's length depends
                            // on the length of the path.
                            SetupDiGetDeviceInterfaceDetail(
                                hDevInfo,
                                ref DevIntfData,
                                IntPtr.Zero,
                                0,
                                ref RequiredSize,
                                IntPtr.Zero
                            );

                            IntPtr pDevIntfDetailData = Marshal.AllocHGlobal((int)RequiredSize);

                            DevIntfDetailData.cbSize = 6;
                            Marshal.StructureToPtr(DevIntfDetailData, pDevIntfDetailData, false);

                            if (SetupDiGetDeviceInterfaceDetail(
                                    hDevInfo,
                                    ref DevIntfData,
                                    pDevIntfDetailData,
                                    RequiredSize,
                                    IntPtr.Zero,
                                    IntPtr.Zero
                                  )
                            )
                            {
                                // The device path begins right after the 4-byte cbSize.
                                IntPtr pDevicePathName = new IntPtr(pDevIntfDetailData.ToInt64() + 4);
                                DevicePath = Marshal.PtrToStringUni(pDevicePathName);
                                SetupDiDestroyDeviceInfoList(hDevInfo);
                                Marshal.FreeHGlobal(pDevIntfDetailData);
                                return (true);
                            }
                            else
                            {
                                myError = (uint)Marshal.GetLastWin32Error();
                                SetupDiDestroyDeviceInfoList(hDevInfo);
                                Marshal.FreeHGlobal(pDevIntfDetailData);
                                return (false);
                            }
                        }
                        // The loop also stops at index 10,000,000 (0x989680) if enumeration never
                        // fails.
                        Index = Index + 1;
                    } while (Index != 0x989680);

                    return (false);
                }
                return (false);
            }
            catch
            {
                return (false);
            }
        }
        #endregion


        protected override void WndProc(ref Message m)
        {
            // Device-change messages are handled only while bFlgIsSoftwareLink is set; every
            // message, handled or not, is passed on to base.WndProc.
            if (m.Msg == WM_DEVICECHANGE)
            {
                if (bFlgIsSoftwareLink)
                {
                    // Other device-change codes skip the re-check but still reach the refresh
                    // below.
                    if ((
                            (int)m.WParam == DBT_DEVICEARRIVAL) ||
                            ((int)m.WParam == DBT_DEVICEREMOVEPENDING) ||
                            ((int)m.WParam == DBT_DEVICEREMOVECOMPLETE) ||
                            ((int)m.WParam == DBT_CONFIGCHANGED))
                    {
                        if (CheckIfPresentAndGetUSBDevicePath(DeviceIDToFind) == true)
                        {
                            // Handles are reopened only when the control is not attached or is
                            // attached but broken, so arrival of another device leaves working
                            // handles alone.
                            if (AttachedState == false || AttachedButBroken == true)
                            {
                                WriteHandleToUSBDevice = CreateFile(DevicePath, GENERIC_WRITE, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, GENERIC_WRITE, IntPtr.Zero);
                                uint writeHandleErrorCode = (uint)Marshal.GetLastWin32Error();
                                ReadHandleFromUSBDevice = CreateFile(DevicePath, GENERIC_READ, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, GENERIC_WRITE, IntPtr.Zero);
                                uint readHandleErrorCode = (uint)Marshal.GetLastWin32Error();

                                if (writeHandleErrorCode == ERROR_SUCCESS &&
                                    readHandleErrorCode == ERROR_SUCCESS)
                                {
                                    // The device is attached to the PC
                                    AttachedState = true;
                                    AttachedButBroken = false;
                                }
                                else
                                {
                                    // Either the device was not really attached,
                                    // or it was attached, but a permission violation occurred during the enumeration process

                                    AttachedState = false;
                                    AttachedButBroken = true;

                                    if (writeHandleErrorCode == ERROR_SUCCESS)
                                    {
                                        WriteHandleToUSBDevice.Close();
                                    }

                                    if (readHandleErrorCode == ERROR_SUCCESS)
                                    {
                                        ReadHandleFromUSBDevice.Close();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Device gone: handles are closed only if the link was attached, and
                            // authentication is dropped until the next refresh sets it again.
                            if (AttachedState == true)
                            {
                                AutenticatedState = false;
                                AttachedState = false;

                                WriteHandleToUSBDevice.Close();
                                ReadHandleFromUSBDevice.Close();
                            }
                            AttachedButBroken = false;
                        }
                    }

                    // The comparison ignores case because the search stores DeviceIDToFind
                    // lower-cased.
                    if (string.Equals("Vid_04d8&Pid_003f", this.DeviceIDToFind, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateData();
                    }
                    else
                    {
                        UpdateGenericData();
                    }
                }
            }
            base.WndProc(ref m);
        }
        #region InitializeBuffer
        private void InitializeBuffer()
        {
            // Every command starts from this state, so bytes the next packet does not write stay
            // 0xFF instead of holding data from the previous exchange.
            OUTBuffer[0] = 0x00;
            for (uint i = 1; i < 65; i++)
            {
                OUTBuffer[i] = 0xFF;
            }
        }
        #endregion

        #region ResetInfo

        void ResetInfo()
        {
            // Clears what GetInfo filled; with FREQ_ERR, UpdateData's switch leaves both frequency
            // menu items unchanged and GetDevFreq returns an empty string.
            DevName = null;
            DevSerNum = null;
            DevFwRel = null;
            DevHwRel = null;
            Frequency = FrequencyEnum.FREQ_ERR;
        }
        #endregion

        void Autentication()
        {
            // Four-step handshake: request access, send user name, send password, confirm. A step
            // ends the handshake only when a reply arrives with a different command; a step with
            // no reply falls through to the next. AutenticatedState is set only when the
            // confirmation reply has command 4 and its first payload byte equals AUTH_OK.
            if (AttachedState == true && AutenticatedState == false)
            {
                InitializeBuffer();
                m_TxPacket.DeviceType = DevType.Prog;
                m_TxPacket.MessageType = MsgType.Authentication;
                m_TxPacket.Command = (byte)AuthCmdEnum.REQUEST_ACCESS; //protocol init
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if (m_RxPacket.Command != (byte)AuthCmdEnum.REQUEST_ACCESS) return;
                }
                InitializeBuffer();

                m_TxPacket.DeviceType = DevType.Prog;   // Invio Username
                m_TxPacket.MessageType = MsgType.Authentication;
                m_TxPacket.Command = (byte)AuthCmdEnum.REQUEST_USER;
                m_TxPacket.Payload = m_aut.GetUsernameBytes();
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if (m_RxPacket.Command != (byte)AuthCmdEnum.REQUEST_USER) return;
                }
                InitializeBuffer();

                m_TxPacket.DeviceType = DevType.Prog;   // Invio password
                m_TxPacket.MessageType = MsgType.Authentication;
                m_TxPacket.Command = (byte)AuthCmdEnum.REQUEST_PSWD;
                m_TxPacket.Payload = m_aut.GetPasswordBytes();
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if (m_RxPacket.Command != (byte)AuthCmdEnum.REQUEST_PSWD) return;
                }
                InitializeBuffer();

                m_TxPacket.DeviceType = DevType.Prog;   // Conferma autenticazione
                m_TxPacket.MessageType = MsgType.Authentication;
                m_TxPacket.Command = 4;
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if ((m_RxPacket.Command == 4) && (m_RxPacket.Payload[0] == (byte)AuthCmdEnum.AUTH_OK)) AutenticatedState = true;
                }
            }
        }

        void GetInfo()
        {
            UInt64 tmp = 0;

            // Five requests in a fixed order; each field changes only when its reply arrives with
            // the matching command, so a missing reply leaves the field at its previous value,
            // which is null after ResetInfo.
            if (AttachedState == true && AutenticatedState == true)
            {
                InitializeBuffer();
                m_TxPacket.DeviceType = DevType.Prog;
                m_TxPacket.MessageType = MsgType.InfoRequest;
                m_TxPacket.Command = (byte)InfoCmdEnum.GET_SN;
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if (m_RxPacket.Command == (byte)InfoCmdEnum.GET_SN)
                    {
                        // The serial number is big-endian in the first two payload bytes: 0x01,
                        // 0x2C gives 300, shown as "0300" by the D4 format.
                        tmp = (UInt32)(m_RxPacket.Payload[0] << 8) + m_RxPacket.Payload[1];
                        DevSerNum = tmp.ToString("D4");
                    }
                }

                InitializeBuffer();
                m_TxPacket.DeviceType = DevType.Prog;
                m_TxPacket.MessageType = MsgType.InfoRequest;
                m_TxPacket.Command = (byte)InfoCmdEnum.GET_NAME;
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if (m_RxPacket.Command == (byte)InfoCmdEnum.GET_NAME)
                    {
                        DevName = System.Text.Encoding.UTF8.GetString(m_RxPacket.Payload);
                    }
                }

                InitializeBuffer();
                m_TxPacket.DeviceType = DevType.Prog;
                m_TxPacket.MessageType = MsgType.InfoRequest;
                m_TxPacket.Command = (byte)InfoCmdEnum.GET_FREQ;
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if (m_RxPacket.Command == (byte)InfoCmdEnum.GET_FREQ)
                    {
                        // The first payload byte is cast directly to FrequencyEnum; a value that
                        // is neither 433 nor 868 matches no case in UpdateData's menu switch.
                        Frequency = (FrequencyEnum)(m_RxPacket.Payload[0]);
                    }
                }


                InitializeBuffer();
                m_TxPacket.DeviceType = DevType.Prog;
                m_TxPacket.MessageType = MsgType.InfoRequest;
                m_TxPacket.Command = (byte)InfoCmdEnum.GET_FW_VER;
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if (m_RxPacket.Command == (byte)InfoCmdEnum.GET_FW_VER)
                    {
                        // Releases are hundredths in two big-endian bytes: 0x00, 0x8C is 140,
                        // which becomes 1.40 and is formatted with two decimals using the current
                        // culture's separator.
                        UInt32 tSC = ((UInt32)m_RxPacket.Payload[0] << 8) + m_RxPacket.Payload[1];
                        float t1 = (float)(tSC / 100.0);
                        DevFwRel = t1.ToString("F");
                    }
                }

                InitializeBuffer();
                m_TxPacket.DeviceType = DevType.Prog;
                m_TxPacket.MessageType = MsgType.InfoRequest;
                m_TxPacket.Command = (byte)InfoCmdEnum.GET_HW_VER;
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if (m_RxPacket.Command == (byte)InfoCmdEnum.GET_HW_VER)
                    {
                        UInt32 tHW = ((UInt32)m_RxPacket.Payload[0] << 8) + m_RxPacket.Payload[1];
                        float t2 = (float)(tHW / 100.0);
                        DevHwRel = t2.ToString("F");
                    }
                }
            }
        }

        [ComVisible(true)]
        public void CloseLink()
        {
            // The reply is read to complete the exchange but not checked.
            InitializeBuffer();
            m_TxPacket.DeviceType = DevType.Prog;
            m_TxPacket.MessageType = MsgType.CloseLink;
            m_TxPacket.Command = 0;        // Request to close link
            m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
            GetDataFromUSBDevice();
        }

        public void FwUpgrade()
        {
            // Sends the upgrade request and reads the reply without checking it, as CloseLink
            // does.
            InitializeBuffer();
            m_TxPacket.DeviceType = DevType.Prog;
            m_TxPacket.MessageType = MsgType.FwUpgrade;
            m_TxPacket.Command = 0;        // Prog firmware upgrade
            m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
            GetDataFromUSBDevice();
        }

        [ComVisible(true)]
        public string SetDevFreq(uint Freq)
        {
            // The uint is cast to FrequencyEnum without a range check; the text returned reflects
            // Frequency after the device's read-back, or its previous value if nothing was sent.
            SetFrequency((FrequencyEnum)Freq);
            return (GetDevFreq());
        }

        public FrequencyEnum SetFrequency(FrequencyEnum Freq)
        {
            // Returns FREQ_ERR unless the link is attached and authenticated and the device echoes
            // SET_FREQ with 433 or 868 in its first payload byte.
            FrequencyEnum ret = FrequencyEnum.FREQ_ERR;

            if (AttachedState == true && AutenticatedState == true)
            {
                InitializeBuffer();
                m_TxPacket.DeviceType = DevType.Prog;
                m_TxPacket.MessageType = MsgType.CmdSet;
                m_TxPacket.Command = (byte)SetCmdEnum.SET_FREQ;

                // The value passes through a byte and then an Int16, so the payload is two bytes;
                // on a little-endian machine a value v is sent as v followed by 0. Values above
                // 255 make Convert.ToByte throw OverflowException.
                byte[] b = BitConverter.GetBytes((Int16)Convert.ToByte(Freq));
                m_TxPacket.Payload = b;
                m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                if (GetDataFromUSBDevice() > 0)
                {
                    if (m_RxPacket.Command == (byte)SetCmdEnum.SET_FREQ)
                    {
                        if ((m_RxPacket.Payload[0] == (byte)FrequencyEnum.FREQ_433)) ret = FrequencyEnum.FREQ_433;
                        if ((m_RxPacket.Payload[0] == (byte)FrequencyEnum.FREQ_868)) ret = FrequencyEnum.FREQ_868;
                        // After a confirmed set the frequency is read back into Frequency, so
                        // Frequency holds what the device reports rather than what was requested.
                        InitializeBuffer();
                        m_TxPacket.DeviceType = DevType.Prog;
                        m_TxPacket.MessageType = MsgType.InfoRequest;
                        m_TxPacket.Command = (byte)InfoCmdEnum.GET_FREQ;
                        m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
                        if (GetDataFromUSBDevice() > 0)
                        {
                            if (m_RxPacket.Command == (byte)InfoCmdEnum.GET_FREQ)
                            {
                                Frequency = (FrequencyEnum)(m_RxPacket.Payload[0]); //fw R1.4--> pioggia invia solo 1 byte
                            }
                        }
                    }
                }
            }
            return (ret);
        }

        [ComVisible(false)]
        public string GetStringFromProg(InfoCmdEnum cmd)
        {
            // Sends the raw command in byte 1 of an otherwise blank report instead of using a
            // Packet. The length is INBuffer[2] and characters start at INBuffer[3]; zero bytes
            // are skipped, so length 3 with 'A', 'B', 0 gives "AB", and a reply with no non-zero
            // bytes returns null.
            string ret = null;

            InitializeBuffer();
            OUTBuffer[1] = (byte)cmd;
            GetDataFromUSBDevice();
            for (short i = 0; i < INBuffer[2]; i++)
            {
                if (INBuffer[i + 3] > 0) ret += (char)INBuffer[i + 3];
            }
            return (ret);
        }

        [ComVisible(false)]
        public byte[] GetDataFromProg(InfoCmdEnum cmd)
        {
            // Returns the shared INBuffer itself, so its contents change with the next exchange; a
            // caller that keeps the data must copy it.
            InitializeBuffer();
            OUTBuffer[1] = (byte)cmd;
            GetDataFromUSBDevice();
            return (INBuffer);
        }

        [ComVisible(false)]
        public byte[] GetDataFromProg(byte[] buffer)
        {
            // The caller's bytes overwrite OUTBuffer from index 0, including the byte
            // InitializeBuffer zeroed, and only buffer.Length bytes are sent; a buffer longer than
            // 65 bytes throws IndexOutOfRangeException.
            InitializeBuffer();
            for (int i = 0; i < buffer.Length; i++)
            {
                OUTBuffer[i] = buffer[i];
            }
            GetDataFromUSBDevice((uint)buffer.Length);
            return (INBuffer);
        }

        [ComVisible(false)]
        public byte[] GetDataFromDevices(Packet packet)
        {
            InitializeBuffer();

            // The caller's packet is sent instead of m_TxPacket, and the reply is returned as a
            // new array rather than read through m_RxPacket.
            packet.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
            GetDataFromUSBDevice();

            // The array is INBuffer[1] bytes long, at most 64, and starts with INBuffer[1]
            // itself: if INBuffer[1] is 4, it holds INBuffer[1] through INBuffer[4].
            byte[] tmp = new byte[Math.Min(INBuffer[1], Packet.BUFFER_LENGTH)];
            for (short i = 0; i < tmp.Length; i++)
                tmp[i] = INBuffer[i + 1];

            return (tmp);
        }

        [ComVisible(false)]
        public byte SendDataToProg(InfoCmdEnum cmd, byte[] payload)
        {
            // The payload starts at OUTBuffer[2], after the command byte, so at most 63 bytes fit.
            // The result is the reply's byte 1, which is 0xFF for an error report; if nothing is
            // received it is whatever byte 1 held from the last exchange.
            byte ret = 0;

            InitializeBuffer();
            OUTBuffer[1] = (byte)cmd;
            for (int i = 0; i < payload.Length; i++)
            {
                OUTBuffer[i + 2] = payload[i];
            }
            GetDataFromUSBDevice();
            ret = INBuffer[1];
            return (ret);
        }

        UInt32 GetDataFromUSBDevice(uint nByte = 65)
        {
            // Write then read on the shared buffers: nByte bytes of OUTBuffer go out and up to 65
            // bytes come back into INBuffer. Returns the byte count read, which is 0 when not
            // attached or when the write or read fails.
            BytesRead = 0;
            if (AttachedState == true)
            {
                if (WriteFileManagedBuffer(WriteHandleToUSBDevice, OUTBuffer, nByte, ref BytesWritten, IntPtr.Zero))
                { //ricevi la risposta
                    if (ReadFileManagedBuffer(ReadHandleFromUSBDevice, INBuffer, 65, ref BytesRead, IntPtr.Zero))
                    {
                        // A reply with 0xFF in byte 1 is an error report with its code in byte 2;
                        // m_RxPacket is then left as it was, so callers comparing its command see
                        // the previous reply.
                        if (INBuffer[1] == 0xFF)    // error detected
                        {
                            GestErr(INBuffer[2]);
                        }
                        else
                        {
                            m_RxPacket.CopyFromBuffer(ConnectionType.USB, ref INBuffer);
                        }
                    }
                }
            }
            return (BytesRead);
        }

        /// ***********************************
        /// GESTIONE PRESENZA TX
        /// ***********************************
        #region WaitForTx
        // boolean IsTxPresent: stato della presenza del TX nella piastra
        // string TxName: nome del tx atteso 
        // int iNumTries : numero di controlli di presenza 
        // string strMsg : messaggio uscente in finestra di notifica
        // string strCaption:intestazione della finestra di notifica

        public bool WaitForTxUSB(string TxName, int iNumTries = 10, string strMsg = "Please, put a transmitter on Programmer place", string strCaption = "Place a transmitter")
        {
            // Starts the timer and pumps messages until a tick stops it: either a transmitter was
            // found or the user cancelled the prompt shown after iNumTries failed checks 300 ms
            // apart, so 10 tries wait about 3 s before the first prompt. The checks always ask
            // IsTxPresent for type 1.
            TxPresent = false;
            m_strMsg = strMsg;
            m_strCaption = strCaption;
            m_NumTries = iNumTries;

            m_WaitFor = WaitType.Insert;
            WaitForTx.Interval = 300;
            WaitForTx.Start();
            // Application.DoEvents lets the timer's Tick run on this same thread; other window
            // messages, including user input, are processed too while waiting.
            while (WaitForTx.Enabled == true)
            {
                Application.DoEvents();
            }
            return (TxPresent);
        }

        public bool WaitForRemoveTxUSB(string TxName, int iNumTries = 10, string strMsg = "Please, remove the transmitter from Programmer place", string strCaption = "Remove the transmitter")
        {
            m_strMsg = strMsg;
            m_strCaption = strCaption;
            m_NumTries = iNumTries;
            // After iNumTries checks 200 ms apart with the transmitter still there, the user is
            // asked to go on or cancel.
            m_WaitFor = WaitType.Remove;
            WaitForTx.Interval = 200;
            WaitForTx.Start();
            while (WaitForTx.Enabled == true)
            {
                Application.DoEvents();
            }
            // Cancelling the prompt also sets TxPresent to false, so this returns true in that
            // case as well.
            return (!TxPresent);
        }

        [ComVisible(true)]
        public bool IsTxPlaced(byte TxType)
        {
            // BitConverter gives the code's bytes in machine order, so on a little-endian machine
            // rt[0] is the code's low byte, which IsTxPresent takes from the first reply byte;
            // placed means that byte is exactly 1.
            bool PlacedState = false;
            byte[] rt = BitConverter.GetBytes(IsTxPresent(TxType));
            if (rt[0] == 1)
            {
                PlacedState = true;
            }
            return (PlacedState);
        }

        public UInt32 IsTxPresent(byte TxType)
        {
            // Asks the programmer about a transmitter of type TxType and decodes three reply
            // layouts, chosen by the first payload byte and the payload length. Whenever a
            // matching reply arrives, the returned code's low byte is the first payload byte,
            // which is also the presence flag; with no reply the code is 0.
            UInt32 TxCode = 0;
            TxPresent = false;
            InitializeBuffer();
            m_TxPacket.DeviceType = DevType.Tx;
            m_TxPacket.MessageType = MsgType.InfoRequest;
            m_TxPacket.Command = 2;        // Is tx present
            m_TxPacket.Payload = new byte[1];
            m_TxPacket.Payload[0] = TxType;
            m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
            if (GetDataFromUSBDevice() > 0)
            {
                if (m_RxPacket.Command == 2)
                {
                    if (m_RxPacket.Payload[0] == 1)  //new btx v1.4
                    {
                        if (m_RxPacket.Payload.Length == 5)   //btx fw v1.4
                        {
                            // Five-byte layout: code from bytes 4, 3 and 0, releases as nibbles.
                            // Bytes 1, 0x14, 0x21, 0x34, 0x12 give code 0x123401, hardware release
                            // "1.4" and firmware release "2.1".
                            TxCode = ((UInt32)m_RxPacket.Payload[4] << 16) + ((UInt32)m_RxPacket.Payload[3] << 8) + m_RxPacket.Payload[0];
                            TxHWRel = (((m_RxPacket.Payload[1] & 0xF0) >> 4).ToString()) + "." + ((m_RxPacket.Payload[1] & 0x0F).ToString());
                            TxFWRel = (((m_RxPacket.Payload[2] & 0xF0) >> 4).ToString()) + "." + ((m_RxPacket.Payload[2] & 0x0F).ToString());
                        }
                        else
                        {    //btx fw v1.3
                            // Any other length uses bytes 2, 1 and 0, clears both releases and
                            // logs the code to Codifica.log in hex with at least four digits.
                            TxCode = ((UInt32)m_RxPacket.Payload[2] << 16) + ((UInt32)m_RxPacket.Payload[1] << 8) + m_RxPacket.Payload[0];
                            TxHWRel = "";
                            TxFWRel = "";
                            Utility.FileLog fileLog = new Utility.FileLog("Codifica.log");
                            fileLog.OutputLog("Prog dll IsTx Error", TxCode.ToString("X04"));
                        }
                    }
                    else  //TX OLD
                    {
                        // A first byte other than 1 gives a 16-bit code from bytes 1 and 0.
                        TxCode = ((UInt32)m_RxPacket.Payload[1] << 8) + m_RxPacket.Payload[0];
                    }

                    // True for any non-zero first payload byte, while IsTxPlaced and the wait
                    // timer require that byte to equal 1.
                    TxPresent = BitConverter.ToBoolean(m_RxPacket.Payload, 0);
                }
            }
            return (TxCode);
        }
        #endregion

        [ComVisible(true)]
        public TxData GetTxCode()
        {
            // Returns a default TxData when no reply arrives or its command is not GET_TX_BINCODE;
            // otherwise the first payload byte selects the layout.
            TxData tmp = new TxData();
            InitializeBuffer();
            m_TxPacket.DeviceType = DevType.Tx;
            m_TxPacket.MessageType = MsgType.CmdGet;
            m_TxPacket.Command = (byte)TxCmdEnum.GET_TX_BINCODE;
            m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
            Utility.FileLog fileLog = new Utility.FileLog("Codifica.log");
            if (GetDataFromUSBDevice() > 0)
            {
                fileLog.OutputLog("Prog dll Payload", BitConverter.ToString(m_RxPacket.Payload));
                if (m_RxPacket.Command == (byte)TxCmdEnum.GET_TX_BINCODE)
                {
                    if (m_RxPacket.Payload[0] == 0x52)   //new BTX200
                    {
                        // Four big-endian code bytes follow the marker: 01 02 03 04 gives
                        // 0x01020304. Byte 5 is the key byte that GetTxPage and GetTxSost decode.
                        tmp.BinCode = ((UInt32)m_RxPacket.Payload[1] << 24) + ((UInt32)m_RxPacket.Payload[2] << 16) + ((UInt32)m_RxPacket.Payload[3] << 8) + m_RxPacket.Payload[4];
                        tmp.Tasto = m_RxPacket.Payload[5];
                        fileLog.OutputLog("Prog dll Read", tmp.BinCode.ToString("X08"));
                        
                    }
                    else if (m_RxPacket.Payload[0] == 0xFF)  //comando di lettura non riuscito per Errore
                    {
                        // A failed read reports key 0xFF, code 0 and the device's error code from
                        // byte 1.
                        tmp.Tasto = 0xFF;
                        tmp.BinCode = 0x00;
                        tmp.ErrorCode = m_RxPacket.Payload[1];
                        fileLog.OutputLog("Prog dll Read Error", tmp.ErrorCode.ToString("X02"));
                    }
                    else //non è presente  alcun trasmettitore quindi torno il codice di errore
                    {
                        // Any other first byte also gives key 0xFF and code 0, with error code
                        // 0xFF.
                        tmp.Tasto = 0xFF; 
                        tmp.BinCode = 0x00;
                        tmp.ErrorCode =0xFF; 
                        fileLog.OutputLog("Prog dll Payload vuoto");
                    }
                }
            }
            return (tmp);
        }

        [ComVisible(true)]
        public UInt64 GetTxBinCode()
        {
            // Folds errors into the returned value: a non-zero ErrorCode e gives 0xFFFF0000 + e,
            // so error 0x05 returns 0xFFFF0005 and the no-transmitter case returns 0xFFFF00FF;
            // otherwise the 32-bit code is returned.
            UInt64 tmp = 0;
            TxData t = GetTxCode();

            Utility.FileLog fileLog = new Utility.FileLog("Codifica.log");
            fileLog.OutputLog("Prog dll GetTxBinCode", t.BinCode.ToString("X08"));

            // Page and Substitutive are copied from the TxData whether or not the read succeeded.
            Page = t.Pagina;
            Substitutive = t.Substitutive;

            if (t.ErrorCode > 0)
            {
               tmp = 0xFFFF0000 + t.ErrorCode;
            }
            else
            {
                tmp = t.BinCode;  
            }
            return (tmp);
        }

        [ComVisible(true)]
        public bool SetTxCode(uint BinCode, byte Tasto)
        {
            // Wraps the two values in a TxData and sends them through the ref overload.
            TxData data = new TxData();
            data.BinCode = BinCode;
            data.Tasto = Tasto;
            return (SetTxCode(ref data));
        }

        [ComVisible(false)]
        public bool SetTxCode(ref TxData Send)
        {
            bool ris = false;
            InitializeBuffer();
            m_TxPacket.DeviceType = DevType.Tx;
            m_TxPacket.MessageType = MsgType.CmdSet;
            m_TxPacket.Command = (byte)TxCmdEnum.SET_TX_BINCODE;
            // The code's four bytes come in machine order, low byte first on a little-endian
            // machine: 0x12345678 is sent as 78 56 34 12, the reverse of the big-endian order
            // GetTxCode reads, followed by the key byte.
            byte[] bincodeTmp = BitConverter.GetBytes(Send.BinCode);

            // A fixed five-byte stream created as publicly visible, so GetBuffer returns exactly
            // those five bytes.
            MemoryStream ms = new MemoryStream(new byte[5], 0, 5, true, true);
            ms.Write(bincodeTmp, 0, bincodeTmp.Length);
            ms.WriteByte(Send.Tasto);

            m_TxPacket.Payload = ms.GetBuffer();
            m_TxPacket.CopyToBuffer(ConnectionType.USB, ref OUTBuffer);
            if (GetDataFromUSBDevice() > 0)
            {
                // Success only means the reply echoed SET_TX_BINCODE; the reply payload is not
                // examined.
                if (m_RxPacket.Command == (byte)TxCmdEnum.SET_TX_BINCODE) ris = true;
            }
            return (ris);
        }

        [ComVisible(true)]
        public byte GetTxLim(uint code)
        {
            // Tests bit 30 and shifts it down by 24, so the result is 0x40 when the bit is set and
            // 0 otherwise.
            return ((byte)((code & 0x40000000) >> 24));
        }

        [ComVisible(true)]
        public byte GetQBChn(uint code)
        {
            // Bit 28 shifted down by 24: 0x10 when set, 0 otherwise.
            return ((byte)((code & 0x10000000) >> 24));
        }

        [ComVisible(true)]
        public byte GetPass(uint code)
        {
            // The mask covers bits 31 and 29, so the result is one of 0, 0x20, 0x80 or 0xA0.
            return ((byte)((code & 0xA0000000) >> 24));
        }

        [ComVisible(true)]
        public byte GetTxPage(byte tasto)
        {
            // Bits 5 and 4 of the key byte as a value from 0 to 3: 0x35 gives 3.
            return ((byte)(((tasto & 0x30) >> 4) & 0x03));
        }

        [ComVisible(true)]
        public byte GetTxSost(byte tasto)
        {
            // Bits 7 and 6 of the key byte as a value from 0 to 3: 0xC5 gives 3.
            return ((byte)((tasto & 0x000000C0) >> 6));
        }

        public bool Connect()
        {
            // Refreshes state through UpdateData and reports AutenticatedState, which UpdateData
            // sets whenever AttachedState is true.
            UpdateData();
            return (AutenticatedState);
        }

        private void UpdateGenericData()
        {
            // Same icon and event logic as UpdateData but without the info query or the menu
            // update, for devices found by a caller-given ID.
            EventHandler myEvent = null;
            if (AttachedState == true)
            {
                StatusLed.Image = Resource.usbon;
                myEvent = Connected;

                // Authentication is set directly, without a handshake, and the icon switches to
                // the authenticated image.
                AutenticatedState = true;
                if (AutenticatedState) StatusLed.Image = Resource.usbon_ok;
            }
            // Checked after the attached branch so a broken link overrides it: the icon goes off,
            // the info is cleared and Disconnected replaces Connected.
            if (AttachedState == false || AttachedButBroken == true)
            {
                StatusLed.Image = Resource.usboff;
                ResetInfo();
                myEvent = Disconnected;
            }
            // One of the two events is always chosen; it is raised only if it has subscribers.
            if (myEvent != null)
            myEvent(this, EventArgs.Empty);

            ProgInfo.SetToolTip(StatusLed, this.DevInfo);
        }
        private void UpdateData()
        {
            EventHandler myEvent = null;
            if (AttachedState == true)
            {
                StatusLed.Image = Resource.usbon;
                myEvent = Connected;

                // As in UpdateGenericData, attachment alone marks the link authenticated, which
                // lets GetInfo's guard pass.
                AutenticatedState = true;
                if (AutenticatedState) StatusLed.Image = Resource.usbon_ok;
                // GetInfo runs on this thread and can block while its five requests wait for
                // replies.
                GetInfo();
            }
            if (AttachedState == false || AttachedButBroken == true)
            {
                StatusLed.Image = Resource.usboff;
                ResetInfo();
                myEvent = Disconnected;
            }
            if (myEvent != null)
                myEvent(this, EventArgs.Empty);

            // Setting Checked raises CheckedChanged; when an item goes from unchecked to checked,
            // its handler sends SET_FREQ to the device and reads the frequency back.
            switch (Frequency)
            {
                case FrequencyEnum.FREQ_433:
                    {
                        mHzToolStripMenuItem868.Checked = false;
                        mHzToolStripMenuItem433.Checked = true;
                        break;
                    }
                case FrequencyEnum.FREQ_868:
                    {
                        mHzToolStripMenuItem868.Checked = true;
                        mHzToolStripMenuItem433.Checked = false;
                        break;
                    }
            }
            ProgInfo.SetToolTip(StatusLed, this.DevInfo);
        }

        private void GestErr(byte ErrCode)
        {
            // Only the three listed codes show a message box, which blocks until dismissed; any
            // other error code produces no message.
            switch (ErrCode)
            {
                case (byte)ErrEnum.ERR_CMD_UNKNOWED: MessageBox.Show("ERROR: Command unknown", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error); break;
                case (byte)ErrEnum.ERR_AUTH_USER: MessageBox.Show("ERROR: user validation failed", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error); break;
                case (byte)ErrEnum.ERR_AUTH_PASS: MessageBox.Show("ERROR: password validation failed", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error); break;
            }
        }

        [ComVisible(false)]
        public bool ReadFileManagedBuffer(SafeFileHandle hFile, Byte[] INBuffer, uint nNumberOfBytesToRead, ref uint lpNumberOfBytesRead, IntPtr lpOverlapped)
        {
            // Declare pointers.
            IntPtr pBuffer = IntPtr.Zero;
            // The parameter INBuffer hides the field of the same name; GetDataFromUSBDevice passes
            // the field, so the data lands there.
            IntPtr hEventObject = IntPtr.Zero;
            NativeOverlapped HIDOverlapped = new NativeOverlapped();

            IntPtr pHIDOverlapped = IntPtr.Zero;
            Int32 Result = 0;
            // Preset to the requested count; when the read completes late, GetOverlappedResult
            // replaces it with the actual count, which is then copied and reported.
            int numberOfBytesRead = Convert.ToInt32(nNumberOfBytesToRead);

            try
            {
                // Set the members of the overlapped structure.
                hEventObject = usbGenericHidCommunication.CreateEvent(IntPtr.Zero, false, false, "");
                HIDOverlapped.OffsetLow = 0;
                HIDOverlapped.OffsetHigh = 0;
                // The event goes into the overlapped structure so the completion can be waited on
                // below.
                HIDOverlapped.EventHandle = hEventObject;

                // Allocate memory for the HIDOverlapped structure.

                pHIDOverlapped = Marshal.AllocHGlobal(Marshal.SizeOf(HIDOverlapped));

                // Copy the members of the HIDOverlapped structure to the allocated memory.

                Marshal.StructureToPtr(HIDOverlapped, pHIDOverlapped, false);

                // Allocate memory for the unmanaged input report buffer.
                // The buffer must persist until the read operation completes.

                pBuffer = Marshal.AllocHGlobal((int)nNumberOfBytesToRead);

                // Read from the device.
                if (ReadFile(hFile, pBuffer, nNumberOfBytesToRead, ref lpNumberOfBytesRead, pHIDOverlapped))
                {
                    // Completed at once: lpNumberOfBytesRead already holds the count, so the copy
                    // uses it.
                    Marshal.Copy(pBuffer, INBuffer, 0, (int)lpNumberOfBytesRead);
                    Marshal.FreeHGlobal(pBuffer);
                    return true;
                }
                else
                {
                    // The read may take up to 10 s. On timeout the pending I/O is cancelled and no
                    // data is copied; its buffers are released once the cancel has completed.
                    Result = usbGenericHidCommunication.WaitForSingleObject(hEventObject, 10000);

                    switch (Result)
                    {
                        case (int)usbGenericHidCommunication.WAIT_OBJECT_0:

                            // With wait set to false, this only collects the byte count of the
                            // read that has already finished.
                            usbGenericHidCommunication.GetOverlappedResult(hFile, pHIDOverlapped, ref numberOfBytesRead, false);

                            lpNumberOfBytesRead = (uint)numberOfBytesRead;
                            // Copy the unmanaged input report buffer to managed memory

                            Marshal.Copy(pBuffer, INBuffer, 0, numberOfBytesRead);
                            Marshal.FreeHGlobal(pBuffer);
                            return true;

                        case (int)usbGenericHidCommunication.WAIT_TIMEOUT:
                            usbGenericHidCommunication.CancelIo(hFile);
                            usbGenericHidCommunication.GetOverlappedResult(hFile, pHIDOverlapped, ref numberOfBytesRead, true);
                            Marshal.FreeHGlobal(pBuffer);
                            return false;


                        default:
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle exceptions.
                if (pBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuffer);
                }
                return false;
            }
            finally
            {
                // The overlapped block and the event are released on every path, including after
                // an exception.
                Marshal.FreeHGlobal(pHIDOverlapped);
                CloseHandle(hEventObject);
            }
        }

        [ComVisible(false)]
        public bool WriteFileManagedBuffer(SafeFileHandle hFile, Byte[] OUTBuffer, uint nNumberOfBytesToWrite, ref uint lpNumberOfBytesWritten, IntPtr lpOverlapped)
        {

            // Declare pointers.
            IntPtr pBuffer = IntPtr.Zero;
            IntPtr hEventObject = IntPtr.Zero;
            NativeOverlapped HIDOverlapped = new NativeOverlapped();

            IntPtr pHIDOverlapped = IntPtr.Zero;
            Int32 Result = 0;
            // Preset to the requested length; GetOverlappedResult overwrites it when the write
            // completes.
            int numberOfBytesWritten = Convert.ToInt32(nNumberOfBytesToWrite);

            try
            {
                // Set the members of the overlapped structure.
                hEventObject = usbGenericHidCommunication.CreateEvent(IntPtr.Zero, false, false, "");
                HIDOverlapped.OffsetLow = 0;
                HIDOverlapped.OffsetHigh = 0;
                HIDOverlapped.EventHandle = hEventObject;

                // Allocate memory for the HIDOverlapped structure.

                pHIDOverlapped = Marshal.AllocHGlobal(Marshal.SizeOf(HIDOverlapped));

                // Copy the members of the HIDOverlapped structure to the allocated memory.
                Marshal.StructureToPtr(HIDOverlapped, pHIDOverlapped, false);

                pBuffer = Marshal.AllocHGlobal((int)nNumberOfBytesToWrite);
                Marshal.Copy(OUTBuffer, 0, pBuffer, (int)nNumberOfBytesToWrite);

                // Write to the device.
                if (WriteFile(hFile, OUTBuffer, nNumberOfBytesToWrite, ref lpNumberOfBytesWritten, pHIDOverlapped))
                {
                    Marshal.FreeHGlobal(pBuffer);
                    return true;
                }
                else
                {
                    // Writes get 3 s before the pending I/O is cancelled, and its buffers are
                    // released once the cancel has completed.
                    Result = usbGenericHidCommunication.WaitForSingleObject(hEventObject, 3000);

                    switch (Result)
                    {
                        case (int)usbGenericHidCommunication.WAIT_OBJECT_0:

                            usbGenericHidCommunication.GetOverlappedResult(hFile, pHIDOverlapped, ref numberOfBytesWritten, false);

                            Marshal.FreeHGlobal(pBuffer);
                            return true;

                        case (int)usbGenericHidCommunication.WAIT_TIMEOUT:
                            usbGenericHidCommunication.CancelIo(hFile);
                            usbGenericHidCommunication.GetOverlappedResult(hFile, pHIDOverlapped, ref numberOfBytesWritten, true);
                            Marshal.FreeHGlobal(pBuffer);
                            return false;

                        default:
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle exceptions.
                if (pBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuffer);
                }
                return false;
            }
            finally
            {
                // As in the read helper, the overlapped block and the event are released on every
                // path.
                Marshal.FreeHGlobal(pHIDOverlapped);
                CloseHandle(hEventObject);
            }
        }

        #region WaitForTx_Tick

        private void WaitForTx_Tick(object sender, EventArgs e)
        {
            // Runs each interval while WaitForTx is enabled; m_WaitFor selects whether it waits
            // for a transmitter to appear or to go.
            switch (m_WaitFor)
            {
                case WaitType.Insert:
                    // Tries used up: the timer is stopped while the prompt is open. Cancel leaves
                    // it stopped, which ends WaitForTxUSB's loop with TxPresent false; Retry
                    // restarts it with 10 tries and still runs a check in this same tick.
                    if (m_NumTries <= 0)
                    {
                        WaitForTx.Stop();
                        if (MessageBox.Show(m_strMsg, m_strCaption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                        {
                            TxPresent = false;
                            return;
                        }
                        else
                        {
                            m_NumTries = 10;
                            WaitForTx.Enabled = true;
                        }
                    }

                    byte[] t = BitConverter.GetBytes(IsTxPresent(1));
                    // The low byte of the code, the first reply byte on a little-endian machine,
                    // must be exactly 1.
                    if (t[0] == 1)
                    {
                        TxPresent = true;
                        if (TxIsPresent != null)
                            TxIsPresent(this, EventArgs.Empty);
                        WaitForTx.Stop();
                    }
                    else
                    {
                        m_NumTries--;
                    }
                    break;

                case WaitType.Remove:
                    // Same prompt logic for removal, but OK restarts the timer with 5 tries
                    // instead of 10.
                    if (m_NumTries <= 0)
                    {
                        WaitForTx.Stop();
                        if (MessageBox.Show(m_strMsg, m_strCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                        {
                            TxPresent = false;
                            return;
                        }
                        else
                        {
                            m_NumTries = 5;
                            WaitForTx.Start();
                        }
                    }

                    byte[] r = BitConverter.GetBytes(IsTxPresent(1));
                    // Any low byte other than 1, including the 0 code returned when no reply
                    // arrives, counts as removed.
                    if (r[0] != 1)
                    {
                        TxPresent = false;
                        if (TxIsRemoved != null)
                            TxIsRemoved(this, EventArgs.Empty);
                        WaitForTx.Stop();
                    }
                    else
                    {
                        m_NumTries--;
                    }
                    break;
            }
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.PictureBox StatusLed;
        public System.Windows.Forms.ToolTip ProgInfo;
        public System.Windows.Forms.ContextMenuStrip contextMenuTool;
        public System.Windows.Forms.ToolStripMenuItem frequencyToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem mHzToolStripMenuItem433;
        public System.Windows.Forms.ToolStripMenuItem mHzToolStripMenuItem868;
        /// <summary>
        /// Its interval is set by WaitForTxUSB to 300 ms or by WaitForRemoveTxUSB to 200 ms before
        /// each start.
        /// </summary>
        private System.Windows.Forms.Timer WaitForTx;

        protected override void Dispose(bool disposing)
        {
            // Disposing the components container also disposes the context menu, the tooltip and
            // the timer created with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The status picture fills the control and opens the frequency menu on right-click; both
        /// menu items toggle on click and are kept exclusive by their CheckedChanged handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.StatusLed = new System.Windows.Forms.PictureBox();
            this.contextMenuTool = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.frequencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mHzToolStripMenuItem433 = new System.Windows.Forms.ToolStripMenuItem();
            this.mHzToolStripMenuItem868 = new System.Windows.Forms.ToolStripMenuItem();
            this.ProgInfo = new System.Windows.Forms.ToolTip(this.components);
            this.WaitForTx = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.StatusLed)).BeginInit();
            this.contextMenuTool.SuspendLayout();
            this.SuspendLayout();
            // 
            // StatusLed
            // 
            this.StatusLed.BackColor = System.Drawing.Color.Transparent;
            this.StatusLed.ContextMenuStrip = this.contextMenuTool;
            this.StatusLed.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StatusLed.Image = Resource.usboff;
            this.StatusLed.Location = new System.Drawing.Point(0, 0);
            this.StatusLed.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.StatusLed.Name = "StatusLed";
            this.StatusLed.Size = new System.Drawing.Size(48, 46);
            this.StatusLed.TabIndex = 0;
            this.StatusLed.TabStop = false;
            // 
            // contextMenuTool
            // 
            this.contextMenuTool.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.frequencyToolStripMenuItem});
            this.contextMenuTool.Name = "contextMenuTool";
            this.contextMenuTool.Size = new System.Drawing.Size(146, 28);
            this.contextMenuTool.Text = "Frequency";
            // 
            // frequencyToolStripMenuItem
            // 
            this.frequencyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mHzToolStripMenuItem433,
            this.mHzToolStripMenuItem868});
            this.frequencyToolStripMenuItem.Name = "frequencyToolStripMenuItem";
            this.frequencyToolStripMenuItem.Size = new System.Drawing.Size(145, 24);
            this.frequencyToolStripMenuItem.Text = "Frequency";
            // 
            // mHzToolStripMenuItem433
            // 
            this.mHzToolStripMenuItem433.CheckOnClick = true;
            this.mHzToolStripMenuItem433.Name = "mHzToolStripMenuItem433";
            this.mHzToolStripMenuItem433.Size = new System.Drawing.Size(137, 24);
            this.mHzToolStripMenuItem433.Text = "433 MHz";
            this.mHzToolStripMenuItem433.CheckedChanged += new System.EventHandler(this.mHzToolStripMenuItem433_CheckedChanged);
            // 
            // mHzToolStripMenuItem868
            // 
            this.mHzToolStripMenuItem868.CheckOnClick = true;
            this.mHzToolStripMenuItem868.Name = "mHzToolStripMenuItem868";
            this.mHzToolStripMenuItem868.Size = new System.Drawing.Size(137, 24);
            this.mHzToolStripMenuItem868.Text = "868 Mhz";
            this.mHzToolStripMenuItem868.CheckedChanged += new System.EventHandler(this.mHzToolStripMenuItem868_CheckedChanged);
            // 
            // ProgInfo
            // 
            this.ProgInfo.IsBalloon = true;
            this.ProgInfo.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.ProgInfo.ToolTipTitle = "Device Informations";
            // 
            // WaitForTx
            // 
            this.WaitForTx.Tick += new System.EventHandler(this.WaitForTx_Tick);
            // 
            // USBProg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.StatusLed);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "USBProg";
            this.Size = new System.Drawing.Size(48, 46);
            ((System.ComponentModel.ISupportInitialize)(this.StatusLed)).EndInit();
            this.contextMenuTool.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
