using com.rentalia.Modules.ExprCRM.Barcode;
using Xunit;

namespace com.rentalia.Modules.ExprCRM.Tests
{
    public class BarcodeTests
    {
        // Code 39's table, 't' narrow and 'w' wide, bars and spaces alternating from a bar.
        const string Star = "twttwtwtt", A = "wttttwttw", One = "wttwttttw", B = "ttwttwttw";

        [Fact]
        public void EncodesCode39WithTheCheckCharacterInTheBarsOnly()
        {
            var bar = new Barcodes { BarcodeType = Barcodes.BarcodeEnum.Code39, Data = "A1", CheckDigit = Barcodes.YesNoEnum.Yes };
            bar.encode();

            // A is 10 and 1 is 1: the check character is 11, B.
            Assert.Equal(string.Join("t", Star, A, One, B, Star), bar.EncodedData);
            Assert.Equal("*A1*", bar.HumanText);

            bar.CheckDigit = Barcodes.YesNoEnum.No;
            bar.encode();

            Assert.Equal(string.Join("t", Star, A, One, Star), bar.EncodedData);
        }
    }
}
