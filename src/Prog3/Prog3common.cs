/*
 * Defines numeric codes for each command family, the frequency choices and the error kinds. Every
 * value fits in one byte, numbering starts at 0x01, and every enum keeps 0xFF for its error or
 * catch-all member.
 */
namespace Prog3
{
    public enum AuthCmdEnum
    {
        REQUEST_ACCESS = 0x01,
        REQUEST_USER = 0x02,
        REQUEST_PSWD = 0x03,
        REQUEST_CUSTID = 0x04,
        AUTH_OK = 0x05,
        REQUEST_ERR = 0xFF
    }

    public enum InfoCmdEnum
    {
        GET_SN = 0x01,
        GET_NAME = 0x02,
        GET_FW_VER = 0x03,
        GET_HW_VER = 0x04,
        GET_FREQ = 0x05,
        INFO_ERR = 0xFF
    }
    
    public enum SetCmdEnum
    {
        SET_FREQ = 0x01,
        SET_ERR = 0xFF
    }

    /// <summary>
    /// Each get code is followed by its matching set code, one higher: GET_TX_BINCODE is 0x01 and
    /// SET_TX_BINCODE is 0x02.
    /// </summary>
    public enum TxCmdEnum
    {
    GET_TX_BINCODE = 0x01,
    SET_TX_BINCODE = 0x02,
    GET_TX_SERIAL = 0x03,
    SET_TX_SERIAL = 0x04,
    GET_TX_CUSTID = 0x05,
    SET_TX_CUSTID = 0x06,
    GET_TX_TXLIMIT = 0x07,
    SET_TX_TXLIMIT = 0x08,
    GET_TX_SUBTITUTIVE = 0x09,
    SET_TX_SUBTITUTIVE = 0x0A,
    TX_ERR = 0xFF
    }

    /// <summary>
    /// The first five codes, 0x01 to 0x05, are reads only; from 0x06 on, each get code is followed
    /// by its set code.
    /// </summary>
    public enum RxCmdEnum
    {
    GET_RX_COUNT = 0x01,
    GET_RX_ADDRESS = 0x02,
    GET_RX_ID = 0x03,
    GET_RX_TYPE = 0x04,
    GET_RX_STATUS = 0x05,
    GET_RX_CONTRACT = 0x06,
    SET_RX_CONTRACT = 0x07,
    GET_RX_FLAGS = 0x08,
    SET_RX_FLAGS = 0x09,
    GET_RX_MODEL = 0x0A,
    SET_RX_MODEL = 0x0B,
    GET_RX_CELL = 0x0C,
    SET_RX_CELL = 0x0D,
    RX_ERR = 0xFF
    }
    
    public enum FrequencyEnum
    {
        FREQ_433 = 0x01,
        FREQ_868 = 0x02,
        FREQ_ERR = 0xFF
    }
    
    public enum ErrEnum
    {
        ERR_CMD_UNKNOWED = 0x01,
        ERR_AUTH_USER = 0x02,
        ERR_AUTH_PASS = 0x03,
        ERR_GENERIC = 0xFF
    }
}
