/*
 * Models a fixed 64-byte frame of four header bytes (device type, message type, command and
 * payload length) followed by up to 60 payload bytes. The Buffer getter rebuilds the header from
 * the fields and copies the payload into the frame on every read. CopyToBuffer writes the first
 * MsgLenght bytes of that frame into a transport buffer, and CopyFromBuffer parses one back into
 * the fields; over USB both shift everything by one byte. ResetPacket clears the frame and fields
 * before reuse.
 */
using System;
using System.Linq;

namespace Prog3
{
    public class Packet
    {
        public enum PayloadRx
        {
            HIID = 0,
            LOID = 1,
            CELLINDEX = 2,
            DATA = 3
        }
        public enum Pos
        {
            DEV_TYPE = 0,
            MSG_TYPE = 1,
            CMD = 2,
            PAYLOAD_LEN = 3,
            PAYLOAD = 4
        }
        public const byte PAYLOAD_LENGTH = 60;
        public const byte PAYLOAD_OFFSET = 4;
        public const byte BUFFER_LENGTH = 64;

        private byte m_ByteToSend;

        private byte m_PayloadLen;
        private DevType m_DevType;
        private MsgType m_MsgType;
        private byte m_Cmd;
        private byte[] m_payload;
        private byte[] m_Buffer;

        public Packet()
        {
            m_ByteToSend = Packet.PAYLOAD_OFFSET;
            m_Buffer = new byte[BUFFER_LENGTH];
        }

        //property
        public byte[] Buffer
        {
            get
            {
                // The payload must be at most PAYLOAD_LENGTH bytes, or the copy below runs past
                // the 64-byte array and throws. Bytes after the payload keep their earlier
                // contents until ResetPacket clears them.
                m_Buffer[(int)Pos.PAYLOAD_LEN]  = PayloadLen;
                m_Buffer[(int)Pos.DEV_TYPE]     = (byte)m_DevType;
                m_Buffer[(int)Pos.MSG_TYPE]     = (byte)m_MsgType ;
                m_Buffer[(int)Pos.CMD]          = m_Cmd;

                if (m_payload != null)
                {
                    for (short i = 0; i < m_payload.Count(); i++)
                    {
                        m_Buffer[i + PAYLOAD_OFFSET] = m_payload[i];
                    }
                }
                return m_Buffer;
            }
            set
            {
                m_Buffer = value;
            }
        }

        public byte[] Payload
        {
            get
            {
                return m_payload;
            }
            set
            {
                m_payload = value;
            }
        }

        public byte PayloadLen
        {
            get
            {
                if (Payload == null)
                    return 0;
                
                // The getter always derives the length from Payload, so a value assigned through
                // the setter is replaced on the next read.
                m_PayloadLen = (byte)Payload.Count();
                return m_PayloadLen;
            }
            set
            {
                m_PayloadLen = value;
            }
        }

        public byte MsgLenght
        {
            get
            {
                // Header plus payload: a 10-byte payload gives 4 + 10 = 14.
                m_ByteToSend = Packet.PAYLOAD_OFFSET;
                m_ByteToSend += PayloadLen;
                return m_ByteToSend;
            }
            set
            {
                m_ByteToSend = value;
            }
        }

        public DevType DeviceType
        {
            get
            {
                return m_DevType;
            }
            set
            {
                m_DevType = value;
            }
        }

        public MsgType MessageType
        {
            get
            {
                return m_MsgType;
            }
            set
            {
                m_MsgType = value;
            }
        }

        public byte Command
        {
            get
            {
                return m_Cmd;
            }
            set
            {
                m_Cmd = value;
            }

        }

        public void ResetPacket()
        {
            Array.Clear(m_Buffer, 0, m_Buffer.Length);
            Command = 0x00;
            DeviceType = DevType.Prog;
            MessageType = 0;
            Payload = null;
        }
        public void CopyToBuffer(ConnectionType LinkType,ref byte[] TargetBuffer)
        {
            int offset = 0;

            switch (LinkType)
            {
                // USB frames start one byte later in the target, so with a 10-byte payload bytes 1
                // to 14 are filled; the target must hold MsgLenght plus this offset.
                case ConnectionType.USB:
                    offset = 1;
                    break;
                case ConnectionType.WhiFi:
                    break;
            }

            for (int i=0;i< MsgLenght;++i)
            {
                TargetBuffer[i+offset] = this.Buffer[i];
            }
        }

        public void CopyFromBuffer(ConnectionType LinkType,ref byte[] SourceBuffer)
        {
            int offset = 0;

            switch (LinkType)
            {
                case ConnectionType.USB:
                    offset = 1;
                    break;
                case ConnectionType.WhiFi:
                    break;
            }
            Command = SourceBuffer[(int)Pos.CMD + offset];
            MessageType = (MsgType)SourceBuffer[(int)Pos.MSG_TYPE + offset];
            DeviceType = (DevType)SourceBuffer[(int)Pos.DEV_TYPE + offset];

            
            // The declared length is clamped to PAYLOAD_LENGTH, so a length byte of 200 yields a
            // 60-byte payload. The source must hold PAYLOAD_OFFSET plus that length plus the
            // offset.
            Payload = new byte[Math.Min(SourceBuffer[(int)Pos.PAYLOAD_LEN + offset], PAYLOAD_LENGTH)];

            for (short i = 0;i< this.Payload.Length;++i)
            {
                Payload[i] = SourceBuffer[(int)Pos.PAYLOAD + i + offset];
            }

        }
    }
}
