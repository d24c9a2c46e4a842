/*
 * Pins Packet's message layout: four header bytes (device type, message type, command, payload
 * length) followed by the payload. For USB the message starts at index 1, with the first byte left
 * untouched; for WhiFi it starts at index 0.
 */
using System.Linq;
using Prog3;
using Xunit;

namespace Prog3.Tests
{
    public class PacketTests
    {
        private static Packet TxSetCode()
        {
            Packet packet = new Packet();
            packet.DeviceType = DevType.Tx;
            packet.MessageType = MsgType.CmdSet;
            packet.Command = 2;
            packet.Payload = new byte[] { 0x78, 0x56 };
            return packet;
        }

        [Fact]
        public void CopyToBufferWritesHeaderAndPayloadAfterTheUsbReportIdOnly()
        {
            Packet packet = TxSetCode();
            // Filling with 0xFF shows which bytes CopyToBuffer leaves alone: the first USB byte
            // and everything after the message.
            byte[] usb = Enumerable.Repeat((byte)0xFF, 65).ToArray();
            byte[] wifi = Enumerable.Repeat((byte)0xFF, 64).ToArray();

            packet.CopyToBuffer(ConnectionType.USB, ref usb);
            packet.CopyToBuffer(ConnectionType.WhiFi, ref wifi);

            Assert.Equal(6, packet.MsgLenght);
            // Tx encodes as 2, CmdSet as 4, then command 2 and length 2, followed by 78 56.
            // MsgLenght is 4 + 2 = 6.
            Assert.Equal(new byte[] { 0xFF, 2, 4, 2, 2, 0x78, 0x56, 0xFF }, usb.Take(8));
            Assert.Equal(new byte[] { 2, 4, 2, 2, 0x78, 0x56, 0xFF }, wifi.Take(7));
        }

        [Fact]
        public void CopyFromBufferReadsHeaderAndAsManyPayloadBytesAsTheLengthSays()
        {
            // The length byte says three payload bytes, so the trailing 0x56 is not read.
            byte[] usb = { 0x00, 2, 3, 1, 3, 0x52, 0x12, 0x34, 0x56 };
            byte[] wifi = usb.Skip(1).ToArray();
            Packet fromUsb = new Packet();
            Packet fromWifi = new Packet();

            fromUsb.CopyFromBuffer(ConnectionType.USB, ref usb);
            fromWifi.CopyFromBuffer(ConnectionType.WhiFi, ref wifi);

            foreach (Packet packet in new[] { fromUsb, fromWifi })
            {
                Assert.Equal(DevType.Tx, packet.DeviceType);
                Assert.Equal(MsgType.CmdGet, packet.MessageType);
                Assert.Equal(1, packet.Command);
                Assert.Equal(new byte[] { 0x52, 0x12, 0x34 }, packet.Payload);
            }
        }

        [Fact]
        public void WithoutPayloadTheMessageIsTheFourHeaderBytes()
        {
            Packet packet = new Packet();
            packet.DeviceType = DevType.Prog;
            packet.MessageType = MsgType.InfoRequest;
            packet.Command = 5;

            Assert.Equal(4, packet.MsgLenght);
            // Prog encodes as 0 and InfoRequest as 2, and the length byte is 0. Buffer holds the
            // message from index 0.
            Assert.Equal(new byte[] { 0, 2, 5, 0 }, packet.Buffer.Take(4));

            Packet reset = TxSetCode();
            reset.ResetPacket();
            Assert.Equal(4, reset.MsgLenght);
            // ResetPacket zeroes all 64 bytes of Buffer and brings MsgLenght back to the bare
            // header.
            Assert.Equal(new byte[64], reset.Buffer);
        }
    }
}
