/*
 * Stores a username and password in the registry through a ModifyRegistry instance, under two
 * separate keys, each encoded with a position-keyed XOR scheme. The plain getters read the
 * registry on every call, decode with DeCripta and fall back to "admin" when nothing is stored;
 * the setters encode with Cripta and write straight back. The Encr properties return the stored
 * encoded text as is, encoding a built-in string when nothing is stored, and the Get...Bytes
 * methods turn that encoded text into UTF-8 bytes.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;

namespace Prog3.Authentication
{
    public class Authentication : Component
    {
        private string m_username;
        private string m_password;
        private IContainer components;

        public string Password
        {
            get
            {
                // Re-read on every access rather than cached; the null check below treats a null
                // result as nothing stored.
                m_password = RegFunctions.Read("pocus");

                if (m_password == null)
                {
                    m_password = "admin";
                }
                else
                    m_password = DeCripta(m_password ,32);

                return m_password;
            }
            set
            {
                m_password = value;
                RegFunctions.Write("pocus", Cripta(m_password, 32));
            }
        }

        public string EncrPassword
        {
            get
            {
                m_password = RegFunctions.Read("pocus");

                if (m_password == null)
                {
                    m_password = Cripta("examplevendor",32);
                }
                return m_password;
            }
        }

        public string Username
        {
            get
            {
                m_username = RegFunctions.Read("hocus");

                if (m_username == null)
                {
                    m_username = "admin";
                }
                else
                    m_username = DeCripta(m_username,32);

                return m_username;
            }
            set
            {
                m_username = value;
                RegFunctions.Write("hocus", Cripta(m_username, 32));
            }
        }

        public string EncrUsername
        {
            get
            {
                m_username = RegFunctions.Read("hocus");

                if (m_username == null)
                {
                    m_username = Cripta("admin", 32);
                }
                return m_username;
            }
        }

        public Utility.ModifyRegistry.ModifyRegistry RegFunctions = new Utility.ModifyRegistry.ModifyRegistry();
        public Authentication()
        {
            InitializeComponent();
        }

        public Authentication(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        public byte[] GetUsernameBytes()
        {
            System.Text.UTF8Encoding thisUTF = new System.Text.UTF8Encoding();
            return thisUTF.GetBytes(EncrUsername); 
        }
        public byte[] GetPasswordBytes()
        {
            System.Text.UTF8Encoding thisUTF = new System.Text.UTF8Encoding();
            return thisUTF.GetBytes(EncrPassword);
        }

        /// <summary>
        /// Output is the source length as at least two decimal digits followed by nByte characters:
        /// each source character XORed with nByte - x, then filler 0x2A ^ (x - length). For "ab"
        /// with nByte 32 the prefix is "02", 'a' 0x61 ^ 0x20 = 0x41, 'b' 0x62 ^ 0x1F = 0x7D, then
        /// 0x2A, 0x2B and so on up to 32 bytes. Only the first nByte characters are encoded.
        /// </summary>
        private string Cripta(string source, byte nByte)
        {
            string CriptatO = "";

            byte[] Tbyte = new byte[nByte];

            CriptatO += source.Length.ToString("D2");
            int x = 0;
            for (x = 0; x < nByte; x++)
            {
                if (x < source.Length)
                {
                    Tbyte[x] = (byte)source[x];
                    Tbyte[x] ^= (byte)(nByte - x);
                }
                else
                {
                    Tbyte[x] = (byte)(0x2A ^ (x - source.Length));
                }

            }
            CriptatO += Encoding.UTF8.GetString(Tbyte);
            return CriptatO;
        }

        /// <summary>
        /// Reverses Cripta: the two-digit prefix gives the length, and XORing each following
        /// character with the same nByte - x restores it, while filler after that length is
        /// ignored. From "02A}..." it yields "ab". A prefix that is not two digits makes
        /// Convert.ToInt32 throw.
        /// </summary>
        private string DeCripta(string source, byte nByte)
        {
            string DeCriptatO = "";
            string s = source.Substring(0, 2);
            int _lenght = Convert.ToInt32(s);
            byte[] Tbyte = new byte[_lenght];
            DeCriptatO = "";
            for (int x = 0; x < _lenght; x++)
            {
                Tbyte[x] = (byte)source[x + 2];
                Tbyte[x] ^= (byte)(nByte - x);
            }
            DeCriptatO = Encoding.UTF8.GetString(Tbyte);
            return DeCriptatO;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
