/*
 * Holds the data of one transmitter and packs it into two encoded forms, the 32-bit BinCode and
 * the key byte Tasto. BinCode carries Sequence in bits 0 to 15, Contract in bits 16 to 27 and flag
 * bits 28 to 30; its setter splits a code into those properties and its getter rebuilds it from
 * them. Tasto keeps Substitutive in bits 6 and 7 and Pagina in bits 4 and 5, which is why both are
 * clamped to 3. PassPartout is derived from Contract and Sequence being equal.
 */
using System;

namespace Prog3
{
    public class TxData
    {
        public enum ProgErrorCode
        {
            ERR_BAT        = 0x01,
            ERR_CRC        = 0x02,
            ERR_LEN     = 0x03,
            ERR_ERASE      = 0x04,
            ERR_WRITE      = 0x05,
            ERR_TMOUT      = 0x06,
            ERR_DEF        = 0xFF
        }

        private UInt32 m_Contract;
        private UInt32 m_BinCode;

        private byte m_Tasto;
        private bool m_TxLim;
        private bool m_TxKey;
        private bool m_PassPartout;
        private bool m_Bicanale;
        private byte m_ErrorCode;
        private byte m_Substitutive;
        private byte m_Pagina;
        private string m_HWRel;
        private string m_FWRel;
        private UInt32 m_Sequence;

        public TxData()
        {
        }
        //property
        public byte Pagina
        {
            get
            {
                return m_Pagina;
            }
            set
            {
                m_Pagina = value;
                // Clamped to 3 because Pagina occupies two bits of Tasto; a value of 5 is stored
                // as 3.
                if (m_Pagina > 3)
                    m_Pagina = 3;
            }
        }

        public byte Substitutive
        {
            get
            {
                return m_Substitutive;
            }
            set
            {
                m_Substitutive = value;
                if (m_Substitutive > 3)
                    m_Substitutive = 3;
            }
        }

        public UInt32 BinCode
        {
            get
            {
                // The mask keeps bits 31 and 29 of the last stored code and clears the rest, so
                // bit 29 reflects the value last assigned rather than TxKey. Contract must fit in
                // 12 bits and Sequence in 16, since neither is masked here. Contract 0x123,
                // Sequence 0x0456, TxLim set, Bicanale clear and no kept bits give 0x41230456.
                m_BinCode = (m_BinCode & 0xA0000000) | this.Sequence | (this.Contract << 16);
                if (TxLim)
                    m_BinCode |= 0x40000000;
                if (Bicanale)
                    m_BinCode |= 0x10000000;
                return m_BinCode;
            }
            set
            {
                m_BinCode = value;
               // For 0x71230456 this gives Contract 0x123 and Sequence 0x0456, and bits 30, 29 and
               // 28 set TxLim, TxKey and Bicanale.
               Contract = ((m_BinCode & 0x0FFF0000 ) >> 16) & 0xFFF;
               Sequence = (m_BinCode & 0x0000FFFF) ;
               if ((m_BinCode & 0x40000000) == 0x40000000)
                    TxLim = true;
                else
                    TxLim = false;
               
               if ((m_BinCode & 0x10000000) == 0x10000000)
                    Bicanale = true;
                else
                    Bicanale = false;

               if ((m_BinCode & 0x20000000) == 0x20000000)
                   TxKey = true;
               else
                   TxKey = false;
            }
        }

        public UInt32 Contract
        {
            get
            {
                return m_Contract;
            }
            set
            {
                m_Contract = value;
            }
        }

        public UInt32 Sequence
        {
            get
            {
                return m_Sequence;
            }
            set
            {
                m_Sequence = value;
            }
        }

        public byte Tasto
        {
            get
            {
                // Keeps the low nibble and adds the two-bit fields: Substitutive 2, Pagina 1 and
                // low nibble 5 give 0x80 + 0x10 + 0x05 = 0x95, and the setter splits 0x95 back
                // into the same values.
                m_Tasto = (byte)((m_Tasto & 0x0F) + (m_Substitutive << 6) + (m_Pagina << 4));
                return m_Tasto;
            }
            set
            {
                m_Tasto = value;
                Substitutive = (byte)((m_Tasto & 0xC0) >> 6);
                Pagina = (byte)((m_Tasto & 0x30) >> 4);
            }
        }

        public bool TxLim
        {
            get
            {
                return m_TxLim; 
            }
            set
            {
                m_TxLim = value;
            }
        }

        public bool TxKey
        {
            get
            {
                return m_TxKey;
            }
            set
            {
                m_TxKey = value;
            }
        }

        public bool PassPartout
        {
            get
            {
                // Goes through the setter, which copies Contract into Sequence when true; they are
                // already equal then, so only the flag changes.
                if (Contract == this.Sequence)
                    PassPartout = true;
                else
                    PassPartout = false;

                return m_PassPartout;
            }
            set
            {
                m_PassPartout = value;
                if (m_PassPartout)
                    this.Sequence = this.Contract;
            }

        }

        public bool Bicanale
        {
            get
            {
                return m_Bicanale;
            }
            set
            {
                m_Bicanale = value;
            }
        }

        public byte ErrorCode
        {
            get
            {
                return m_ErrorCode;
            }
            set
            {
                m_ErrorCode = value;
            }
        }

        public string FWRel
        {
            get
            {
                return m_FWRel;
            }
            set
            {
                m_FWRel = value;
            }
        }

        public string HWRel
        {
            get
            {
                return m_HWRel;
            }
            set
            {
                m_HWRel = value;
            }
        }

    }
}
