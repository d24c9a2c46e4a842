/*
 * Declares what a device link must offer: opening, checking and closing a USB link, detecting and
 * coding a transmitter, and reading or setting the device's identity and frequency.
 */
namespace Prog3
{
    using System;
    using System.Windows.Forms;

    public interface IProg3
    {
        bool LinkUSB(string DeviceID);
        bool Connect();
        bool IsUSBConnected();
        void CloseLink();
        bool IsTxPlaced(byte TxType);
        uint IsTxPresent(byte TxType);
        bool SetTxCode(uint BinCode, byte Tasto);
        UInt64 GetTxBinCode();
        Int16 GetPage();
        Int16 GetSubstitutive();
        string GetDevName();
        string GetDevSerNum();
        string GetDevFwRel();
        string GetDevHwRel();
        string GetDevFreq();
        string SetDevFreq(uint Freq);
    };
}
