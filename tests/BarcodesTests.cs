/*
 * Checks the Barcodes encoder by setting its inputs, calling encode() and comparing HumanText,
 * EncodedData and EANText with known values. Where a ZXing reader exists for a type, ReadBack
 * draws the EncodedData element string as a 20-pixel-high grey image and decodes it, so the
 * elements are checked by a reader. Other types are checked against fixed element strings. Further
 * cases cover dropped characters, zero padding, optional check digits, input that cannot be
 * encoded, and null or non-ASCII data for every enum value.
 */
using System;
using System.Collections.Generic;
using Net.PelriNex.Barcode;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.OneD;
using ZXing.OneD.RSS;
using ZXing.OneD.RSS.Expanded;

namespace Net.PelriNex.BarcodeControlWPF.Tests
{
    public class BarcodesTests
    {
        private const Barcodes.YesNoEnum Yes = Barcodes.YesNoEnum.Yes;
        private const Barcodes.YesNoEnum No = Barcodes.YesNoEnum.No;

        /// <summary>
        /// Sets the inputs and calls encode() as OnRender does.
        /// </summary>
        private static Barcodes Encode(Barcodes.BarcodeEnum type, string data, Barcodes.YesNoEnum checkDigit, Barcodes.EANStandardsEnum standards = Barcodes.EANStandardsEnum.None)
        {
            Barcodes barcodes = new Barcodes();
            barcodes.BarcodeType = type;
            barcodes.CheckDigit = checkDigit;
            barcodes.EANStandards = standards;
            barcodes.Data = data;
            // encode() fills EncodedData, HumanText and EANText, which are the only outputs these
            // tests read.
            barcodes.encode();
            return barcodes;
        }

        /// <summary>
        /// Draws EncodedData in the alphabet of the region of OnRender that draws the type, 3 pixels
        /// a module (a wide Code 39 element 3 modules) with 12 modules of quiet zone, and reads it
        /// back; null where the reader finds nothing.
        /// </summary>
        private static string ReadBack(Barcodes.BarcodeEnum type, string encoded, Reader reader, IDictionary<DecodeHintType, object> hints)
        {
            List<bool> modules = new List<bool>(new bool[12]);
            for (int k = 0; k < encoded.Length; k++)
            {
                char element = encoded[k];
                int width = 1;
                // Outside the two branches below, each character is one module: 'b' is a bar and
                // any other character is a space, so "bwb" gives bar, space, bar.
                bool bar = element == 'b';
                // This relies on the enum order placing the narrow/wide types at or before ITF14.
                // For those types, bars and spaces alternate by position: k = 0 is a bar and k = 1
                // a space. 'w' is three modules wide and any other character is one.
                if (type <= Barcodes.BarcodeEnum.ITF14)
                {
                    width = element == 'w' ? 3 : 1;
                    bar = k % 2 == 0;
                }
                else if (type >= Barcodes.BarcodeEnum.GS1Databar14)
                {
                    // For the GS1 DataBar types, the letter gives the width ('a' = 1, 'd' = 4) and
                    // the case gives the colour, so "aAd" is one space module, one bar module and
                    // four space modules.
                    width = char.ToLower(element) - 'a' + 1;
                    bar = char.IsUpper(element);
                }
                for (int i = 0; i < width; i++)
                    modules.Add(bar);
            }
            modules.AddRange(new bool[12]);
            // Each module is 3 pixels wide, and x / 3 maps a pixel back to its module, so 100
            // modules make a 300-pixel row.
            int imageWidth = modules.Count * 3;
            byte[] pixels = new byte[imageWidth * 20];
            for (int x = 0; x < imageWidth; x++)
            {
                for (int y = 0; y < 20; y++)
                    pixels[y * imageWidth + x] = modules[x / 3] ? (byte)0 : (byte)255;
            }
            LuminanceSource source = new RGBLuminanceSource(pixels, imageWidth, 20, RGBLuminanceSource.BitmapFormat.Gray8);
            Result result = reader.decode(new BinaryBitmap(new HybridBinarizer(source)), hints);
            return result == null ? null : result.Text;
        }

        /// <summary>
        /// Each row holds the type, data, check-digit choice, reader, hints, expected HumanText and
        /// expected reader text. A null reader text means the reader should return HumanText. For
        /// ITF14, "12345678" is padded to 0000012345678, and weights 3,1 from the right sum to 76,
        /// giving check digit 4.
        /// </summary>
        public static IEnumerable<object[]> ReadableTypes()
        {
            Dictionary<DecodeHintType, object> gs1 = new Dictionary<DecodeHintType, object>();
            gs1[DecodeHintType.ASSUME_GS1] = true;
            return new List<object[]>
            {
                new object[] { Barcodes.BarcodeEnum.Code39, "CODE 39-$/+%", Yes, new Code39Reader(true, false), null, "CODE 39-$/+%A", "CODE 39-$/+%" },
                new object[] { Barcodes.BarcodeEnum.Code39ASCII, "Hello, World!\t", Yes, new Code39Reader(true, true), null, "Hello, World!\tH", "Hello, World!\t" },
                new object[] { Barcodes.BarcodeEnum.CodeCodabar, "12345678", No, new CodaBarReader(), null, "12345678", null },
                new object[] { Barcodes.BarcodeEnum.I2of5, "12345678", No, new ITFReader(), null, "12345678", null },
                new object[] { Barcodes.BarcodeEnum.ITF14, "12345678", No, new ITFReader(), null, "00000123456784", null },
                new object[] { Barcodes.BarcodeEnum.EAN13, "978030640615", No, new EAN13Reader(), null, "9780306406157", null },
                new object[] { Barcodes.BarcodeEnum.EAN8, "12345678", No, new EAN8Reader(), null, "12345670", null },
                new object[] { Barcodes.BarcodeEnum.UPCA, "03600029145", No, new UPCAReader(), null, "036000291452", null },
                new object[] { Barcodes.BarcodeEnum.UPCE, "0123456", No, new UPCEReader(), null, "01234565", null },
                new object[] { Barcodes.BarcodeEnum.UPCE, "1654321", No, new UPCEReader(), null, "16543214", null },
                new object[] { Barcodes.BarcodeEnum.Code93, "CODE 93-$/+%", No, new Code93Reader(), null, "CODE 93-$/+%", null },
                new object[] { Barcodes.BarcodeEnum.Code128A, "HELLO\t123", No, new Code128Reader(), null, "HELLO\t123", null },
                new object[] { Barcodes.BarcodeEnum.Code128B, "Hello World", No, new Code128Reader(), null, "Hello World", null },
                new object[] { Barcodes.BarcodeEnum.Code128C, "12345678", No, new Code128Reader(), null, "12345678", null },
                new object[] { Barcodes.BarcodeEnum.Code128, "ab\t1234567890cd12", No, new Code128Reader(), null, "ab\t1234567890cd12", null },
                new object[] { Barcodes.BarcodeEnum.UCCEAN, "(01)12345678901231(10)ABC12(21)X", No, new Code128Reader(), gs1, "(01)12345678901231(10)ABC12(21)X", "]C10112345678901231" + "10ABC12\u001D21X" },
                new object[] { Barcodes.BarcodeEnum.ModifiedPlessy, "1234567", Yes, new MSIReader(true), null, "12345674", null },
                new object[] { Barcodes.BarcodeEnum.GS1Databar14, "12345678", No, new RSS14Reader(), null, "(01)00000123456784", "00000123456784" },
                new object[] { Barcodes.BarcodeEnum.GS1DatabarExpanded, "(01)98898765432106(3202)012345(15)991231", No, new RSSExpandedReader(), null, "(01)98898765432106(3202)012345(15)991231", null },
                new object[] { Barcodes.BarcodeEnum.GS1DatabarExpanded, "(10)AB-12345678(21)x1", No, new RSSExpandedReader(), null, "(10)AB-12345678(21)x1", null }
            };
        }

        [Theory]
        [MemberData(nameof(ReadableTypes))]
        public void EncodedDataReadsBack(Barcodes.BarcodeEnum type, string data, Barcodes.YesNoEnum checkDigit, Reader reader, IDictionary<DecodeHintType, object> hints, string humanText, string read)
        {
            Barcodes barcodes = Encode(type, data, checkDigit);

            Assert.Equal(humanText, barcodes.HumanText);
            // Both checks must pass: the text shown to people, and what a reader recovers from the
            // drawn elements.
            Assert.Equal(read == null ? humanText : read, ReadBack(type, barcodes.EncodedData, reader, hints));
        }

        /// <summary>
        /// These types are compared with fixed element strings instead of being read back. For
        /// POSTNET, the digits 1+2+3+4+5 sum to 15, so the appended check digit is 5, bringing the
        /// sum to 20.
        /// </summary>
        [Theory]
        [InlineData(Barcodes.BarcodeEnum.EXT2, "12", "bwbbwwbbwwbwbwwbwwbb", "12")]
        [InlineData(Barcodes.BarcodeEnum.EXT5, "52495", "bwbbwbbbwwbwbwwbwwbbwbwwbbbwbwbwwwbwbbwbwbbwwwb", "52495")]
        [InlineData(Barcodes.BarcodeEnum.Industrial2of5, "12", "bbbwbbbwbwbbbwbwbwbwbbbwbwbbbwbwbwbbbwbbbwbwbbb", "12")]
        [InlineData(Barcodes.BarcodeEnum.POSTNET, "12345", "bsisisisbsbsisisbsisbsisisbsbsisisbsisisbsisbsisbsisisbsisbsisb", "123455")]
        // A mod 79 checksum of 71, which skips both finder pairs that are not used.
        [InlineData(Barcodes.BarcodeEnum.GS1Databar14, "5744116292717", "aAdAaAcBbBaCiAaBcAbBaAcAaAbDbAcAaEeCaAbAhAaAaA", "(01)57441162927176")]
        [InlineData(Barcodes.BarcodeEnum.GS1DatabarLimited, "1501234567890", "aAcBbBcBaBaAaAbCaAbAaAaBaAbBaAbAbAaBcBaCbBbBaAe", "(01)15012345678907")]
        [InlineData(Barcodes.BarcodeEnum.GS1DatabarExpanded, "(01)12345678", "aAdAaAdBcAaHdAaAaBdAdAcAbEcAaCaAaDfCcDaAbBcAaCbEaAbBcFdAaAa", "(01)12345678")]
        [InlineData(Barcodes.BarcodeEnum.GS1DatabarExpanded, "(10)1234567890123", "aAaBbAdBcBaHdAaAcAgAaBaAbEcAaCaAaDfCcDaAbBcAaDcAaBaDcFdAaAaCbAcBdAa", "(10)1234567890123")]
        public void EncodedDataGivesTheKnownElements(Barcodes.BarcodeEnum type, string data, string elements, string humanText)
        {
            Barcodes barcodes = Encode(type, data, No);

            Assert.Equal(elements, barcodes.EncodedData);
            Assert.Equal(humanText, barcodes.HumanText);
        }

        /// <summary>
        /// For ISBN, the nine digits 030640615 weighted 10 down to 2 sum to 130, and 130 mod 11 is
        /// 9, so the check is 11 − 9 = 2. A check of 10 prints as X. EANText stays empty for UPCA
        /// whatever the standard.
        /// </summary>
        [Theory]
        [InlineData(Barcodes.EANStandardsEnum.ISBN, "978030640615", "ISBN 0306406152")]
        [InlineData(Barcodes.EANStandardsEnum.ISBN13, "978030640615", "ISBN 9780306406157")]
        [InlineData(Barcodes.EANStandardsEnum.ISSN, "977031784700", "ISSN 0317-8471")]
        [InlineData(Barcodes.EANStandardsEnum.ISBN, "978185326041", "ISBN 185326041X")]
        [InlineData(Barcodes.EANStandardsEnum.None, "978030640615", "")]
        public void EanTextShowsTheStandardNumber(Barcodes.EANStandardsEnum standards, string data, string eanText)
        {
            Assert.Equal(eanText, Encode(Barcodes.BarcodeEnum.EAN13, data, No, standards).EANText);
            Assert.Equal("", Encode(Barcodes.BarcodeEnum.UPCA, data, No, standards).EANText);
        }

        /// <summary>
        /// Characters a type cannot hold are removed, and numeric types are zero-padded. For
        /// example, EAN13 "12345678X" becomes 000012345678 plus check digit 4. I2of5 and Code128C
        /// are padded on the left to an even digit count. UPCE keeps seven digits and recomputes
        /// the eighth.
        /// </summary>
        [Theory]
        [InlineData(Barcodes.BarcodeEnum.Code39, "Code39", "C39")]
        [InlineData(Barcodes.BarcodeEnum.Code93, "Code93", "C93")]
        [InlineData(Barcodes.BarcodeEnum.Code128A, "aBc", "B")]
        [InlineData(Barcodes.BarcodeEnum.EAN13, "12345678X", "0000123456784")]
        [InlineData(Barcodes.BarcodeEnum.EAN8, "", "00000000")]
        [InlineData(Barcodes.BarcodeEnum.UPCE, "12345678", "12345670")]
        [InlineData(Barcodes.BarcodeEnum.I2of5, "1a23", "0123")]
        [InlineData(Barcodes.BarcodeEnum.Code128C, "123", "0123")]
        [InlineData(Barcodes.BarcodeEnum.CodeCodabar, "C12A34D", "1234")]
        public void CharactersAreDroppedAndNumbersPadded(Barcodes.BarcodeEnum type, string data, string humanText)
        {
            Assert.Equal(humanText, Encode(type, data, No).HumanText);
        }

        /// <summary>
        /// With Yes, HumanText gains the check character. I2of5 "1234" gets 8 (4·3 + 3 + 2·3 + 1 =
        /// 22) and is then padded to an even length, giving "012348". With No, the data is shown
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData(Barcodes.BarcodeEnum.Code39, "CODE39", "CODE39W")]
        [InlineData(Barcodes.BarcodeEnum.Code39ASCII, "a", "a8")]
        [InlineData(Barcodes.BarcodeEnum.CodeCodabar, "1234", "12345")]
        [InlineData(Barcodes.BarcodeEnum.I2of5, "1234", "012348")]
        [InlineData(Barcodes.BarcodeEnum.Industrial2of5, "1234", "12348")]
        [InlineData(Barcodes.BarcodeEnum.ModifiedPlessy, "1234567", "12345674")]
        public void CheckDigitYesAddsTheOptionalCheck(Barcodes.BarcodeEnum type, string data, string humanText)
        {
            Barcodes without = Encode(type, data, No);
            Barcodes with = Encode(type, data, Yes);

            Assert.Equal(humanText, with.HumanText);
            Assert.NotEqual(without.EncodedData, with.EncodedData);
            Assert.Equal(data, without.HumanText);
        }

        [Fact]
        public void Code128SwitchesToCodeCForDigitRuns()
        {
            // Start C, five pairs, check and stop: 7 characters of 11 modules and 13 for the stop.
            Assert.Equal(7 * 11 + 13, Encode(Barcodes.BarcodeEnum.Code128, "1234567890", No).EncodedData.Length);
            // Without the switch to code set C, Code128B spends one symbol per digit: start, ten
            // digits and check make 12 symbols.
            Assert.Equal(12 * 11 + 13, Encode(Barcodes.BarcodeEnum.Code128B, "1234567890", No).EncodedData.Length);
        }

        /// <summary>
        /// Fields (10) and (21) are variable length, so a group separator follows them. The
        /// fixed-length fields (11) and (17) get none, and nothing follows the last field.
        /// </summary>
        [Fact]
        public void Gs1FieldsAreSeparatedOnlyAfterVariableLength()
        {
            Dictionary<DecodeHintType, object> gs1 = new Dictionary<DecodeHintType, object>();
            gs1[DecodeHintType.ASSUME_GS1] = true;
            Barcodes barcodes = Encode(Barcodes.BarcodeEnum.UCCEAN, "(10)12(11)991231(21)AB(17)201231", No);

            Assert.Equal("]C1" + "1012\u001D1199123121AB\u001D17201231", ReadBack(Barcodes.BarcodeEnum.UCCEAN, barcodes.EncodedData, new Code128Reader(), gs1));
        }

        /// <summary>
        /// Truncated uses the same element string as Databar14 and shows the 13 digits followed by
        /// their computed check digit.
        /// </summary>
        [Fact]
        public void TruncatedGivesTheElementsOfDatabar14()
        {
            Barcodes truncated = Encode(Barcodes.BarcodeEnum.GS1DatabarTruncated, "2401234567890", No);

            Assert.Equal(Encode(Barcodes.BarcodeEnum.GS1Databar14, "2401234567890", No).EncodedData, truncated.EncodedData);
            Assert.Equal("(01)24012345678905", truncated.HumanText);
        }

        /// <summary>
        /// Each case yields both EncodedData and HumanText empty, even with a check digit
        /// requested. Code39 drops every lowercase letter, leaving nothing. UPCE with a leading 2
        /// and Limited data starting with 2 fail, while the accepted Limited data in the
        /// known-elements test starts with 1.
        /// </summary>
        [Theory]
        [InlineData(Barcodes.BarcodeEnum.UPCE, "2123456")]
        [InlineData(Barcodes.BarcodeEnum.GS1DatabarLimited, "2401234567890")]
        [InlineData(Barcodes.BarcodeEnum.GS1DatabarExpanded, "(90)ABCDEFGHIJKLMNOPQRSTUVWXYZABCDEFGHIJKLMNOPQRS")]
        [InlineData(Barcodes.BarcodeEnum.Code39, "abc")]
        [InlineData(Barcodes.BarcodeEnum.UCCEAN, "()")]
        public void DataThatCannotBeEncodedGivesEmptyOutput(Barcodes.BarcodeEnum type, string data)
        {
            Barcodes barcodes = Encode(type, data, Yes);

            Assert.Equal("", barcodes.EncodedData);
            Assert.Equal("", barcodes.HumanText);
        }

        /// <summary>
        /// null, an empty string and non-ASCII characters must not throw for any type.
        /// </summary>
        [Fact]
        public void EveryTypeEncodesEmptyNullAndForeignDataWithoutThrowing()
        {
            string[] inputs = { null, "", "\u00E9\u4E2D" };
            foreach (Barcodes.BarcodeEnum type in Enum.GetValues(typeof(Barcodes.BarcodeEnum)))
            {
                for (int i = 0; i < inputs.Length; i++)
                {
                    Barcodes barcodes = Encode(type, inputs[i], Yes);
                    // This relies on enum order. Fixed-length types pad an empty input with zeros
                    // and so still produce output, while every other type produces nothing.
                    bool fixedLength = type >= Barcodes.BarcodeEnum.EAN13 && type <= Barcodes.BarcodeEnum.EXT5 || type == Barcodes.BarcodeEnum.ITF14 || (type >= Barcodes.BarcodeEnum.GS1Databar14 && type <= Barcodes.BarcodeEnum.GS1DatabarLimited);
                    Assert.Equal(fixedLength, barcodes.EncodedData.Length > 0);
                    Assert.Equal(fixedLength, barcodes.HumanText.Length > 0);
                }
            }
        }
    }
}
