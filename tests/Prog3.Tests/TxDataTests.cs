/*
 * Pins TxData's packing. BinCode holds Sequence in bits 0-15, Contract in bits 16-27 and flags in
 * bits 28-30, with bit 31 belonging to none of them. Tasto holds Substitutive in bits 7-6 and
 * Pagina in bits 5-4.
 */
using Prog3;
using Xunit;

namespace Prog3.Tests
{
    public class TxDataTests
    {
        [Fact]
        public void BinCodeSplitsIntoContractSequenceAndFlagBits()
        {
            TxData all = new TxData();
            TxData none = new TxData();

            all.BinCode = 0x7ABC1234;
            // A top nibble of 7 sets bits 28-30, so every flag reads true. A top nibble of 8 sets
            // only bit 31, so every flag reads false.
            none.BinCode = 0x8ABC1234;

            Assert.Equal(0xABCu, all.Contract);
            Assert.Equal(0x1234u, all.Sequence);
            Assert.True(all.TxLim);
            Assert.True(all.TxKey);
            Assert.True(all.Bicanale);
            Assert.Equal(0x7ABC1234u, all.BinCode);
            Assert.Equal(0xABCu, none.Contract);
            Assert.False(none.TxLim);
            Assert.False(none.TxKey);
            Assert.False(none.Bicanale);
        }

        [Fact]
        public void BinCodeIsBuiltFromContractSequenceTxLimAndBicanale()
        {
            TxData data = new TxData();
            data.Contract = 0x012;
            data.Sequence = 0x0345;
            data.TxLim = true;
            data.Bicanale = true;

            // Bicanale is bit 28 and TxLim bit 30, so the top nibble is 1 + 4 = 5. With TxLim
            // cleared it drops to 1.
            Assert.Equal(0x50120345u, data.BinCode);

            data.TxLim = false;
            data.Contract = 0x0AB;
            Assert.Equal(0x10AB0345u, data.BinCode);
        }

        [Fact]
        public void TastoHoldsSubstitutiveAndPaginaEachCappedAtThree()
        {
            TxData data = new TxData();

            data.Tasto = 0xB5;
            // 0xB5 is 10 11 0101 in binary: Substitutive 2 from bits 7-6 and Pagina 3 from bits
            // 5-4, with the low bits kept.
            Assert.Equal(2, data.Substitutive);
            Assert.Equal(3, data.Pagina);
            Assert.Equal(0xB5, data.Tasto);

            data.Pagina = 7;
            data.Substitutive = 9;
            // Values above 3 are clamped, not masked: 9 & 3 would give 1.
            Assert.Equal(3, data.Pagina);
            Assert.Equal(3, data.Substitutive);
        }

        [Fact]
        public void PassPartoutIsASequenceEqualToTheContract()
        {
            TxData data = new TxData();
            data.BinCode = 0x00120345;
            // Contract 0x012 differs from Sequence 0x345, so PassPartout reads false. Setting it
            // copies Contract into Sequence.
            Assert.False(data.PassPartout);

            data.PassPartout = true;
            Assert.Equal(0x012u, data.Sequence);
            Assert.True(data.PassPartout);
        }
    }
}
