/*
 * Small enums naming the link kind, the device kind, the insert or remove wait and the message
 * category; MsgType jumps from 5 to 240 for CloseLink.
 */
namespace Prog3 {
    using System.Windows.Forms;

    public enum ConnectionType {
        WhiFi = 1,
        USB = 2
    };

    public enum DevType {
        Prog = 0,
        Rx = 1,
        Tx = 2,
        Tag = 3
    }

    public enum WaitType {
        Insert = 0,
        Remove = 1
    }


    public enum MsgType {
        Authentication = 1,
        InfoRequest = 2,
        CmdGet = 3,
        CmdSet = 4,
        FwUpgrade = 5,
        CloseLink = 240
    }
}
