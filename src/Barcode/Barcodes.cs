using System;
using System.Collections.Generic;
using System.Text;

namespace Net.PelriNex.Barcode
{
    /// <summary>
    /// Encodes Data into the element strings that BarcodeControlWPF draws: set BarcodeType,
    /// CheckDigit, EANStandards and Data, call encode(), then read EncodedData, HumanText and
    /// EANText.
    /// </summary>
    public partial class Barcodes
    {
        /// <summary>
        /// The symbologies that can be encoded.
        /// </summary>
        public enum BarcodeEnum
        {
            Code39, Code39ASCII, CodeCodabar, I2of5, ITF14, EAN13, EAN8, UPCA, UPCE, EXT2,
            EXT5, UCCEAN, Industrial2of5, Code93, Code128A, Code128B, Code128C, Code128, ModifiedPlessy,
            POSTNET, GS1Databar14, GS1DatabarTruncated, GS1DatabarLimited, GS1DatabarExpanded
        }

        /// <summary>
        /// A yes or no setting.
        /// </summary>
        public enum YesNoEnum
        {
            Yes, No
        }

        /// <summary>
        /// Alignment of the human readable text.
        /// </summary>
        public enum TextAlignmentEnum
        {
            Left, Center, Right
        }

        /// <summary>
        /// Location of the human readable text.
        /// </summary>
        public enum TextLocationEnum
        {
            Bottom, Top
        }

        /// <summary>
        /// The standard text line shown with an EAN13 barcode.
        /// </summary>
        public enum EANStandardsEnum
        {
            None, ISBN, ISBN13, ISSN
        }

        /// <summary>
        /// Bearer bars of the ITF14 barcode.
        /// </summary>
        public enum BearersEnum
        {
            TopBottom, Rectangle
        }

        /// <summary>
        /// Rotation of the barcode.
        /// </summary>
        public enum RotateEnum
        {
            None, Angle90, Angle180, Angle270
        }

        private const string Numbers = "0123456789";
        /// <summary>
        /// The 43 characters of Code 39 in the order of their values; Code 93 gives them the same
        /// values.
        /// </summary>
        private const string Code39Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
        private const string CodabarCharacters = "0123456789-$:/.+ABCD";
        /// <summary>
        /// The characters that GS1-128 and GS1 DataBar Expanded keep in an AI's value.
        /// </summary>
        private const string Gs1Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!\"%&'*+,-./:;<=>?_ ";
        /// <summary>
        /// Stands for FNC1 in the element string of GS1-128 and GS1 DataBar Expanded; no character
        /// that those two keep has this code.
        /// </summary>
        private const char Fnc1 = '\u00F1';

        /// <summary>
        /// Code 39 elements, bar first, of each of Code39Characters and then of the start and stop
        /// character '*'.
        /// </summary>
        private static readonly string[] Code39Patterns =
        {
            "tttwwtwtt", "wttwttttw", "ttwwttttw", "wtwwttttt", "tttwwtttw", "wttwwtttt", "ttwwwtttt", "tttwttwtw",
            "wttwttwtt", "ttwwttwtt", "wttttwttw", "ttwttwttw", "wtwttwttt", "ttttwwttw", "wtttwwttt", "ttwtwwttt",
            "tttttwwtw", "wttttwwtt", "ttwttwwtt", "ttttwwwtt", "wttttttww", "ttwttttww", "wtwttttwt", "ttttwttww",
            "wtttwttwt", "ttwtwttwt", "ttttttwww", "wtttttwwt", "ttwtttwwt", "ttttwtwwt", "wwttttttw", "twwtttttw",
            "wwwtttttt", "twttwtttw", "wwttwtttt", "twwtwtttt", "twttttwtw", "wwttttwtt", "twwtttwtt", "twtwtwttt",
            "twtwtttwt", "twtttwtwt", "tttwtwtwt", "twttwtwtt"
        };

        /// <summary>
        /// Codabar elements, bar first, of each of CodabarCharacters.
        /// </summary>
        private static readonly string[] CodabarPatterns =
        {
            "tttttww", "ttttwwt", "tttwttw", "wwttttt", "ttwttwt", "wttttwt", "twttttw", "twttwtt", "twwtttt", "wttwttt",
            "tttwwtt", "ttwwttt", "wtttwtw", "wtwtttw", "wtwtwtt", "ttwtwtw", "ttwwtwt", "twtwttw", "tttwtww", "tttwwwt"
        };

        /// <summary>
        /// The five elements of each digit in the 2 of 5 codes.
        /// </summary>
        private static readonly string[] TwoOfFivePatterns =
        {
            "ttwwt", "wtttw", "twttw", "wwttt", "ttwtw", "wtwtt", "twwtt", "tttww", "wttwt", "twtwt"
        };

        /// <summary>
        /// Module widths of each digit in the EAN set L, space first; set R has the same widths
        /// bar first, and set G has them in reverse order, space first.
        /// </summary>
        private static readonly string[] EanWidths =
        {
            "3211", "2221", "2122", "1411", "1132", "1231", "1114", "1312", "1213", "3112"
        };

        /// <summary>
        /// The sets of the six left digits of EAN13, chosen by its first digit.
        /// </summary>
        private static readonly string[] Ean13Parities =
        {
            "LLLLLL", "LLGLGG", "LLGGLG", "LLGGGL", "LGLLGG", "LGGLLG", "LGGGLL", "LGLGLG", "LGLGGL", "LGGLGL"
        };

        /// <summary>
        /// The sets of the six UPCE digits with number system 0, chosen by the check digit; number
        /// system 1 swaps L and G.
        /// </summary>
        private static readonly string[] UpceParities =
        {
            "GGGLLL", "GGLGLL", "GGLLGL", "GGLLLG", "GLGGLL", "GLLGGL", "GLLLGG", "GLGLGL", "GLGLLG", "GLLGLG"
        };

        /// <summary>
        /// The sets of the five EXT5 digits, chosen by its checksum.
        /// </summary>
        private static readonly string[] Ext5Parities =
        {
            "GGLLL", "GLGLL", "GLLGL", "GLLLG", "LGGLL", "LLGGL", "LLLGG", "LGLGL", "LGLLG", "LLGLG"
        };

        /// <summary>
        /// Module widths, bar first, of the Code 128 symbol values 0 to 105 and the stop pattern.
        /// </summary>
        private static readonly string[] Code128Widths =
        {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "2331112"
        };

        /// <summary>
        /// Module widths, bar first, of the Code 93 values 0 to 46 and of the start and stop
        /// character.
        /// </summary>
        private static readonly string[] Code93Widths =
        {
            "131112", "111213", "111312", "111411", "121113", "121212", "121311", "111114", "131211", "141111",
            "211113", "211212", "211311", "221112", "221211", "231111", "112113", "112212", "112311", "122112",
            "132111", "111123", "111222", "111321", "121122", "131121", "212112", "212211", "211122", "211221",
            "221121", "222111", "112122", "112221", "122121", "123111", "121131", "311112", "311211", "321111",
            "112131", "113121", "211131", "121221", "312111", "311121", "122211", "111141"
        };

        /// <summary>
        /// POSTNET bars of each digit, weights 7, 4, 2, 1 and 0: b a full bar, i a half bar.
        /// </summary>
        private static readonly string[] PostnetPatterns =
        {
            "bbiii", "iiibb", "iibib", "iibbi", "ibiib", "ibibi", "ibbii", "biiib", "biibi", "bibii"
        };

        private BarcodeEnum barcodeType;
        private YesNoEnum checkDigit;
        private EANStandardsEnum eanStandards;
        private string data;
        private string encodedData = "";
        private string humanText = "";
        private string eanText = "";

        /// <summary>
        /// The symbology to encode.
        /// </summary>
        public BarcodeEnum BarcodeType
        {
            get { return barcodeType; }
            set { barcodeType = value; }
        }

        /// <summary>
        /// Yes adds the optional check character of Code39, Code39ASCII, CodeCodabar, I2of5,
        /// Industrial2of5 and ModifiedPlessy.
        /// </summary>
        public YesNoEnum CheckDigit
        {
            get { return checkDigit; }
            set { checkDigit = value; }
        }

        /// <summary>
        /// The standard whose text EANText gives for EAN13.
        /// </summary>
        public EANStandardsEnum EANStandards
        {
            get { return eanStandards; }
            set { eanStandards = value; }
        }

        /// <summary>
        /// The data to encode; null counts as empty.
        /// </summary>
        public string Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// The elements of the barcode, in the letters that OnRender reads for the type.
        /// </summary>
        public string EncodedData
        {
            get { return encodedData; }
        }

        /// <summary>
        /// The human readable text of the barcode.
        /// </summary>
        public string HumanText
        {
            get { return humanText; }
        }

        /// <summary>
        /// The ISBN, ISBN13 or ISSN line of an EAN13 barcode; empty otherwise.
        /// </summary>
        public string EANText
        {
            get { return eanText; }
        }

        /// <summary>
        /// Sets EncodedData, HumanText and EANText from the inputs. Characters that the symbology
        /// cannot hold are dropped; where nothing can be encoded the outputs are empty.
        /// </summary>
        public void encode()
        {
            encodedData = "";
            humanText = "";
            eanText = "";
            string text = data == null ? "" : data;
            string digits = Keep(text, Numbers);
            switch (barcodeType)
            {
                case BarcodeEnum.Code39:
                    string code39 = Keep(text, Code39Characters);
                    EncodeCode39(code39, code39);
                    break;
                case BarcodeEnum.Code39ASCII:
                    EncodeCode39ASCII(text);
                    break;
                case BarcodeEnum.CodeCodabar:
                    EncodeCodabar(text);
                    break;
                case BarcodeEnum.I2of5:
                    if (digits.Length > 0)
                    {
                        if (checkDigit == YesNoEnum.Yes)
                            digits += GtinCheck(digits);
                        if (digits.Length % 2 == 1)
                            digits = "0" + digits;
                        SetOutput(Interleaved(digits), digits);
                    }
                    break;
                case BarcodeEnum.ITF14:
                    digits = FixedDigits(digits, 13);
                    digits += GtinCheck(digits);
                    SetOutput(Interleaved(digits), digits);
                    break;
                case BarcodeEnum.EAN13:
                case BarcodeEnum.UPCA:
                    EncodeEan13(digits);
                    break;
                case BarcodeEnum.EAN8:
                    EncodeEan8(digits);
                    break;
                case BarcodeEnum.UPCE:
                    EncodeUpce(digits);
                    break;
                case BarcodeEnum.EXT2:
                    digits = FixedDigits(digits, 2);
                    string sets = "LLLGGLGG".Substring(int.Parse(digits) % 4 * 2, 2);
                    SetOutput("bwbb" + EanDigit(digits[0], sets[0]) + "wb" + EanDigit(digits[1], sets[1]), digits);
                    break;
                case BarcodeEnum.EXT5:
                    EncodeExt5(digits);
                    break;
                case BarcodeEnum.UCCEAN:
                    EncodeGs1128(text);
                    break;
                case BarcodeEnum.Industrial2of5:
                    EncodeIndustrial2of5(digits);
                    break;
                case BarcodeEnum.Code93:
                    EncodeCode93(Keep(text, Code39Characters));
                    break;
                case BarcodeEnum.Code128A:
                    EncodeCode128(KeepRange(text, 0, 95), 0);
                    break;
                case BarcodeEnum.Code128B:
                    EncodeCode128(KeepRange(text, 32, 127), 1);
                    break;
                case BarcodeEnum.Code128C:
                    EncodeCode128(digits.Length % 2 == 1 ? "0" + digits : digits, 2);
                    break;
                case BarcodeEnum.Code128:
                    EncodeCode128(KeepRange(text, 0, 127), -1);
                    break;
                case BarcodeEnum.ModifiedPlessy:
                    EncodeModifiedPlessy(digits);
                    break;
                case BarcodeEnum.POSTNET:
                    EncodePostnet(digits);
                    break;
                case BarcodeEnum.GS1Databar14:
                case BarcodeEnum.GS1DatabarTruncated:
                    EncodeDatabar14(digits);
                    break;
                case BarcodeEnum.GS1DatabarLimited:
                    EncodeDatabarLimited(digits);
                    break;
                case BarcodeEnum.GS1DatabarExpanded:
                    EncodeDatabarExpanded(text);
                    break;
            }
        }

        private void SetOutput(string elements, string text)
        {
            encodedData = elements;
            humanText = text;
        }

        /// <summary>
        /// The characters of text that allowed holds, in their order.
        /// </summary>
        private static string Keep(string text, string allowed)
        {
            StringBuilder kept = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (allowed.IndexOf(text[i]) >= 0)
                    kept.Append(text[i]);
            }
            return kept.ToString();
        }

        /// <summary>
        /// The characters of text whose codes lie from first to last.
        /// </summary>
        private static string KeepRange(string text, int first, int last)
        {
            StringBuilder kept = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] >= first && text[i] <= last)
                    kept.Append(text[i]);
            }
            return kept.ToString();
        }

        /// <summary>
        /// The first length digits, padded on the left with zeros to length.
        /// </summary>
        private static string FixedDigits(string digits, int length)
        {
            if (digits.Length > length)
                return digits.Substring(0, length);
            return digits.PadLeft(length, '0');
        }

        /// <summary>
        /// The mod 10 check digit with weights 3, 1, 3... from the rightmost digit, as GTINs and the
        /// 2 of 5 codes use it.
        /// </summary>
        private static char GtinCheck(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int weight = (digits.Length - i) % 2 == 1 ? 3 : 1;
                sum += weight * (digits[i] - '0');
            }
            return (char)('0' + (10 - sum % 10) % 10);
        }

        /// <summary>
        /// Bar and space modules from a string of widths, starting with a bar or with a space.
        /// </summary>
        private static string Modules(string widths, bool barFirst)
        {
            StringBuilder modules = new StringBuilder();
            for (int i = 0; i < widths.Length; i++)
            {
                char module = (i % 2 == 0) == barFirst ? 'b' : 'w';
                modules.Append(module, widths[i] - '0');
            }
            return modules.ToString();
        }

        private void EncodeCode39(string characters, string shown)
        {
            if (characters.Length == 0)
                return;
            if (checkDigit == YesNoEnum.Yes)
            {
                int sum = 0;
                for (int i = 0; i < characters.Length; i++)
                    sum += Code39Characters.IndexOf(characters[i]);
                characters += Code39Characters[sum % 43];
                shown += Code39Characters[sum % 43];
            }
            StringBuilder elements = new StringBuilder(Code39Patterns[43]);
            for (int i = 0; i < characters.Length; i++)
                elements.Append('t').Append(Code39Patterns[Code39Characters.IndexOf(characters[i])]);
            elements.Append('t').Append(Code39Patterns[43]);
            SetOutput(elements.ToString(), shown);
        }

        /// <summary>
        /// Writes each ASCII character as the Code 39 character or pair of full ASCII Code 39.
        /// </summary>
        private void EncodeCode39ASCII(string text)
        {
            string shown = KeepRange(text, 0, 127);
            StringBuilder characters = new StringBuilder();
            for (int i = 0; i < shown.Length; i++)
            {
                char c = shown[i];
                if (c == ' ' || c == '-' || c == '.' || (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z'))
                    characters.Append(c);
                else if (c == 0)
                    characters.Append("%U");
                else if (c <= 26)
                    characters.Append('$').Append((char)('A' + c - 1));
                else if (c <= 31)
                    characters.Append('%').Append((char)('A' + c - 27));
                else if (c == '/' || c == ':')
                    characters.Append(c == '/' ? "/O" : "/Z");
                else if (c <= ',')
                    characters.Append('/').Append((char)('A' + c - '!'));
                else if (c <= '?')
                    characters.Append('%').Append((char)('F' + c - ';'));
                else if (c == '@' || c == '`')
                    characters.Append(c == '@' ? "%V" : "%W");
                else if (c <= '_')
                    characters.Append('%').Append((char)('K' + c - '['));
                else if (c <= 'z')
                    characters.Append('+').Append((char)(c - 32));
                else
                    characters.Append('%').Append((char)('P' + c - '{'));
            }
            EncodeCode39(characters.ToString(), shown);
        }

        /// <summary>
        /// A to D stand only first or last, as start and stop; start A and stop B where the data has
        /// none.
        /// </summary>
        private void EncodeCodabar(string text)
        {
            char start = 'A';
            char stop = 'B';
            int first = 0;
            int last = text.Length;
            if (text.Length > 0 && "ABCD".IndexOf(text[0]) >= 0)
            {
                start = text[0];
                first = 1;
            }
            if (text.Length > 1 && "ABCD".IndexOf(text[text.Length - 1]) >= 0)
            {
                stop = text[text.Length - 1];
                last = text.Length - 1;
            }
            string shown = Keep(text.Substring(first, last - first), CodabarCharacters.Substring(0, 16));
            if (shown.Length == 0)
                return;
            if (checkDigit == YesNoEnum.Yes)
            {
                string all = start + shown + stop;
                int sum = 0;
                for (int i = 0; i < all.Length; i++)
                    sum += CodabarCharacters.IndexOf(all[i]);
                shown += CodabarCharacters[(16 - sum % 16) % 16];
            }
            string characters = start + shown + stop;
            StringBuilder elements = new StringBuilder();
            for (int i = 0; i < characters.Length; i++)
            {
                if (i > 0)
                    elements.Append('t');
                elements.Append(CodabarPatterns[CodabarCharacters.IndexOf(characters[i])]);
            }
            SetOutput(elements.ToString(), shown);
        }

        /// <summary>
        /// Interleaved 2 of 5 elements of an even count of digits: the first digit of a pair in the
        /// bars, the second in the spaces.
        /// </summary>
        private static string Interleaved(string digits)
        {
            StringBuilder elements = new StringBuilder("tttt");
            for (int i = 0; i + 1 < digits.Length; i += 2)
            {
                string bars = TwoOfFivePatterns[digits[i] - '0'];
                string spaces = TwoOfFivePatterns[digits[i + 1] - '0'];
                for (int k = 0; k < 5; k++)
                    elements.Append(bars[k]).Append(spaces[k]);
            }
            return elements.Append("wtt").ToString();
        }

        /// <summary>
        /// The seven modules of a digit in the EAN set L, G or R.
        /// </summary>
        private static string EanDigit(char digit, char set)
        {
            string widths = EanWidths[digit - '0'];
            if (set == 'G')
            {
                char[] reversed = widths.ToCharArray();
                Array.Reverse(reversed);
                widths = new string(reversed);
            }
            return Modules(widths, set == 'R');
        }

        /// <summary>
        /// EAN13 from 12 digits, or UPCA from 11, which EAN13 encodes with a leading zero.
        /// </summary>
        private void EncodeEan13(string digits)
        {
            bool upca = barcodeType == BarcodeEnum.UPCA;
            string shown = FixedDigits(digits, upca ? 11 : 12);
            shown += GtinCheck(shown);
            string full = upca ? "0" + shown : shown;
            string parities = Ean13Parities[full[0] - '0'];
            StringBuilder modules = new StringBuilder("bwb");
            for (int i = 1; i <= 6; i++)
                modules.Append(EanDigit(full[i], parities[i - 1]));
            modules.Append("wbwbw");
            for (int i = 7; i <= 12; i++)
                modules.Append(EanDigit(full[i], 'R'));
            modules.Append("bwb");
            SetOutput(modules.ToString(), shown);
            if (upca || eanStandards == EANStandardsEnum.None)
                return;
            if (eanStandards == EANStandardsEnum.ISBN)
                eanText = "ISBN " + full.Substring(3, 9) + Mod11Check(full.Substring(3, 9));
            else if (eanStandards == EANStandardsEnum.ISBN13)
                eanText = "ISBN " + full;
            else
                eanText = "ISSN " + full.Substring(3, 4) + "-" + full.Substring(7, 3) + Mod11Check(full.Substring(3, 7));
        }

        /// <summary>
        /// The ISBN-10 or ISSN check character: weights from the count of digits plus one down to
        /// 2, mod 11, X for 10.
        /// </summary>
        private static char Mod11Check(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
                sum += (digits.Length + 1 - i) * (digits[i] - '0');
            int check = (11 - sum % 11) % 11;
            return check == 10 ? 'X' : (char)('0' + check);
        }

        private void EncodeEan8(string digits)
        {
            string shown = FixedDigits(digits, 7);
            shown += GtinCheck(shown);
            StringBuilder modules = new StringBuilder("bwb");
            for (int i = 0; i < 4; i++)
                modules.Append(EanDigit(shown[i], 'L'));
            modules.Append("wbwbw");
            for (int i = 4; i < 8; i++)
                modules.Append(EanDigit(shown[i], 'R'));
            modules.Append("bwb");
            SetOutput(modules.ToString(), shown);
        }

        /// <summary>
        /// UPCE from the number system, 0 or 1, and six digits; the check digit is that of the UPCA
        /// that they expand to.
        /// </summary>
        private void EncodeUpce(string digits)
        {
            string shown = FixedDigits(digits, 7);
            if (shown[0] > '1')
                return;
            string middle = shown.Substring(1, 6);
            char last = middle[5];
            string expanded;
            if (last <= '2')
                expanded = middle.Substring(0, 2) + last + "0000" + middle.Substring(2, 3);
            else if (last == '3')
                expanded = middle.Substring(0, 3) + "00000" + middle.Substring(3, 2);
            else if (last == '4')
                expanded = middle.Substring(0, 4) + "00000" + middle[4];
            else
                expanded = middle.Substring(0, 5) + "0000" + last;
            char check = GtinCheck(shown[0] + expanded);
            string parities = UpceParities[check - '0'];
            StringBuilder modules = new StringBuilder("bwb");
            for (int i = 0; i < 6; i++)
            {
                char set = parities[i];
                if (shown[0] == '1')
                    set = set == 'L' ? 'G' : 'L';
                modules.Append(EanDigit(middle[i], set));
            }
            modules.Append("wbwbwb");
            SetOutput(modules.ToString(), shown + check);
        }

        private void EncodeExt5(string digits)
        {
            digits = FixedDigits(digits, 5);
            int sum = 0;
            for (int i = 0; i < 5; i++)
                sum += (i % 2 == 0 ? 3 : 9) * (digits[i] - '0');
            string parities = Ext5Parities[sum % 10];
            StringBuilder modules = new StringBuilder("bwbb");
            for (int i = 0; i < 5; i++)
            {
                if (i > 0)
                    modules.Append("wb");
                modules.Append(EanDigit(digits[i], parities[i]));
            }
            SetOutput(modules.ToString(), digits);
        }

        /// <summary>
        /// Code 128 in one code set (0 A, 1 B, 2 C) or, with set -1, switching sets as the content
        /// goes: C for four or more digits, A for control characters, B otherwise.
        /// </summary>
        private void EncodeCode128(string content, int fixedSet)
        {
            if (content.Length == 0)
                return;
            SetCode128Output(Code128Values(content, fixedSet), content);
        }

        private static List<int> Code128Values(string content, int fixedSet)
        {
            List<int> values = new List<int>();
            int set = -1;
            int i = 0;
            while (i < content.Length)
            {
                char c = content[i];
                int digitRun = DigitRun(content, i);
                int wanted;
                if (fixedSet >= 0)
                    wanted = fixedSet;
                else if (digitRun >= 4 || (set == 2 && digitRun >= 2))
                    wanted = 2;
                else if (c == Fnc1)
                    wanted = set;
                else if (c < 32)
                    wanted = 0;
                else if (c >= 96 || set != 0)
                    wanted = 1;
                else
                    wanted = 0;
                if (set < 0)
                    values.Add(103 + wanted);
                else if (wanted != set)
                    values.Add(101 - wanted);
                set = wanted;
                if (c == Fnc1)
                {
                    values.Add(102);
                    i++;
                }
                else if (set == 2)
                {
                    values.Add((c - '0') * 10 + content[i + 1] - '0');
                    i += 2;
                }
                else
                {
                    values.Add(c < 32 ? c + 64 : c - 32);
                    i++;
                }
            }
            return values;
        }

        /// <summary>
        /// How many digits follow one another in content from start.
        /// </summary>
        private static int DigitRun(string content, int start)
        {
            int count = 0;
            while (start + count < content.Length && Numbers.IndexOf(content[start + count]) >= 0)
                count++;
            return count;
        }

        /// <summary>
        /// Adds the mod 103 check and the stop to the values and writes their modules.
        /// </summary>
        private void SetCode128Output(List<int> values, string shown)
        {
            int sum = values[0];
            for (int i = 1; i < values.Count; i++)
                sum += i * values[i];
            values.Add(sum % 103);
            values.Add(106);
            StringBuilder modules = new StringBuilder();
            for (int i = 0; i < values.Count; i++)
                modules.Append(Modules(Code128Widths[values[i]], true));
            SetOutput(modules.ToString(), shown);
        }

        /// <summary>
        /// GS1-128: Code 128 with FNC1 after the start character.
        /// </summary>
        private void EncodeGs1128(string text)
        {
            string content = ApplicationIdentifierContent(text);
            if (content.Length == 0)
                return;
            List<int> values = Code128Values(content, -1);
            values.Insert(1, 102);
            SetCode128Output(values, text);
        }

        /// <summary>
        /// Reads Data written as (AI)value groups into the element string of GS1-128 and GS1
        /// DataBar Expanded: parentheses dropped, and FNC1 after a value whose AI has no predefined
        /// length when another AI follows. Text before the first group is taken as it is.
        /// </summary>
        private static string ApplicationIdentifierContent(string text)
        {
            StringBuilder content = new StringBuilder();
            string[] groups = text.Split('(');
            bool separatorDue = false;
            for (int i = 0; i < groups.Length; i++)
            {
                int close = groups[i].IndexOf(')');
                string identifier = Keep(groups[i].Substring(0, close + 1), Numbers);
                string value = Keep(groups[i].Substring(close + 1), Gs1Characters);
                if (identifier.Length + value.Length == 0)
                    continue;
                if (separatorDue)
                    content.Append(Fnc1);
                content.Append(identifier).Append(value);
                int prefix = identifier.Length < 2 ? -1 : int.Parse(identifier.Substring(0, 2));
                bool predefined = (prefix >= 0 && prefix <= 4) || (prefix >= 11 && prefix <= 20) || (prefix >= 31 && prefix <= 36) || prefix == 41;
                separatorDue = !predefined;
            }
            return content.ToString();
        }

        private void EncodeCode93(string characters)
        {
            if (characters.Length == 0)
                return;
            List<int> values = new List<int>();
            for (int i = 0; i < characters.Length; i++)
                values.Add(Code39Characters.IndexOf(characters[i]));
            for (int maximumWeight = 20; maximumWeight >= 15; maximumWeight -= 5)
            {
                int sum = 0;
                for (int i = 0; i < values.Count; i++)
                    sum += ((values.Count - 1 - i) % maximumWeight + 1) * values[i];
                values.Add(sum % 47);
            }
            StringBuilder modules = new StringBuilder(Modules(Code93Widths[47], true));
            for (int i = 0; i < values.Count; i++)
                modules.Append(Modules(Code93Widths[values[i]], true));
            modules.Append(Modules(Code93Widths[47], true)).Append('b');
            SetOutput(modules.ToString(), characters);
        }

        /// <summary>
        /// Industrial 2 of 5: only the bars carry data, narrow bw and wide bbbw.
        /// </summary>
        private void EncodeIndustrial2of5(string digits)
        {
            if (digits.Length == 0)
                return;
            if (checkDigit == YesNoEnum.Yes)
                digits += GtinCheck(digits);
            StringBuilder modules = new StringBuilder("bbbwbbbwbw");
            for (int i = 0; i < digits.Length; i++)
            {
                string bars = TwoOfFivePatterns[digits[i] - '0'];
                for (int k = 0; k < 5; k++)
                    modules.Append(bars[k] == 'w' ? "bbbw" : "bw");
            }
            modules.Append("bbbwbwbbb");
            SetOutput(modules.ToString(), digits);
        }

        /// <summary>
        /// Modified Plessey (MSI): four bits a digit, high bit first, and the optional mod 10 check
        /// that doubles every other digit from the rightmost.
        /// </summary>
        private void EncodeModifiedPlessy(string digits)
        {
            if (digits.Length == 0)
                return;
            if (checkDigit == YesNoEnum.Yes)
            {
                int sum = 0;
                for (int i = 0; i < digits.Length; i++)
                {
                    int value = digits[digits.Length - 1 - i] - '0';
                    if (i % 2 == 0)
                        value = value * 2 > 9 ? value * 2 - 9 : value * 2;
                    sum += value;
                }
                digits += (char)('0' + (10 - sum % 10) % 10);
            }
            StringBuilder modules = new StringBuilder("bbw");
            for (int i = 0; i < digits.Length; i++)
            {
                for (int bit = 8; bit >= 1; bit /= 2)
                    modules.Append(((digits[i] - '0') & bit) != 0 ? "bbw" : "bww");
            }
            modules.Append("bwwb");
            SetOutput(modules.ToString(), digits);
        }

        private void EncodePostnet(string digits)
        {
            if (digits.Length == 0)
                return;
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
                sum += digits[i] - '0';
            digits += (char)('0' + (10 - sum % 10) % 10);
            StringBuilder bars = new StringBuilder("bs");
            for (int i = 0; i < digits.Length; i++)
            {
                string pattern = PostnetPatterns[digits[i] - '0'];
                for (int k = 0; k < 5; k++)
                    bars.Append(pattern[k]).Append('s');
            }
            bars.Append('b');
            SetOutput(bars.ToString(), digits);
        }
    }
}
