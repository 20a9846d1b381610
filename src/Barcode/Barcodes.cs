using System.Text;

namespace com.rentalia.Modules.ExprCRM.Barcode
{
    /// <summary>
    /// Code 39 encoder for the destination barcodes that RecGoodsView draws and prints.
    /// </summary>
    public class Barcodes
    {
        public enum BarcodeEnum
        {
            Code39,
        }

        public enum YesNoEnum
        {
            Yes,
            No,
        }

        /// <summary>
        /// The characters of Code 39 in the order of their check values, 0 to 42.
        /// </summary>
        private const string Code39Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

        /// <summary>
        /// The nine elements of each character in Code39Chars, bars and spaces alternating from a
        /// bar: 't' narrow, 'w' wide.
        /// </summary>
        private static readonly string[] Code39Patterns =
        {
            "tttwwtwtt", "wttwttttw", "ttwwttttw", "wtwwttttt", "tttwwtttw", "wttwwtttt", "ttwwwtttt", "tttwttwtw", "wttwttwtt", "ttwwttwtt",
            "wttttwttw", "ttwttwttw", "wtwttwttt", "ttttwwttw", "wtttwwttt", "ttwtwwttt", "tttttwwtw", "wttttwwtt", "ttwttwwtt", "ttttwwwtt",
            "wttttttww", "ttwttttww", "wtwttttwt", "ttttwttww", "wtttwttwt", "ttwtwttwt", "ttttttwww", "wtttttwwt", "ttwtttwwt", "ttttwtwwt",
            "wwttttttw", "twwtttttw", "wwwtttttt", "twttwtttw", "wwttwtttt", "twwtwtttt", "twttttwtw", "wwttttwtt", "twwtttwtt",
            "twtwtwttt", "twtwtttwt", "twtttwtwt", "tttwtwtwt",
        };

        private const string Code39StartStop = "twttwtwtt";

        public BarcodeEnum BarcodeType { get; set; }

        public string Data { get; set; }

        public YesNoEnum CheckDigit { get; set; }

        public string EncodedData { get; private set; }

        public string HumanText { get; private set; }

        /// <summary>
        /// Encodes "*" + Data + check character + "*", the characters parted by one narrow space.
        /// The check character, the sum of Data's values mod 43, is in the bars only.
        /// </summary>
        public void encode()
        {
            string text = Data;
            if (CheckDigit == YesNoEnum.Yes)
            {
                int sum = 0;
                foreach (char c in Data)
                {
                    sum += Code39Chars.IndexOf(c);
                }
                text += Code39Chars[sum % 43];
            }

            StringBuilder encoded = new StringBuilder(Code39StartStop);
            foreach (char c in text)
            {
                encoded.Append('t').Append(Code39Patterns[Code39Chars.IndexOf(c)]);
            }
            encoded.Append('t').Append(Code39StartStop);

            EncodedData = encoded.ToString();
            HumanText = "*" + Data + "*";
        }
    }
}
