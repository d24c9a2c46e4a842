/*
 * Tests FileLog in a fresh temporary directory per test. It covers appended text lines, star
 * headers and blank separators, raw byte writes that replace a file, an addressed hex dump, and
 * deletion by Reset.
 */
using System;
using System.IO;
using System.Text;
using Utility;
using Xunit;

namespace Prog3.Tests
{
    public class FileLogTests : IDisposable
    {
        /// <summary>
        /// The trailing separator matters because the named dump file is expected at dir +
        /// "dump.bin". Path is therefore joined to file names by plain concatenation.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "prog3-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly FileLog log = new FileLog("test.log");

        public FileLogTests()
        {
            Directory.CreateDirectory(dir);
            log.Path = dir;
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Text()
        {
            return File.ReadAllText(log.StreamFile);
        }

        [Fact]
        public void OutputLogAppendsTimestampedLinesWithTextOrHexData()
        {
            log.OutputLog("Prog dll Read", "0A1B");
            log.OutputLog("Payload", new byte[] { 0x52, 0x0A, 0xFF });

            // Lines end in CRLF, and only each line's tail is checked. Byte data shows as
            // uppercase hex without separators, so 52 0A FF gives 520AFF.
            string[] lines = Text().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("; Prog dll Read: 0A1B", lines[0]);
            Assert.EndsWith("; Payload: 520AFF", lines[1]);
        }

        [Fact]
        public void HeadersAndBlanksAppendSeparatorLines()
        {
            log.OutputLog("Start");
            log.OutputBlank(2);

            string stars = "**********************";
            // A header is stars, a space, the text, a space, then stars. OutputBlank(2) writes
            // stars and a space, two CRLFs, then a space and stars.
            Assert.Equal(stars + " Start " + stars + "\r\n" + stars + " \r\n\r\n " + stars + "\r\n", Text());
        }

        [Fact]
        public void OutputLogOfBytesWritesThemRawToTheLogOrTheNamedFile()
        {
            log.OutputLog("old");
            // This raw write replaces the earlier "old" line rather than appending to it.
            log.OutputLog(new byte[] { 1, 2, 3 });
            log.OutputLog(new byte[] { 4, 5 }, "dump.bin");

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(log.StreamFile));
            Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(dir + "dump.bin"));
        }

        [Fact]
        public void OutputBufferReplacesTheLogWithAnAddressedHexDump()
        {
            byte[] data = { 0x01, 0xAB, 0x7F, 0x10, 0x20 };
            log.OutputLog("old");

            log.OutputBuffer(ref data, DataType.TYPE_BYTE, 2, data.Length);

            // Five bytes at two per line give three lines, addressed 0, 2 and 4 in eight hex
            // digits. The lines are joined by a bare LF with no trailing newline.
            Assert.Equal("00000000 01AB\n00000002 7F10\n00000004 20", Text());

            byte[] values = { 0x34, 0x12, 0x78, 0x56 };
            log.OutputBuffer(ref values, DataType.TYPE_USHORT, 2, 2);
            // As ushorts the bytes are read little-endian: 34 12 becomes 1234 and 78 56 becomes
            // 5678, both on one line.
            Assert.Equal("00000000 12345678", Text());
        }

        [Fact]
        public void ResetDeletesTheLog()
        {
            log.OutputLog("Start");

            log.Reset();

            Assert.False(File.Exists(log.StreamFile));
        }
    }
}
