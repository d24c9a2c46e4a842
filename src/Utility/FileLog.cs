/*
 * Appends timestamped text lines and separator banners to a log file, by default Debug.log in a
 * Logs folder under the current directory. Every text overload funnels into WriteLog, which opens
 * the file, writes one UTF-8 line, closes it again and swallows any exception. Two other paths
 * replace the file instead: OutputLog with a byte array writes raw bytes in Create mode, and
 * OutputBuffer deletes the log through Reset before writing a hex dump of typed values.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;

namespace Utility
{
    public class FileLog
    {
        public enum WriteMode
        {
            Append,
            Insert,
            Overwrite
        }

        private WriteMode m_LogMode;
        /// <summary>
        /// Evaluated once per instance from the current directory at construction; the constructor
        /// creates this folder, but a Path assigned later is not created.
        /// </summary>
        private string m_Path = Environment.CurrentDirectory + "\\Logs\\";
        private string m_LogFile="Debug.log";
        private FileMode m_FileMode = FileMode.Append;

        public FileLog(string logfile = "")
        {
            if (logfile != string.Empty)
                LogFile = logfile;

            if (!Directory.Exists(Path))
                Directory.CreateDirectory(Path);
        }

        // Public interface
        public string Path
        {
            get { return this.m_Path; }
            set { this.m_Path = value; }
        }

        public string LogFile
        {
            get { return this.m_LogFile; }
            set { this.m_LogFile = value; }
        }

        public string StreamFile
        {
            get { return Path + LogFile; }
        }
        internal WriteMode LogMode
        {
            get { return this.m_LogMode; }
            set { this.m_LogMode = value; }
        }

        private void WriteLog(String msg,bool bFlgSeparator=false)
        {
            FileStream myFile = null;
            string strTemp = "";
            UTF8Encoding myUTF8 = new UTF8Encoding();

            try
            {   
                // Banner lines skip the timestamp and wrap the text in runs of asterisks; ordinary
                // lines carry a day/month/year time with milliseconds and a semicolon.
                if (bFlgSeparator)
                {
                    myFile = new FileStream(StreamFile, FileMode.Append);
                    strTemp = "********************** " + msg + " **********************" + "\r\n";
                }
                else
                {
                    myFile = new FileStream(StreamFile, m_FileMode);
                    strTemp = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss,fff") + "; ";
                    strTemp = strTemp + msg + "\r\n";
                }

                Byte[] myBytes = myUTF8.GetBytes(strTemp);

                // LogMode starts as Append, the enum's first member, and only that case writes the
                // bytes.
                switch (LogMode)
                {
                    case WriteMode.Append:
                        myFile.Write(myBytes, 0, myBytes.Length);
                        break;

                    case WriteMode.Insert:
                        break;

                    case WriteMode.Overwrite:
                        break;
                }
                myFile.Close();
            }
            catch
            {
                // Any failure to open or write is swallowed, so logging does not throw to the
                // caller; the stream is closed if it was opened.
                if (myFile != null)
                    myFile.Close();
            }
        }

        public void Reset()
        {
            if (File.Exists(StreamFile))
                File.Delete(StreamFile);
        }

        public void OutputBlank(Int16 num=1)
        {
            string blankLines = "\r\n";

            // num counts lines with one as the minimum: num 3 gives three line breaks, which
            // WriteLog then places between the asterisk runs of a banner.
            for (Int16 i = 1; i < num; i++)
                blankLines += "\r\n";
            
            WriteLog(blankLines, true);
        }

        public void OutputLog(string header)
        {
            WriteLog(header, true);
        }

        public void OutputLog(string msg,string data)
        {
            WriteLog(msg + ": " + data);
        }

        public void OutputLog(string msg, byte[] data)
        {
            // BitConverter gives "0A-FF"; removing the dashes leaves "0AFF".
            string hexData = BitConverter.ToString(data); 
            hexData = hexData.Replace("-", "");       
            WriteLog(msg + ": " + hexData);
        }
      
        public void OutputLog(byte[] data,string File = "")
        {
            string _path = StreamFile;

            if (File != "")
                _path = (Path + File);

            // Create truncates any existing file, so this writes only the given bytes, to the log
            // file or to the named file in Path; unlike WriteLog, errors here reach the caller.
            FileStream myFile = new FileStream(_path, FileMode.Create, FileAccess.Write);
            try
            {
                myFile.Write(data, 0, data.Length);
            }
            finally
            {
                myFile.Close();
            }
        }

        /// <summary>
        /// Writes lSize values of the given type as hex rows of Offset values each, every row
        /// headed by the 8-digit index of its first value, with no separator between values in a
        /// row. lSize counts values, so pBuffer must hold lSize times the value width in bytes.
        /// Offset must be positive: zero makes the first modulo throw, which the catch swallows
        /// after Reset has already deleted the log.
        /// </summary>
        public void OutputBuffer(ref byte[] pBuffer, DataType dataType, Int16 Offset,Int64 lSize)
        {
            Int64 lCounter;
            string sFormat = "X08";
            int iWidth = 1;

            FileStream myFile = null;
            string buffer = "";
            UTF8Encoding myUTF8 = new UTF8Encoding();

            try
            {
                Reset();

                myFile = new FileStream(StreamFile, FileMode.Append);

                for (lCounter = 0; lCounter < lSize; lCounter++)
                {
                    if (lCounter == 0)
                        buffer = lCounter.ToString("X08") + " ";

                    switch (dataType)
                    {
                        case DataType.TYPE_CHAR:
                            sFormat = "X02";
                            iWidth = 1;
                            break;

                        case DataType.TYPE_BYTE:
                            sFormat = "X02";
                            iWidth = 1;
                            break;

                        case DataType.TYPE_SHORT:
                            sFormat = "X04";
                            iWidth = 2;
                            break;

                        case DataType.TYPE_USHORT:
                            sFormat = "X04";
                            iWidth = 2;
                            break;

                        case DataType.TYPE_INT:
                            sFormat = "X08";
                            iWidth = 4;
                            break;

                        case DataType.TYPE_UINT:
                            sFormat = "X08";
                            iWidth = 4;
                            break;

                        case DataType.TYPE_LONG:
                            sFormat = "X08";
                            iWidth = 4;
                            break;

                        case DataType.TYPE_ULONG:
                            sFormat = "X08";
                            iWidth = 4;
                            break;

                        case DataType.TYPE_FLOAT:
                            sFormat = "X08";
                            iWidth = 4;
                            break;

                        case DataType.TYPE_DOUBLE:
                            sFormat = "X16";
                            iWidth = 8;
                            break;
                    }

                    // Each value is iWidth bytes of pBuffer, low byte first.
                    UInt64 value = 0;
                    // With TYPE_SHORT and bytes 34 12 the value is 0x1234; a type matching no case
                    // keeps width 1 and format X08.
                    for (int i = iWidth - 1; i >= 0; i--)
                        value = (value << 8) | pBuffer[lCounter * iWidth + i];
                    buffer += value.ToString(sFormat);

                    if ((lCounter + 1) % (Offset) == 0)
                    {
                        Byte[] myBytes = myUTF8.GetBytes(buffer);

                        myFile.Write(myBytes, 0, myBytes.Length);


                        // Starts the next row with its index, so Offset 16 gives 00000010 here
                        // after sixteen values.
                        buffer = "\n" + (lCounter + 1).ToString("X08") + " ";
                    }
                }

                // Flushes the last partial row; when lSize is a multiple of Offset the pending
                // text holds only the next row's header and is dropped.
                if (lSize > 0 && lSize % Offset != 0)
                {
                    Byte[] myBytes = myUTF8.GetBytes(buffer);
                    myFile.Write(myBytes, 0, myBytes.Length);
                }
                myFile.Close();
            }
            catch
            {
                if (myFile != null)
                    myFile.Close();
            }
        }
    }
}
