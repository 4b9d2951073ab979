using System;
using System.Text;

namespace Net.PelriNex.Barcode
{
    /// <summary>
    /// The GS1 DataBar types of Barcodes (ISO/IEC 24724). Element widths are written as letters:
    /// A to I a bar 1 to 9 modules wide, a to i a space.
    /// </summary>
    public partial class Barcodes
    {
        /// <summary>
        /// Character groups of ISO/IEC 24724, a row each: the smallest value of the group, the
        /// modules of the odd elements, the widest odd element and the divisor that splits the
        /// value into its odd and even parts. The even elements take the other modules and are at
        /// most 9 less the widest odd element wide.
        /// </summary>
        private static readonly int[][] Databar14OuterGroups =
        {
            new int[] { 0, 12, 8, 1 }, new int[] { 161, 10, 6, 10 }, new int[] { 961, 8, 4, 34 },
            new int[] { 2015, 6, 3, 70 }, new int[] { 2715, 4, 1, 126 }
        };

        private static readonly int[][] Databar14InnerGroups =
        {
            new int[] { 0, 5, 2, 4 }, new int[] { 336, 7, 4, 20 }, new int[] { 1036, 9, 6, 48 }, new int[] { 1516, 11, 8, 81 }
        };

        private static readonly int[][] DatabarLimitedGroups =
        {
            new int[] { 0, 17, 6, 28 }, new int[] { 183064, 13, 5, 728 }, new int[] { 820064, 9, 3, 6454 },
            new int[] { 1000776, 15, 5, 203 }, new int[] { 1491021, 11, 4, 2408 }, new int[] { 1979845, 19, 8, 1 },
            new int[] { 1996939, 7, 1, 16632 }
        };

        private static readonly int[][] DatabarExpandedGroups =
        {
            new int[] { 0, 12, 7, 4 }, new int[] { 348, 10, 5, 20 }, new int[] { 1388, 8, 4, 52 },
            new int[] { 2948, 6, 3, 104 }, new int[] { 3988, 4, 1, 204 }
        };

        /// <summary>
        /// The nine finder patterns of GS1 DataBar-14 and Truncated, left to right.
        /// </summary>
        private static readonly string[] Databar14Finders =
        {
            "38211", "35511", "33711", "31911", "27411", "25611", "23811", "15711", "13911"
        };

        /// <summary>
        /// The 89 check character patterns of GS1 DataBar Limited.
        /// </summary>
        private static readonly string[] DatabarLimitedChecks =
        {
            "11111111113311", "11111111123211", "11111111133111", "11111112113211", "11111112123111", "11111113113111", "11111211113211", "11111211123111",
            "11111212113111", "11111311113111", "11121111113211", "11121111123111", "11121112113111", "11121211113111", "11131111113111", "12111111113211",
            "12111111123111", "12111112113111", "12111211113111", "12121111113111", "13111111113111", "11111111212311", "11111111222211", "11111111232111",
            "11111112212211", "11111112222111", "11111113212111", "11111211212211", "11111211222111", "11111212212111", "11111311212111", "11121111212211",
            "11121111222111", "11121112212111", "11121211212111", "11131111212111", "12111111212211", "12111111222111", "12111112212111", "12111211212111",
            "12121111212111", "13111111212111", "11111111311311", "11111111321211", "11111112311211", "11121111311211", "12111111311211", "11111121112311",
            "11111121122211", "11111121132111", "11111122112211", "11121121112211", "11121121122111", "11121122112111", "11121221112111", "11131121112111",
            "12111121112211", "12111121122111", "12121121112111", "11112111112311", "11112111122211", "11112111132111", "11112112112211", "11112112122111",
            "11112211112211", "12112111112211", "12112111122111", "12112112112111", "12112211112111", "12122111112111", "13112111112111", "11211111112311",
            "11211111122211", "11211111132111", "11211112112211", "11211112122111", "11211113112111", "11211211112211", "11211211122111", "11221111112211",
            "21111111122211", "21111111132111", "21111112112211", "21111112122111", "21111113112111", "21111211122111", "21111212112111", "21121111122111",
            "21111111221211"
        };

        /// <summary>
        /// The finder patterns A to F of GS1 DataBar Expanded; A2 to F2 are them in reverse.
        /// </summary>
        private static readonly string[] DatabarExpandedFinders =
        {
            "18411", "36411", "34611", "32811", "26511", "22911"
        };

        /// <summary>
        /// The finder pattern sequences of GS1 DataBar Expanded by the number of pairs less two:
        /// 1 is A1, 2 A2, 3 B1 and so on.
        /// </summary>
        private static readonly int[][] DatabarExpandedSequences =
        {
            new int[] { 1, 2 }, new int[] { 1, 4, 3 }, new int[] { 1, 6, 3, 8 }, new int[] { 1, 10, 3, 8, 5 },
            new int[] { 1, 10, 3, 8, 7, 12 }, new int[] { 1, 10, 3, 8, 9, 12, 11 }, new int[] { 1, 2, 3, 4, 5, 6, 7, 8 },
            new int[] { 1, 2, 3, 4, 5, 6, 7, 10, 9 }, new int[] { 1, 2, 3, 4, 5, 6, 7, 10, 11, 12 },
            new int[] { 1, 2, 3, 4, 5, 8, 7, 10, 9, 12, 11 }
        };

        /// <summary>
        /// GS1 DataBar-14 and Truncated: the 13 digits as four data characters, two finder patterns
        /// chosen by the mod 79 checksum, and the guards.
        /// </summary>
        private void EncodeDatabar14(string digits)
        {
            digits = FixedDigits(digits, 13);
            long value = long.Parse(digits);
            int left = (int)(value / 4537077);
            int right = (int)(value % 4537077);
            int[][] characters =
            {
                CharacterWidths(left / 1597, Databar14OuterGroups, 16, 4, true, true),
                CharacterWidths(left % 1597, Databar14InnerGroups, 15, 4, false, false),
                CharacterWidths(right / 1597, Databar14OuterGroups, 16, 4, true, true),
                CharacterWidths(right % 1597, Databar14InnerGroups, 15, 4, false, false)
            };
            int checksum = 0;
            for (int i = 0; i < 4; i++)
                checksum += Checksum(characters[i], i, 79);
            checksum %= 79;
            if (checksum >= 8)
                checksum++;
            if (checksum >= 72)
                checksum++;
            StringBuilder elements = new StringBuilder("aA");
            AppendWidths(elements, characters[0], false);
            AppendWidths(elements, Widths(Databar14Finders[checksum / 9]), false);
            AppendWidths(elements, characters[1], true);
            AppendWidths(elements, characters[3], false);
            AppendWidths(elements, Widths(Databar14Finders[checksum % 9]), true);
            AppendWidths(elements, characters[2], true);
            elements.Append("aA");
            SetOutput(elements.ToString(), "(01)" + digits + GtinCheck(digits));
        }

        /// <summary>
        /// GS1 DataBar Limited: the 13 digits, the first 0 or 1, as two data characters around the
        /// mod 89 check character, and the guards with the 5-module space of ISO/IEC 24724:2011.
        /// </summary>
        private void EncodeDatabarLimited(string digits)
        {
            digits = FixedDigits(digits, 13);
            if (digits[0] > '1')
                return;
            long value = long.Parse(digits);
            int[] left = CharacterWidths((int)(value / 2013571), DatabarLimitedGroups, 26, 7, true, true);
            int[] right = CharacterWidths((int)(value % 2013571), DatabarLimitedGroups, 26, 7, true, true);
            int checksum = (Checksum(left, 0, 89) + Checksum(right, 1, 89)) % 89;
            StringBuilder elements = new StringBuilder("aA");
            AppendWidths(elements, left, false);
            AppendWidths(elements, Widths(DatabarLimitedChecks[checksum]), false);
            AppendWidths(elements, right, false);
            elements.Append("aAe");
            SetOutput(elements.ToString(), "(01)" + digits + GtinCheck(digits));
        }

        /// <summary>
        /// GS1 DataBar Expanded in one row: the general-purpose encodation (method 00) of the
        /// (AI)value groups in 12-bit data characters, the mod 211 check character first, the
        /// finder patterns in the sequence that the number of characters selects, and the guards.
        /// </summary>
        private void EncodeDatabarExpanded(string text)
        {
            string content = ApplicationIdentifierContent(text);
            if (content.Length == 0)
                return;
            string bits = ExpandedBits(content);
            int dataCount = bits.Length / 12;
            if (dataCount > 21)
                return;
            int[] sequence = DatabarExpandedSequences[(dataCount + 2) / 2 - 2];
            int[][] characters = new int[dataCount + 1][];
            int checksum = 0;
            for (int i = 1; i <= dataCount; i++)
            {
                characters[i] = CharacterWidths(Convert.ToInt32(bits.Substring(12 * i - 12, 12), 2), DatabarExpandedGroups, 17, 4, true, false);
                checksum += Checksum(characters[i], 2 * sequence[i / 2] - 3 + i % 2, 211);
            }
            characters[0] = CharacterWidths(211 * (dataCount - 3) + checksum % 211, DatabarExpandedGroups, 17, 4, true, false);
            StringBuilder elements = new StringBuilder("aA");
            for (int i = 0; i <= dataCount; i++)
            {
                if (i % 2 == 0)
                {
                    AppendWidths(elements, characters[i], false);
                    AppendWidths(elements, Widths(DatabarExpandedFinders[(sequence[i / 2] - 1) / 2]), sequence[i / 2] % 2 == 0);
                }
                else
                    AppendWidths(elements, characters[i], true);
            }
            AppendWidths(elements, new int[] { 1, 1 }, false);
            SetOutput(elements.ToString(), text);
        }

        /// <summary>
        /// The binary data of GS1 DataBar Expanded: linkage flag 0, method 00, the variable-length
        /// symbol field, then the content in the numeric, alphanumeric and ISO 646 modes of the
        /// general-purpose encodation, padded to whole 12-bit characters, three at the least.
        /// </summary>
        private static string ExpandedBits(string content)
        {
            StringBuilder bits = new StringBuilder("00000");
            string numeric = Numbers + Fnc1;
            // 0 numeric, 1 alphanumeric, 2 ISO 646.
            int mode = 0;
            int i = 0;
            while (i < content.Length)
            {
                char c = content[i];
                char next = i + 1 < content.Length ? content[i + 1] : ' ';
                int digitRun = DigitRun(content, i);
                if (mode == 0)
                {
                    if (numeric.IndexOf(c) >= 0 && numeric.IndexOf(next) >= 0)
                    {
                        AppendBits(bits, 11 * numeric.IndexOf(c) + numeric.IndexOf(next) + 8, 7);
                        i += 2;
                    }
                    else if (digitRun == 1 && i + 1 == content.Length)
                    {
                        // A last lone digit takes 4 bits where fewer than 7 would be left after it.
                        int size = Math.Max(36, (bits.Length + 4 + 11) / 12 * 12);
                        if (size - bits.Length < 7)
                            AppendBits(bits, c - '0' + 1, 4);
                        else
                            AppendBits(bits, 11 * (c - '0') + 18, 7);
                        i++;
                    }
                    else
                    {
                        AppendBits(bits, 0, 4);
                        mode = 1;
                    }
                }
                else if (c == Fnc1)
                {
                    AppendBits(bits, 15, 5);
                    mode = 0;
                    i++;
                }
                else if (digitRun >= 4)
                {
                    AppendBits(bits, 0, 3);
                    mode = 0;
                }
                else if (digitRun > 0)
                {
                    AppendBits(bits, c - '0' + 5, 5);
                    i++;
                }
                else if (mode == 1 && c >= 'A' && c <= 'Z')
                {
                    AppendBits(bits, c - 'A' + 32, 6);
                    i++;
                }
                else if (mode == 1 && "*,-./".IndexOf(c) >= 0)
                {
                    AppendBits(bits, "*,-./".IndexOf(c) + 58, 6);
                    i++;
                }
                else if (mode == 1)
                {
                    AppendBits(bits, 4, 5);
                    mode = 2;
                }
                else
                {
                    if (c >= 'A' && c <= 'Z')
                        AppendBits(bits, c - 'A' + 64, 7);
                    else if (c >= 'a' && c <= 'z')
                        AppendBits(bits, c - 'a' + 90, 7);
                    else
                        AppendBits(bits, "!\"%&'()*+,-./:;<=>?_ ".IndexOf(c) + 232, 8);
                    i++;
                }
            }
            int length = Math.Max(36, (bits.Length + 11) / 12 * 12);
            string padding = (mode == 0 ? "0000" : "") + "001000010000100001000010000100";
            bits.Append(padding.Substring(0, length - bits.Length));
            int symbolCount = length / 12 + 1;
            bits[3] = symbolCount % 2 == 1 ? '1' : '0';
            bits[4] = symbolCount > 14 ? '1' : '0';
            return bits.ToString();
        }

        private static void AppendBits(StringBuilder bits, int value, int count)
        {
            for (int bit = count - 1; bit >= 0; bit--)
                bits.Append((value >> bit & 1) == 1 ? '1' : '0');
        }

        /// <summary>
        /// The element widths of a data character, odd and even elements taken in turn from the
        /// first odd one. The group that holds value splits it by its divisor: the odd part is the
        /// quotient where oddQuotient, else the remainder. The odd elements need no narrow one
        /// where oddNoNarrow; then the even ones need one, and the other way round.
        /// </summary>
        private static int[] CharacterWidths(int value, int[][] groups, int modules, int pairs, bool oddQuotient, bool oddNoNarrow)
        {
            int g = groups.Length - 1;
            while (value < groups[g][0])
                g--;
            int[] group = groups[g];
            int rest = value - group[0];
            int oddValue = oddQuotient ? rest / group[3] : rest % group[3];
            int evenValue = oddQuotient ? rest % group[3] : rest / group[3];
            int[] odd = ElementWidths(oddValue, group[1], pairs, group[2], oddNoNarrow);
            int[] even = ElementWidths(evenValue, modules - group[1], pairs, 9 - group[2], !oddNoNarrow);
            int[] widths = new int[2 * pairs];
            for (int i = 0; i < pairs; i++)
            {
                widths[2 * i] = odd[i];
                widths[2 * i + 1] = even[i];
            }
            return widths;
        }

        /// <summary>
        /// The widths of count elements over modules, each at most widest, that come at place value
        /// when all such lists are counted in order of their first element, then of their second and
        /// so on. Unless noNarrow, one element at least is 1 module wide.
        /// </summary>
        private static int[] ElementWidths(int value, int modules, int count, int widest, bool noNarrow)
        {
            int[] widths = new int[count];
            bool narrowNeeded = !noNarrow;
            for (int i = 0; i < count - 1; i++)
            {
                int width = 1;
                int ways = Arrangements(modules - 1, count - i - 1, widest, false);
                while (value >= ways && width < widest)
                {
                    value -= ways;
                    width++;
                    ways = Arrangements(modules - width, count - i - 1, widest, narrowNeeded);
                }
                widths[i] = width;
                modules -= width;
                if (width == 1)
                    narrowNeeded = false;
            }
            widths[count - 1] = modules;
            return widths;
        }

        /// <summary>
        /// How many lists of count elements, each 1 to widest modules wide, fill modules; with
        /// narrowNeeded, only those with a 1-module element.
        /// </summary>
        private static int Arrangements(int modules, int count, int widest, bool narrowNeeded)
        {
            int ways = Bounded(modules, count, widest);
            if (narrowNeeded)
                ways -= Bounded(modules - count, count, widest - 1);
            return ways;
        }

        /// <summary>
        /// How many lists of count elements, each 1 to widest modules wide, fill modules: those
        /// with no element wider than widest, by inclusion and exclusion.
        /// </summary>
        private static int Bounded(int modules, int count, int widest)
        {
            int ways = 0;
            for (int over = 0; over <= count; over++)
            {
                int term = Binomial(count, over) * Binomial(modules - over * widest - 1, count - 1);
                ways += over % 2 == 0 ? term : -term;
            }
            return ways;
        }

        private static int Binomial(int n, int k)
        {
            if (k < 0 || n < k)
                return 0;
            int result = 1;
            for (int i = 1; i <= k; i++)
                result = result * (n - k + i) / i;
            return result;
        }

        /// <summary>
        /// The checksum part of a character: its widths times the weights 3 to the power of
        /// row times the number of widths and onwards, mod modulus.
        /// </summary>
        private static int Checksum(int[] widths, int row, int modulus)
        {
            int weight = 1;
            for (int i = 0; i < row * widths.Length; i++)
                weight = weight * 3 % modulus;
            int sum = 0;
            for (int i = 0; i < widths.Length; i++)
            {
                sum += weight * widths[i];
                weight = weight * 3 % modulus;
            }
            return sum;
        }

        private static int[] Widths(string widths)
        {
            int[] values = new int[widths.Length];
            for (int i = 0; i < widths.Length; i++)
                values[i] = widths[i] - '0';
            return values;
        }

        /// <summary>
        /// Appends widths, in reverse where reversed, as letters that go on from the last one
        /// appended: uppercase for a bar, lowercase for a space.
        /// </summary>
        private static void AppendWidths(StringBuilder elements, int[] widths, bool reversed)
        {
            for (int i = 0; i < widths.Length; i++)
            {
                int width = widths[reversed ? widths.Length - 1 - i : i];
                bool bar = elements.Length % 2 == 1;
                elements.Append((char)((bar ? 'A' : 'a') + width - 1));
            }
        }
    }
}
