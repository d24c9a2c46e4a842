/*
 * Drives a USBProg hosted in a shown form and logs every event it raises by name, in order. It
 * covers linking, frequency switching, transmitter checks and waits, code writes, device-change
 * messages, the helper's usbEvent, and registry marks under a CLSID key. Most tests link through
 * Link first, so their event list starts empty.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Prog3;
using Xunit;

namespace Prog3.Tests
{
    // USBProg hosted in a form, as a host program has it, talking to the programmer stand-in
    // of stubs/. Its environment variables unplug the programmer and take the transmitter away.
    public class USBProgTests : IDisposable
    {
        /// <summary>
        /// These are the Win32 device-change message and its arrival and removal-complete codes,
        /// sent as WParam.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private readonly Form host = new Form();
        private readonly USBProg prog = new USBProg();
        private readonly List<string> events = new List<string>();

        public USBProgTests()
        {
            // Environment variables belong to the whole process and may have been left set, so the
            // plugged, transmitter-placed defaults are restored first.
            Plug(true);
            PlaceTx(true);
            host.Controls.Add(prog);
            host.Show();
            prog.Connected += (s, e) => events.Add("Connected");
            prog.Disconnected += (s, e) => events.Add("Disconnected");
            prog.ChangeFrequency += (s, e) => events.Add("ChangeFrequency");
            prog.TxIsPresent += (s, e) => events.Add("TxIsPresent");
            prog.TxIsRemoved += (s, e) => events.Add("TxIsRemoved");
        }

        public void Dispose()
        {
            Plug(true);
            PlaceTx(true);
            host.Dispose();
        }

        private static void Plug(bool plugged)
        {
            // A null value removes the variable, so only "1" marks the condition.
            Environment.SetEnvironmentVariable("PROG3_STUB_UNPLUGGED", plugged ? null : "1");
        }

        private static void PlaceTx(bool placed)
        {
            Environment.SetEnvironmentVariable("PROG3_STUB_NO_TX", placed ? null : "1");
        }

        private void Link()
        {
            Assert.True(prog.LinkUSB());
            // Clearing drops the events raised by linking, so each test checks only its own.
            events.Clear();
        }

        // Windows' part: the message it sends the control's window when a device comes or goes.
        private void DeviceChange(int change)
        {
            Message m = Message.Create(prog.Handle, WM_DEVICECHANGE, new IntPtr(change), IntPtr.Zero);
            // The message goes through the control's WindowTarget, the path Windows' own messages
            // take. It carries the change code as WParam and nothing as LParam.
            prog.WindowTarget.OnMessage(ref m);
        }

        [Fact]
        public void LinkUSBFindsTheProgrammerAndReadsItsInfo()
        {
            Assert.True(prog.LinkUSB());

            Assert.True(prog.IsUSBConnected());
            Assert.Equal("Prog3 USB", prog.GetDevName());
            Assert.Equal("0042", prog.GetDevSerNum());
            // Releases are compared with floats formatted by "F" in the current culture, so the
            // decimal separator follows the machine's settings.
            Assert.Equal(1.5f.ToString("F"), prog.GetDevFwRel());
            Assert.Equal(1.0f.ToString("F"), prog.GetDevHwRel());
            Assert.Equal("433 MHz", prog.GetDevFreq());
            Assert.Contains("\nDevice name: Prog3 USB\nDevice Serial number: 0042\n", prog.DevInfo);
            // DevInfo puts each field on a line led by a newline, ending with the frequency's enum
            // name.
            Assert.EndsWith("\nDevice Frequency: FREQ_433", prog.DevInfo);
            Assert.True(prog.mHzToolStripMenuItem433.Checked);
            Assert.True(prog.Connect());
            Assert.Equal(new[] { "Connected", "Connected" }, events);
        }

        [Fact]
        public void LinkUSBWithAnotherDeviceOrUnpluggedGivesFalse()
        {
            Assert.False(prog.Connect());
            // A device string with other IDs fails, as does linking while unplugged. The three
            // failed calls leave three Disconnected events.
            Assert.False(prog.LinkUSB("Vid_1234&Pid_5678"));
            Plug(false);
            Assert.False(prog.LinkUSB());

            Assert.False(prog.IsUSBConnected());
            Assert.Null(prog.GetDevName());
            Assert.Equal("", prog.GetDevFreq());
            Assert.Equal(new[] { "Disconnected", "Disconnected", "Disconnected" }, events);
        }

        [Fact]
        public void SetDevFreqAndTheLedMenuSwitchTheFrequency()
        {
            Link();

            Assert.Equal("868 MHz", prog.SetDevFreq((uint)FrequencyEnum.FREQ_868));
            Assert.Equal("433 MHz", prog.SetDevFreq((uint)FrequencyEnum.FREQ_433));
            prog.mHzToolStripMenuItem868.PerformClick();
            Assert.Equal("868 MHz", prog.GetDevFreq());
            // Clicking one frequency item unchecks the other. Neither the menu nor SetDevFreq
            // raises any event.
            Assert.False(prog.mHzToolStripMenuItem433.Checked);
            prog.mHzToolStripMenuItem433.PerformClick();
            Assert.Equal("433 MHz", prog.GetDevFreq());
            Assert.Empty(events);
        }

        [Fact]
        public void IsTxPresentAndIsTxPlacedFollowTheTransmitterPlace()
        {
            Link();

            Assert.True(prog.IsTxPlaced(1));
            // Only the low byte of IsTxPresent is compared here. With no transmitter the whole
            // value is 0.
            Assert.Equal(1u, prog.IsTxPresent(1) & 0xFF);
            Assert.True(prog.TxPresent);
            Assert.Equal("1.2", prog.TxHWRel);
            Assert.Equal("1.4", prog.TxFWRel);

            PlaceTx(false);
            Assert.False(prog.IsTxPlaced(1));
            Assert.Equal(0u, prog.IsTxPresent(1));
            Assert.False(prog.TxPresent);
        }

        [Fact]
        public void WaitsEndWhenTheTransmitterIsPlacedOrRemoved()
        {
            Link();

            // Each wait returns true once its condition holds, raising its own event.
            Assert.True(prog.WaitForTxUSB("BTX"));
            PlaceTx(false);
            Assert.True(prog.WaitForRemoveTxUSB("BTX"));
            Assert.Equal(new[] { "TxIsPresent", "TxIsRemoved" }, events);
        }

        [Fact]
        public void SetTxCodeIsReadBackByGetTxBinCode()
        {
            Link();

            // 0x90 is 10 01 0000 in binary, so the key byte gives substitutive 2 and page 1.
            Assert.True(prog.SetTxCode(0x3ABC0042, 0x90));
            Assert.Equal(0x3ABC0042UL, prog.GetTxBinCode());
            Assert.Equal(1, prog.GetPage());
            Assert.Equal(2, prog.GetSubstitutive());
        }

        [Fact]
        public void GetTxBinCodeWithoutATransmitterGivesTheNoTransmitterError()
        {
            Link();
            PlaceTx(false);

            // With no transmitter, GetTxBinCode returns this fixed value instead of a code.
            Assert.Equal(0xFFFF00FFUL, prog.GetTxBinCode());
        }

        [Fact]
        public void RawCommandsAreAnsweredInTheOlderForm()
        {
            Link();

            Assert.Equal("Prog3 USB", prog.GetStringFromProg(InfoCmdEnum.GET_NAME));
            Assert.Equal("0042", prog.GetStringFromProg(InfoCmdEnum.GET_SN));
            Assert.Equal((byte)InfoCmdEnum.GET_FW_VER, prog.SendDataToProg(InfoCmdEnum.GET_FW_VER, new byte[] { 0x10, 0x20 }));
        }

        [Fact]
        public void DeviceChangesAreFollowedOnceLinked()
        {
            // An arrival before any link is ignored: no connection and no events.
            DeviceChange(DBT_DEVICEARRIVAL);
            Assert.False(prog.IsUSBConnected());
            Assert.Empty(events);

            Link();
            Plug(false);
            // The programmer is unplugged before the removal message and plugged back before the
            // arrival message, so each message meets the matching state.
            DeviceChange(DBT_DEVICEREMOVECOMPLETE);
            Assert.False(prog.IsUSBConnected());
            Assert.Null(prog.GetDevName());

            Plug(true);
            DeviceChange(DBT_DEVICEARRIVAL);
            Assert.True(prog.IsUSBConnected());
            Assert.Equal("Prog3 USB", prog.GetDevName());
            Assert.Equal(new[] { "Disconnected", "Connected" }, events);
        }

        [Fact]
        public void TheHelpersUsbEventRefreshesTheLinkState()
        {
            Link();
            // Private state is reached by reflection. UsbComm holds the helper, and usbEvent, a
            // field-like event, keeps its delegate in a private field of the same name.
            object comm = typeof(USBProg).GetField("UsbComm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(prog);
            EventHandler usbEvent = (EventHandler)comm.GetType().GetField("usbEvent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(comm);

            // Invoking the delegate as the helper would makes USBProg drop the link and raise
            // Disconnected.
            usbEvent(comm, EventArgs.Empty);

            Assert.False(prog.IsUSBConnected());
            Assert.Equal(new[] { "Disconnected" }, events);
        }

        [Fact]
        public void RegisterClassMarksTheControlAndUnregisterClassUndoesIt()
        {
            // A unique, upper-case CLSID key with an InprocServer32 subkey is created under
            // HKEY_CLASSES_ROOT, which needs write access there.
            string clsid = @"CLSID\{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
            Registry.ClassesRoot.CreateSubKey(clsid + @"\InprocServer32").Close();
            try
            {
                USBProg.RegisterClass(@"HKEY_CLASSES_ROOT\" + clsid);
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
                {
                    Assert.NotNull(key.OpenSubKey("Control"));
                    Assert.Equal(typeof(USBProg).Assembly.CodeBase, key.OpenSubKey("InprocServer32").GetValue("CodeBase"));
                }

                USBProg.UnregisterClass(@"HKEY_CLASSES_ROOT\" + clsid);
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
                {
                    Assert.Null(key.OpenSubKey("Control"));
                    // Unregistering removes the Control subkey and the CodeBase value but leaves
                    // InprocServer32 in place.
                    Assert.Null(key.OpenSubKey("InprocServer32").GetValue("CodeBase"));
                }
            }
            finally
            {
                // The test key tree is deleted even when an assertion fails. The false argument
                // keeps a missing key from throwing.
                Registry.ClassesRoot.DeleteSubKeyTree(clsid, false);
            }
        }

        [Fact]
        public void CodeFieldsAreReadFromBinCodeAndKey()
        {
            // These calls need no link. Bit 30 of the code gives 0x40, bit 28 gives 0x10, and bits
            // 31 and 29 of all-ones give 0xA0. Bits 5-4 of 0xEF give 2, and bits 7-6 of 0xC0 give
            // 3.
            Assert.Equal(0x40, prog.GetTxLim(0x7FFFFFFF));
            Assert.Equal(0, prog.GetTxLim(0x3FFFFFFF));
            Assert.Equal(0x10, prog.GetQBChn(0x1ABC1234));
            Assert.Equal(0xA0, prog.GetPass(0xFFFFFFFF));
            Assert.Equal(2, prog.GetTxPage(0xEF));
            Assert.Equal(3, prog.GetTxSost(0xC0));
        }
    }
}
