/*
 * Lazily turns slices of one shared UTF-8 byte buffer into strings and keeps each result in a
 * slot. Every public getter is a fixed triple of slot, byte offset and byte count. It returns the
 * cached string when its slot is non-null; otherwise it calls DecodeAndCache, which decodes the
 * slice once and stores it. The offsets run back to back, each starting where the previous slice
 * ended, so slots 0 through 363 cover bytes 0 through 7116 of EncodedData with no gaps or
 * overlaps. Both static arrays must be assigned before the first getter runs, with at least 7117
 * bytes and 364 slots.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace App.Text
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial class StringTable
    {
        /// <summary>
        /// Byte source for every getter, read only through Encoding.UTF8.GetString. It must be at
        /// least 7117 bytes long, because the last slice (offset 7116, count 1) ends there. If it
        /// is null, the first uncached call throws ArgumentNullException from GetString. If it is
        /// too short, the first call whose slice runs past the end throws
        /// ArgumentOutOfRangeException, and nothing is stored for that slot.
        /// </summary>
        internal static byte[] EncodedData;

        /// <summary>
        /// One slot per getter, indexed by the number in the getter's name, so it needs at least
        /// 364 elements (0 through 363). A null element means "not decoded yet". If the array
        /// itself is null, every getter throws NullReferenceException on the ?? check, before any
        /// decoding happens.
        /// </summary>
        internal static string[] CachedStrings;

        /// <summary>
        /// Shared slow path for all getters. It decodes count bytes starting at offset, stores the
        /// string in CachedStrings[index], and returns that same reference. Afterwards the getter's
        /// ?? check finds a non-null slot and skips decoding. The caller must pass the index
        /// matching its own ?? check. A mismatch would fill some other slot and leave this one
        /// null, so every call would decode again.
        /// </summary>
        private static string DecodeAndCache(int index, int offset, int count)
        {
            // The count is in bytes, not characters: a slice with multibyte UTF-8 sequences gives
            // a string shorter than count. Encoding.UTF8 substitutes U+FFFD for invalid byte
            // sequences rather than throwing. GetString never returns null, so the stored value is
            // always non-null.
            string st = Encoding.UTF8.GetString(EncodedData, offset, count);
            // The store happens only after GetString succeeds, so a throwing decode leaves the
            // slot null and a later call retries. If two threads race on an empty slot, both
            // decode the same bytes and the later write replaces the earlier with an equal string.
            CachedStrings[index] = st;
            // Returning the stored reference means the first call and all later calls for this
            // slot hand out the same string instance.
            return st;
        }

        /// <summary>
        /// Slot 0 reads bytes 0 to 35 (offset 0, count 36). The next slice starts at 36 = 0 + 36,
        /// the chaining rule every later getter follows.
        /// </summary>
        public static string GetString0() => CachedStrings[0] ?? DecodeAndCache(0, 0, 36);

        /// <summary>
        /// Bytes 36 to 44 (36 + 9 = 45 is the next offset). On a second call CachedStrings[1] is
        /// non-null, so ?? returns it without touching EncodedData.
        /// </summary>
        public static string GetString1() => CachedStrings[1] ?? DecodeAndCache(1, 36, 9);

        /// <summary>
        /// A 3-byte slice, 45 to 47. Three bytes can decode to anywhere from one character (a
        /// single three-byte sequence) to three ASCII characters.
        /// </summary>
        public static string GetString2() => CachedStrings[2] ?? DecodeAndCache(2, 45, 3);

        /// <summary>
        /// Offset 48 = 45 + 3. Editing one count would shift every later slice unless all following
        /// offsets are moved by the same amount.
        /// </summary>
        public static string GetString3() => CachedStrings[3] ?? DecodeAndCache(3, 48, 17);

        /// <summary>
        /// Bytes 65 to 88; 65 + 24 = 89 feeds the next getter's offset.
        /// </summary>
        public static string GetString4() => CachedStrings[4] ?? DecodeAndCache(4, 65, 24);

        /// <summary>
        /// Slots 5 and 6 both have count 11, but they read different bytes: 89 to 99 and 100 to
        /// 110.
        /// </summary>
        public static string GetString5() => CachedStrings[5] ?? DecodeAndCache(5, 89, 11);

        public static string GetString6() => CachedStrings[6] ?? DecodeAndCache(6, 100, 11);

        /// <summary>
        /// Bytes 111 to 129; 111 + 19 = 130.
        /// </summary>
        public static string GetString7() => CachedStrings[7] ?? DecodeAndCache(7, 111, 19);

        public static string GetString8() => CachedStrings[8] ?? DecodeAndCache(8, 130, 5);

        public static string GetString9() => CachedStrings[9] ?? DecodeAndCache(9, 135, 11);

        /// <summary>
        /// Slot 10 reads bytes 146 to 153; the slot number and the array index match, as in every
        /// getter.
        /// </summary>
        public static string GetString10() => CachedStrings[10] ?? DecodeAndCache(10, 146, 8);

        public static string GetString11() => CachedStrings[11] ?? DecodeAndCache(11, 154, 12);

        /// <summary>
        /// Bytes 166 to 192; 166 + 27 = 193, where the long slot 13 begins.
        /// </summary>
        public static string GetString12() => CachedStrings[12] ?? DecodeAndCache(12, 166, 27);

        /// <summary>
        /// At 119 bytes (193 to 311), this is the largest count in the table; 193 + 119 = 312.
        /// </summary>
        public static string GetString13() => CachedStrings[13] ?? DecodeAndCache(13, 193, 119);

        /// <summary>
        /// Another long slice, 312 to 423 (112 bytes), ending right before the short pair that
        /// follows.
        /// </summary>
        public static string GetString14() => CachedStrings[14] ?? DecodeAndCache(14, 312, 112);

        /// <summary>
        /// Two-byte slice 424 to 425. Two bytes give either two ASCII characters or one two-byte
        /// UTF-8 character.
        /// </summary>
        public static string GetString15() => CachedStrings[15] ?? DecodeAndCache(15, 424, 2);

        /// <summary>
        /// Bytes 426 to 427; 426 + 2 = 428 is the next offset.
        /// </summary>
        public static string GetString16() => CachedStrings[16] ?? DecodeAndCache(16, 426, 2);

        public static string GetString17() => CachedStrings[17] ?? DecodeAndCache(17, 428, 10);

        public static string GetString18() => CachedStrings[18] ?? DecodeAndCache(18, 438, 9);

        public static string GetString19() => CachedStrings[19] ?? DecodeAndCache(19, 447, 14);

        /// <summary>
        /// Bytes 461 to 475; 461 + 15 = 476.
        /// </summary>
        public static string GetString20() => CachedStrings[20] ?? DecodeAndCache(20, 461, 15);

        public static string GetString21() => CachedStrings[21] ?? DecodeAndCache(21, 476, 20);

        public static string GetString22() => CachedStrings[22] ?? DecodeAndCache(22, 496, 22);

        /// <summary>
        /// Bytes 518 to 543; 518 + 26 = 544.
        /// </summary>
        public static string GetString23() => CachedStrings[23] ?? DecodeAndCache(23, 518, 26);

        public static string GetString24() => CachedStrings[24] ?? DecodeAndCache(24, 544, 18);

        public static string GetString25() => CachedStrings[25] ?? DecodeAndCache(25, 562, 16);

        public static string GetString26() => CachedStrings[26] ?? DecodeAndCache(26, 578, 23);

        public static string GetString27() => CachedStrings[27] ?? DecodeAndCache(27, 601, 21);

        public static string GetString28() => CachedStrings[28] ?? DecodeAndCache(28, 622, 11);

        public static string GetString29() => CachedStrings[29] ?? DecodeAndCache(29, 633, 16);

        /// <summary>
        /// Bytes 649 to 669; 649 + 21 = 670.
        /// </summary>
        public static string GetString30() => CachedStrings[30] ?? DecodeAndCache(30, 649, 21);

        public static string GetString31() => CachedStrings[31] ?? DecodeAndCache(31, 670, 22);

        public static string GetString32() => CachedStrings[32] ?? DecodeAndCache(32, 692, 27);

        public static string GetString33() => CachedStrings[33] ?? DecodeAndCache(33, 719, 27);

        public static string GetString34() => CachedStrings[34] ?? DecodeAndCache(34, 746, 11);

        /// <summary>
        /// Bytes 757 to 763; 757 + 7 = 764.
        /// </summary>
        public static string GetString35() => CachedStrings[35] ?? DecodeAndCache(35, 757, 7);

        public static string GetString36() => CachedStrings[36] ?? DecodeAndCache(36, 764, 12);

        public static string GetString37() => CachedStrings[37] ?? DecodeAndCache(37, 776, 10);

        /// <summary>
        /// Four-byte slice 786 to 789; 786 + 4 = 790.
        /// </summary>
        public static string GetString38() => CachedStrings[38] ?? DecodeAndCache(38, 786, 4);

        public static string GetString39() => CachedStrings[39] ?? DecodeAndCache(39, 790, 11);

        public static string GetString40() => CachedStrings[40] ?? DecodeAndCache(40, 801, 6);

        public static string GetString41() => CachedStrings[41] ?? DecodeAndCache(41, 807, 14);

        public static string GetString42() => CachedStrings[42] ?? DecodeAndCache(42, 821, 5);

        /// <summary>
        /// Bytes 826 to 833; 826 + 8 = 834.
        /// </summary>
        public static string GetString43() => CachedStrings[43] ?? DecodeAndCache(43, 826, 8);

        public static string GetString44() => CachedStrings[44] ?? DecodeAndCache(44, 834, 12);

        public static string GetString45() => CachedStrings[45] ?? DecodeAndCache(45, 846, 20);

        public static string GetString46() => CachedStrings[46] ?? DecodeAndCache(46, 866, 25);

        public static string GetString47() => CachedStrings[47] ?? DecodeAndCache(47, 891, 21);

        public static string GetString48() => CachedStrings[48] ?? DecodeAndCache(48, 912, 23);

        public static string GetString49() => CachedStrings[49] ?? DecodeAndCache(49, 935, 13);

        public static string GetString50() => CachedStrings[50] ?? DecodeAndCache(50, 948, 15);

        public static string GetString51() => CachedStrings[51] ?? DecodeAndCache(51, 963, 23);

        public static string GetString52() => CachedStrings[52] ?? DecodeAndCache(52, 986, 14);

        /// <summary>
        /// Offset 1000 = 986 + 14; bytes 1000 to 1016.
        /// </summary>
        public static string GetString53() => CachedStrings[53] ?? DecodeAndCache(53, 1000, 17);

        public static string GetString54() => CachedStrings[54] ?? DecodeAndCache(54, 1017, 21);

        public static string GetString55() => CachedStrings[55] ?? DecodeAndCache(55, 1038, 16);

        public static string GetString56() => CachedStrings[56] ?? DecodeAndCache(56, 1054, 15);

        public static string GetString57() => CachedStrings[57] ?? DecodeAndCache(57, 1069, 14);

        public static string GetString58() => CachedStrings[58] ?? DecodeAndCache(58, 1083, 17);

        public static string GetString59() => CachedStrings[59] ?? DecodeAndCache(59, 1100, 25);

        public static string GetString60() => CachedStrings[60] ?? DecodeAndCache(60, 1125, 27);

        public static string GetString61() => CachedStrings[61] ?? DecodeAndCache(61, 1152, 20);

        public static string GetString62() => CachedStrings[62] ?? DecodeAndCache(62, 1172, 25);

        /// <summary>
        /// Bytes 1197 to 1206; slot 64 starts at 1207 = 1197 + 10.
        /// </summary>
        public static string GetString63() => CachedStrings[63] ?? DecodeAndCache(63, 1197, 10);

        public static string GetString64() => CachedStrings[64] ?? DecodeAndCache(64, 1207, 10);

        public static string GetString65() => CachedStrings[65] ?? DecodeAndCache(65, 1217, 15);

        public static string GetString66() => CachedStrings[66] ?? DecodeAndCache(66, 1232, 22);

        public static string GetString67() => CachedStrings[67] ?? DecodeAndCache(67, 1254, 24);

        public static string GetString68() => CachedStrings[68] ?? DecodeAndCache(68, 1278, 21);

        public static string GetString69() => CachedStrings[69] ?? DecodeAndCache(69, 1299, 21);

        public static string GetString70() => CachedStrings[70] ?? DecodeAndCache(70, 1320, 20);

        public static string GetString71() => CachedStrings[71] ?? DecodeAndCache(71, 1340, 22);

        public static string GetString72() => CachedStrings[72] ?? DecodeAndCache(72, 1362, 15);

        public static string GetString73() => CachedStrings[73] ?? DecodeAndCache(73, 1377, 11);

        public static string GetString74() => CachedStrings[74] ?? DecodeAndCache(74, 1388, 5);

        public static string GetString75() => CachedStrings[75] ?? DecodeAndCache(75, 1393, 4);

        /// <summary>
        /// A run of short slices: slot 76 is 1397 to 1398, slot 77 is 1399 to 1400, slot 78 is 1401
        /// to 1405.
        /// </summary>
        public static string GetString76() => CachedStrings[76] ?? DecodeAndCache(76, 1397, 2);

        public static string GetString77() => CachedStrings[77] ?? DecodeAndCache(77, 1399, 2);

        public static string GetString78() => CachedStrings[78] ?? DecodeAndCache(78, 1401, 5);

        /// <summary>
        /// Bytes 1406 to 1407; 1406 + 2 = 1408.
        /// </summary>
        public static string GetString79() => CachedStrings[79] ?? DecodeAndCache(79, 1406, 2);

        public static string GetString80() => CachedStrings[80] ?? DecodeAndCache(80, 1408, 27);

        public static string GetString81() => CachedStrings[81] ?? DecodeAndCache(81, 1435, 20);

        public static string GetString82() => CachedStrings[82] ?? DecodeAndCache(82, 1455, 20);

        /// <summary>
        /// Bytes 1475 to 1512 (38 bytes); 1475 + 38 = 1513.
        /// </summary>
        public static string GetString83() => CachedStrings[83] ?? DecodeAndCache(83, 1475, 38);

        public static string GetString84() => CachedStrings[84] ?? DecodeAndCache(84, 1513, 34);

        public static string GetString85() => CachedStrings[85] ?? DecodeAndCache(85, 1547, 19);

        public static string GetString86() => CachedStrings[86] ?? DecodeAndCache(86, 1566, 34);

        public static string GetString87() => CachedStrings[87] ?? DecodeAndCache(87, 1600, 26);

        public static string GetString88() => CachedStrings[88] ?? DecodeAndCache(88, 1626, 31);

        /// <summary>
        /// Bytes 1657 to 1689; 1657 + 33 = 1690.
        /// </summary>
        public static string GetString89() => CachedStrings[89] ?? DecodeAndCache(89, 1657, 33);

        public static string GetString90() => CachedStrings[90] ?? DecodeAndCache(90, 1690, 22);

        public static string GetString91() => CachedStrings[91] ?? DecodeAndCache(91, 1712, 33);

        public static string GetString92() => CachedStrings[92] ?? DecodeAndCache(92, 1745, 33);

        public static string GetString93() => CachedStrings[93] ?? DecodeAndCache(93, 1778, 22);

        public static string GetString94() => CachedStrings[94] ?? DecodeAndCache(94, 1800, 27);

        public static string GetString95() => CachedStrings[95] ?? DecodeAndCache(95, 1827, 27);

        public static string GetString96() => CachedStrings[96] ?? DecodeAndCache(96, 1854, 25);

        public static string GetString97() => CachedStrings[97] ?? DecodeAndCache(97, 1879, 32);

        public static string GetString98() => CachedStrings[98] ?? DecodeAndCache(98, 1911, 24);

        public static string GetString99() => CachedStrings[99] ?? DecodeAndCache(99, 1935, 19);

        /// <summary>
        /// Slot 100 reads bytes 1954 to 1971; 1954 + 18 = 1972.
        /// </summary>
        public static string GetString100() => CachedStrings[100] ?? DecodeAndCache(100, 1954, 18);

        public static string GetString101() => CachedStrings[101] ?? DecodeAndCache(101, 1972, 17);

        public static string GetString102() => CachedStrings[102] ?? DecodeAndCache(102, 1989, 9);

        public static string GetString103() => CachedStrings[103] ?? DecodeAndCache(103, 1998, 12);

        public static string GetString104() => CachedStrings[104] ?? DecodeAndCache(104, 2010, 10);

        public static string GetString105() => CachedStrings[105] ?? DecodeAndCache(105, 2020, 11);

        public static string GetString106() => CachedStrings[106] ?? DecodeAndCache(106, 2031, 9);

        /// <summary>
        /// Slots 107 and 108 both take 38 bytes, 2040 to 2077 and 2078 to 2115.
        /// </summary>
        public static string GetString107() => CachedStrings[107] ?? DecodeAndCache(107, 2040, 38);

        public static string GetString108() => CachedStrings[108] ?? DecodeAndCache(108, 2078, 38);

        public static string GetString109() => CachedStrings[109] ?? DecodeAndCache(109, 2116, 24);

        public static string GetString110() => CachedStrings[110] ?? DecodeAndCache(110, 2140, 19);

        public static string GetString111() => CachedStrings[111] ?? DecodeAndCache(111, 2159, 12);

        public static string GetString112() => CachedStrings[112] ?? DecodeAndCache(112, 2171, 8);

        public static string GetString113() => CachedStrings[113] ?? DecodeAndCache(113, 2179, 9);

        public static string GetString114() => CachedStrings[114] ?? DecodeAndCache(114, 2188, 14);

        public static string GetString115() => CachedStrings[115] ?? DecodeAndCache(115, 2202, 32);

        public static string GetString116() => CachedStrings[116] ?? DecodeAndCache(116, 2234, 29);

        public static string GetString117() => CachedStrings[117] ?? DecodeAndCache(117, 2263, 8);

        public static string GetString118() => CachedStrings[118] ?? DecodeAndCache(118, 2271, 9);

        public static string GetString119() => CachedStrings[119] ?? DecodeAndCache(119, 2280, 4);

        public static string GetString120() => CachedStrings[120] ?? DecodeAndCache(120, 2284, 11);

        /// <summary>
        /// Bytes 2295 to 2296; slot 122 starts at 2297 = 2295 + 2.
        /// </summary>
        public static string GetString121() => CachedStrings[121] ?? DecodeAndCache(121, 2295, 2);

        /// <summary>
        /// A one-byte slice at 2297. It decodes to one character when the byte is ASCII; a lone
        /// non-ASCII byte becomes U+FFFD.
        /// </summary>
        public static string GetString122() => CachedStrings[122] ?? DecodeAndCache(122, 2297, 1);

        /// <summary>
        /// Bytes 2298 to 2300; 2298 + 3 = 2301.
        /// </summary>
        public static string GetString123() => CachedStrings[123] ?? DecodeAndCache(123, 2298, 3);

        public static string GetString124() => CachedStrings[124] ?? DecodeAndCache(124, 2301, 23);

        public static string GetString125() => CachedStrings[125] ?? DecodeAndCache(125, 2324, 26);

        /// <summary>
        /// One byte at 2350; the next offset is 2351 = 2350 + 1.
        /// </summary>
        public static string GetString126() => CachedStrings[126] ?? DecodeAndCache(126, 2350, 1);

        public static string GetString127() => CachedStrings[127] ?? DecodeAndCache(127, 2351, 5);

        /// <summary>
        /// Bytes 2356 to 2406 (51 bytes); 2356 + 51 = 2407.
        /// </summary>
        public static string GetString128() => CachedStrings[128] ?? DecodeAndCache(128, 2356, 51);

        /// <summary>
        /// Bytes 2407 to 2459; 2407 + 53 = 2460.
        /// </summary>
        public static string GetString129() => CachedStrings[129] ?? DecodeAndCache(129, 2407, 53);

        public static string GetString130() => CachedStrings[130] ?? DecodeAndCache(130, 2460, 52);

        public static string GetString131() => CachedStrings[131] ?? DecodeAndCache(131, 2512, 36);

        public static string GetString132() => CachedStrings[132] ?? DecodeAndCache(132, 2548, 35);

        public static string GetString133() => CachedStrings[133] ?? DecodeAndCache(133, 2583, 26);

        public static string GetString134() => CachedStrings[134] ?? DecodeAndCache(134, 2609, 47);

        public static string GetString135() => CachedStrings[135] ?? DecodeAndCache(135, 2656, 48);

        public static string GetString136() => CachedStrings[136] ?? DecodeAndCache(136, 2704, 30);

        public static string GetString137() => CachedStrings[137] ?? DecodeAndCache(137, 2734, 31);

        public static string GetString138() => CachedStrings[138] ?? DecodeAndCache(138, 2765, 24);

        public static string GetString139() => CachedStrings[139] ?? DecodeAndCache(139, 2789, 17);

        public static string GetString140() => CachedStrings[140] ?? DecodeAndCache(140, 2806, 9);

        public static string GetString141() => CachedStrings[141] ?? DecodeAndCache(141, 2815, 12);

        public static string GetString142() => CachedStrings[142] ?? DecodeAndCache(142, 2827, 16);

        public static string GetString143() => CachedStrings[143] ?? DecodeAndCache(143, 2843, 18);

        /// <summary>
        /// Bytes 2861 to 2901; 2861 + 41 = 2902.
        /// </summary>
        public static string GetString144() => CachedStrings[144] ?? DecodeAndCache(144, 2861, 41);

        public static string GetString145() => CachedStrings[145] ?? DecodeAndCache(145, 2902, 27);

        public static string GetString146() => CachedStrings[146] ?? DecodeAndCache(146, 2929, 6);

        public static string GetString147() => CachedStrings[147] ?? DecodeAndCache(147, 2935, 5);

        public static string GetString148() => CachedStrings[148] ?? DecodeAndCache(148, 2940, 7);

        public static string GetString149() => CachedStrings[149] ?? DecodeAndCache(149, 2947, 7);

        public static string GetString150() => CachedStrings[150] ?? DecodeAndCache(150, 2954, 8);

        public static string GetString151() => CachedStrings[151] ?? DecodeAndCache(151, 2962, 11);

        public static string GetString152() => CachedStrings[152] ?? DecodeAndCache(152, 2973, 9);

        public static string GetString153() => CachedStrings[153] ?? DecodeAndCache(153, 2982, 9);

        public static string GetString154() => CachedStrings[154] ?? DecodeAndCache(154, 2991, 10);

        public static string GetString155() => CachedStrings[155] ?? DecodeAndCache(155, 3001, 10);

        public static string GetString156() => CachedStrings[156] ?? DecodeAndCache(156, 3011, 8);

        public static string GetString157() => CachedStrings[157] ?? DecodeAndCache(157, 3019, 14);

        public static string GetString158() => CachedStrings[158] ?? DecodeAndCache(158, 3033, 10);

        public static string GetString159() => CachedStrings[159] ?? DecodeAndCache(159, 3043, 20);

        public static string GetString160() => CachedStrings[160] ?? DecodeAndCache(160, 3063, 18);

        public static string GetString161() => CachedStrings[161] ?? DecodeAndCache(161, 3081, 34);

        public static string GetString162() => CachedStrings[162] ?? DecodeAndCache(162, 3115, 32);

        public static string GetString163() => CachedStrings[163] ?? DecodeAndCache(163, 3147, 5);

        public static string GetString164() => CachedStrings[164] ?? DecodeAndCache(164, 3152, 9);

        /// <summary>
        /// Bytes 3161 to 3210 (50 bytes), followed by a run of one- to three-byte slices.
        /// </summary>
        public static string GetString165() => CachedStrings[165] ?? DecodeAndCache(165, 3161, 50);

        /// <summary>
        /// Slots 166 and 167 are the single bytes 3211 and 3212.
        /// </summary>
        public static string GetString166() => CachedStrings[166] ?? DecodeAndCache(166, 3211, 1);

        public static string GetString167() => CachedStrings[167] ?? DecodeAndCache(167, 3212, 1);

        public static string GetString168() => CachedStrings[168] ?? DecodeAndCache(168, 3213, 3);

        /// <summary>
        /// Slot 169 reads 3216 to 3217 and slot 170 reads 3218 to 3219, chained by count 2 each.
        /// </summary>
        public static string GetString169() => CachedStrings[169] ?? DecodeAndCache(169, 3216, 2);

        public static string GetString170() => CachedStrings[170] ?? DecodeAndCache(170, 3218, 2);

        public static string GetString171() => CachedStrings[171] ?? DecodeAndCache(171, 3220, 3);

        public static string GetString172() => CachedStrings[172] ?? DecodeAndCache(172, 3223, 2);

        public static string GetString173() => CachedStrings[173] ?? DecodeAndCache(173, 3225, 28);

        public static string GetString174() => CachedStrings[174] ?? DecodeAndCache(174, 3253, 20);

        public static string GetString175() => CachedStrings[175] ?? DecodeAndCache(175, 3273, 20);

        public static string GetString176() => CachedStrings[176] ?? DecodeAndCache(176, 3293, 12);

        public static string GetString177() => CachedStrings[177] ?? DecodeAndCache(177, 3305, 15);

        public static string GetString178() => CachedStrings[178] ?? DecodeAndCache(178, 3320, 12);

        public static string GetString179() => CachedStrings[179] ?? DecodeAndCache(179, 3332, 7);

        public static string GetString180() => CachedStrings[180] ?? DecodeAndCache(180, 3339, 9);

        public static string GetString181() => CachedStrings[181] ?? DecodeAndCache(181, 3348, 7);

        /// <summary>
        /// Bytes 3355 to 3396; 3355 + 42 = 3397.
        /// </summary>
        public static string GetString182() => CachedStrings[182] ?? DecodeAndCache(182, 3355, 42);

        public static string GetString183() => CachedStrings[183] ?? DecodeAndCache(183, 3397, 19);

        public static string GetString184() => CachedStrings[184] ?? DecodeAndCache(184, 3416, 20);

        public static string GetString185() => CachedStrings[185] ?? DecodeAndCache(185, 3436, 26);

        public static string GetString186() => CachedStrings[186] ?? DecodeAndCache(186, 3462, 4);

        public static string GetString187() => CachedStrings[187] ?? DecodeAndCache(187, 3466, 15);

        public static string GetString188() => CachedStrings[188] ?? DecodeAndCache(188, 3481, 17);

        public static string GetString189() => CachedStrings[189] ?? DecodeAndCache(189, 3498, 22);

        public static string GetString190() => CachedStrings[190] ?? DecodeAndCache(190, 3520, 13);

        public static string GetString191() => CachedStrings[191] ?? DecodeAndCache(191, 3533, 20);

        public static string GetString192() => CachedStrings[192] ?? DecodeAndCache(192, 3553, 25);

        public static string GetString193() => CachedStrings[193] ?? DecodeAndCache(193, 3578, 16);

        public static string GetString194() => CachedStrings[194] ?? DecodeAndCache(194, 3594, 24);

        public static string GetString195() => CachedStrings[195] ?? DecodeAndCache(195, 3618, 22);

        public static string GetString196() => CachedStrings[196] ?? DecodeAndCache(196, 3640, 21);

        public static string GetString197() => CachedStrings[197] ?? DecodeAndCache(197, 3661, 29);

        public static string GetString198() => CachedStrings[198] ?? DecodeAndCache(198, 3690, 27);

        public static string GetString199() => CachedStrings[199] ?? DecodeAndCache(199, 3717, 17);

        /// <summary>
        /// Slot 200 reads bytes 3734 to 3745; 3734 + 12 = 3746.
        /// </summary>
        public static string GetString200() => CachedStrings[200] ?? DecodeAndCache(200, 3734, 12);

        public static string GetString201() => CachedStrings[201] ?? DecodeAndCache(201, 3746, 14);

        public static string GetString202() => CachedStrings[202] ?? DecodeAndCache(202, 3760, 18);

        public static string GetString203() => CachedStrings[203] ?? DecodeAndCache(203, 3778, 14);

        public static string GetString204() => CachedStrings[204] ?? DecodeAndCache(204, 3792, 12);

        public static string GetString205() => CachedStrings[205] ?? DecodeAndCache(205, 3804, 16);

        public static string GetString206() => CachedStrings[206] ?? DecodeAndCache(206, 3820, 12);

        public static string GetString207() => CachedStrings[207] ?? DecodeAndCache(207, 3832, 10);

        /// <summary>
        /// Bytes 3842 to 3892; 3842 + 51 = 3893.
        /// </summary>
        public static string GetString208() => CachedStrings[208] ?? DecodeAndCache(208, 3842, 51);

        public static string GetString209() => CachedStrings[209] ?? DecodeAndCache(209, 3893, 27);

        public static string GetString210() => CachedStrings[210] ?? DecodeAndCache(210, 3920, 37);

        public static string GetString211() => CachedStrings[211] ?? DecodeAndCache(211, 3957, 33);

        public static string GetString212() => CachedStrings[212] ?? DecodeAndCache(212, 3990, 18);

        public static string GetString213() => CachedStrings[213] ?? DecodeAndCache(213, 4008, 8);

        public static string GetString214() => CachedStrings[214] ?? DecodeAndCache(214, 4016, 18);

        public static string GetString215() => CachedStrings[215] ?? DecodeAndCache(215, 4034, 18);

        public static string GetString216() => CachedStrings[216] ?? DecodeAndCache(216, 4052, 28);

        public static string GetString217() => CachedStrings[217] ?? DecodeAndCache(217, 4080, 33);

        /// <summary>
        /// Bytes 4113 to 4167 (55 bytes); 4113 + 55 = 4168.
        /// </summary>
        public static string GetString218() => CachedStrings[218] ?? DecodeAndCache(218, 4113, 55);

        /// <summary>
        /// Two-byte slice 4168 to 4169; 4168 + 2 = 4170.
        /// </summary>
        public static string GetString219() => CachedStrings[219] ?? DecodeAndCache(219, 4168, 2);

        public static string GetString220() => CachedStrings[220] ?? DecodeAndCache(220, 4170, 14);

        public static string GetString221() => CachedStrings[221] ?? DecodeAndCache(221, 4184, 5);

        public static string GetString222() => CachedStrings[222] ?? DecodeAndCache(222, 4189, 14);

        public static string GetString223() => CachedStrings[223] ?? DecodeAndCache(223, 4203, 11);

        public static string GetString224() => CachedStrings[224] ?? DecodeAndCache(224, 4214, 11);

        public static string GetString225() => CachedStrings[225] ?? DecodeAndCache(225, 4225, 31);

        public static string GetString226() => CachedStrings[226] ?? DecodeAndCache(226, 4256, 16);

        public static string GetString227() => CachedStrings[227] ?? DecodeAndCache(227, 4272, 19);

        public static string GetString228() => CachedStrings[228] ?? DecodeAndCache(228, 4291, 18);

        public static string GetString229() => CachedStrings[229] ?? DecodeAndCache(229, 4309, 52);

        /// <summary>
        /// Bytes 4361 to 4378; 4361 + 18 = 4379, which both of the next two slots use as their
        /// offset.
        /// </summary>
        public static string GetString230() => CachedStrings[230] ?? DecodeAndCache(230, 4361, 18);

        /// <summary>
        /// Count 0 reads no bytes: Encoding.GetString with a zero count returns an empty string,
        /// and the range check still passes because 4379 lies inside the array. The empty string is
        /// non-null, so ?? finds it in the slot on later calls and does not decode again.
        /// </summary>
        public static string GetString231() => CachedStrings[231] ?? DecodeAndCache(231, 4379, 0);

        /// <summary>
        /// Offset 4379 equals the previous offset because slot 231 is zero-length; 4379 + 14 =
        /// 4393.
        /// </summary>
        public static string GetString232() => CachedStrings[232] ?? DecodeAndCache(232, 4379, 14);

        public static string GetString233() => CachedStrings[233] ?? DecodeAndCache(233, 4393, 19);

        public static string GetString234() => CachedStrings[234] ?? DecodeAndCache(234, 4412, 6);

        /// <summary>
        /// One byte at 4418; 4418 + 1 = 4419.
        /// </summary>
        public static string GetString235() => CachedStrings[235] ?? DecodeAndCache(235, 4418, 1);

        public static string GetString236() => CachedStrings[236] ?? DecodeAndCache(236, 4419, 24);

        public static string GetString237() => CachedStrings[237] ?? DecodeAndCache(237, 4443, 13);

        public static string GetString238() => CachedStrings[238] ?? DecodeAndCache(238, 4456, 14);

        public static string GetString239() => CachedStrings[239] ?? DecodeAndCache(239, 4470, 19);

        public static string GetString240() => CachedStrings[240] ?? DecodeAndCache(240, 4489, 26);

        public static string GetString241() => CachedStrings[241] ?? DecodeAndCache(241, 4515, 30);

        public static string GetString242() => CachedStrings[242] ?? DecodeAndCache(242, 4545, 23);

        public static string GetString243() => CachedStrings[243] ?? DecodeAndCache(243, 4568, 14);

        public static string GetString244() => CachedStrings[244] ?? DecodeAndCache(244, 4582, 16);

        public static string GetString245() => CachedStrings[245] ?? DecodeAndCache(245, 4598, 11);

        /// <summary>
        /// Bytes 4609 to 4648; 4609 + 40 = 4649.
        /// </summary>
        public static string GetString246() => CachedStrings[246] ?? DecodeAndCache(246, 4609, 40);

        /// <summary>
        /// Slots 247, 248 and 249 each take 6 bytes: 4649, 4655 and 4661 as offsets.
        /// </summary>
        public static string GetString247() => CachedStrings[247] ?? DecodeAndCache(247, 4649, 6);

        public static string GetString248() => CachedStrings[248] ?? DecodeAndCache(248, 4655, 6);

        public static string GetString249() => CachedStrings[249] ?? DecodeAndCache(249, 4661, 6);

        public static string GetString250() => CachedStrings[250] ?? DecodeAndCache(250, 4667, 5);

        /// <summary>
        /// Bytes 4672 to 4673; 4672 + 2 = 4674.
        /// </summary>
        public static string GetString251() => CachedStrings[251] ?? DecodeAndCache(251, 4672, 2);

        public static string GetString252() => CachedStrings[252] ?? DecodeAndCache(252, 4674, 19);

        public static string GetString253() => CachedStrings[253] ?? DecodeAndCache(253, 4693, 26);

        public static string GetString254() => CachedStrings[254] ?? DecodeAndCache(254, 4719, 26);

        public static string GetString255() => CachedStrings[255] ?? DecodeAndCache(255, 4745, 30);

        public static string GetString256() => CachedStrings[256] ?? DecodeAndCache(256, 4775, 30);

        public static string GetString257() => CachedStrings[257] ?? DecodeAndCache(257, 4805, 22);

        public static string GetString258() => CachedStrings[258] ?? DecodeAndCache(258, 4827, 7);

        public static string GetString259() => CachedStrings[259] ?? DecodeAndCache(259, 4834, 5);

        public static string GetString260() => CachedStrings[260] ?? DecodeAndCache(260, 4839, 23);

        public static string GetString261() => CachedStrings[261] ?? DecodeAndCache(261, 4862, 19);

        public static string GetString262() => CachedStrings[262] ?? DecodeAndCache(262, 4881, 26);

        public static string GetString263() => CachedStrings[263] ?? DecodeAndCache(263, 4907, 23);

        /// <summary>
        /// Three-byte slice 4930 to 4932; 4930 + 3 = 4933.
        /// </summary>
        public static string GetString264() => CachedStrings[264] ?? DecodeAndCache(264, 4930, 3);

        public static string GetString265() => CachedStrings[265] ?? DecodeAndCache(265, 4933, 23);

        public static string GetString266() => CachedStrings[266] ?? DecodeAndCache(266, 4956, 11);

        public static string GetString267() => CachedStrings[267] ?? DecodeAndCache(267, 4967, 8);

        public static string GetString268() => CachedStrings[268] ?? DecodeAndCache(268, 4975, 9);

        public static string GetString269() => CachedStrings[269] ?? DecodeAndCache(269, 4984, 8);

        public static string GetString270() => CachedStrings[270] ?? DecodeAndCache(270, 4992, 8);

        /// <summary>
        /// Bytes 5000 to 5010; 5000 + 11 = 5011.
        /// </summary>
        public static string GetString271() => CachedStrings[271] ?? DecodeAndCache(271, 5000, 11);

        public static string GetString272() => CachedStrings[272] ?? DecodeAndCache(272, 5011, 9);

        public static string GetString273() => CachedStrings[273] ?? DecodeAndCache(273, 5020, 5);

        /// <summary>
        /// Bytes 5025 to 5067; 5025 + 43 = 5068.
        /// </summary>
        public static string GetString274() => CachedStrings[274] ?? DecodeAndCache(274, 5025, 43);

        public static string GetString275() => CachedStrings[275] ?? DecodeAndCache(275, 5068, 35);

        public static string GetString276() => CachedStrings[276] ?? DecodeAndCache(276, 5103, 27);

        public static string GetString277() => CachedStrings[277] ?? DecodeAndCache(277, 5130, 8);

        public static string GetString278() => CachedStrings[278] ?? DecodeAndCache(278, 5138, 7);

        public static string GetString279() => CachedStrings[279] ?? DecodeAndCache(279, 5145, 15);

        public static string GetString280() => CachedStrings[280] ?? DecodeAndCache(280, 5160, 16);

        public static string GetString281() => CachedStrings[281] ?? DecodeAndCache(281, 5176, 17);

        /// <summary>
        /// Bytes 5193 to 5247 (55 bytes); 5193 + 55 = 5248.
        /// </summary>
        public static string GetString282() => CachedStrings[282] ?? DecodeAndCache(282, 5193, 55);

        public static string GetString283() => CachedStrings[283] ?? DecodeAndCache(283, 5248, 17);

        public static string GetString284() => CachedStrings[284] ?? DecodeAndCache(284, 5265, 16);

        public static string GetString285() => CachedStrings[285] ?? DecodeAndCache(285, 5281, 21);

        public static string GetString286() => CachedStrings[286] ?? DecodeAndCache(286, 5302, 24);

        public static string GetString287() => CachedStrings[287] ?? DecodeAndCache(287, 5326, 14);

        public static string GetString288() => CachedStrings[288] ?? DecodeAndCache(288, 5340, 15);

        public static string GetString289() => CachedStrings[289] ?? DecodeAndCache(289, 5355, 22);

        public static string GetString290() => CachedStrings[290] ?? DecodeAndCache(290, 5377, 19);

        public static string GetString291() => CachedStrings[291] ?? DecodeAndCache(291, 5396, 18);

        public static string GetString292() => CachedStrings[292] ?? DecodeAndCache(292, 5414, 18);

        public static string GetString293() => CachedStrings[293] ?? DecodeAndCache(293, 5432, 23);

        public static string GetString294() => CachedStrings[294] ?? DecodeAndCache(294, 5455, 20);

        public static string GetString295() => CachedStrings[295] ?? DecodeAndCache(295, 5475, 23);

        /// <summary>
        /// Bytes 5498 to 5557 (60 bytes); 5498 + 60 = 5558.
        /// </summary>
        public static string GetString296() => CachedStrings[296] ?? DecodeAndCache(296, 5498, 60);

        public static string GetString297() => CachedStrings[297] ?? DecodeAndCache(297, 5558, 19);

        public static string GetString298() => CachedStrings[298] ?? DecodeAndCache(298, 5577, 30);

        public static string GetString299() => CachedStrings[299] ?? DecodeAndCache(299, 5607, 13);

        /// <summary>
        /// Slot 300 reads bytes 5620 to 5628; 5620 + 9 = 5629.
        /// </summary>
        public static string GetString300() => CachedStrings[300] ?? DecodeAndCache(300, 5620, 9);

        public static string GetString301() => CachedStrings[301] ?? DecodeAndCache(301, 5629, 14);

        /// <summary>
        /// Bytes 5643 to 5696; 5643 + 54 = 5697.
        /// </summary>
        public static string GetString302() => CachedStrings[302] ?? DecodeAndCache(302, 5643, 54);

        public static string GetString303() => CachedStrings[303] ?? DecodeAndCache(303, 5697, 12);

        public static string GetString304() => CachedStrings[304] ?? DecodeAndCache(304, 5709, 43);

        public static string GetString305() => CachedStrings[305] ?? DecodeAndCache(305, 5752, 12);

        public static string GetString306() => CachedStrings[306] ?? DecodeAndCache(306, 5764, 16);

        public static string GetString307() => CachedStrings[307] ?? DecodeAndCache(307, 5780, 24);

        /// <summary>
        /// Slots 308, 309 and 310 are the single bytes 5804, 5805 and 5806.
        /// </summary>
        public static string GetString308() => CachedStrings[308] ?? DecodeAndCache(308, 5804, 1);

        public static string GetString309() => CachedStrings[309] ?? DecodeAndCache(309, 5805, 1);

        public static string GetString310() => CachedStrings[310] ?? DecodeAndCache(310, 5806, 1);

        /// <summary>
        /// Bytes 5807 to 5823; 5807 + 17 = 5824.
        /// </summary>
        public static string GetString311() => CachedStrings[311] ?? DecodeAndCache(311, 5807, 17);

        public static string GetString312() => CachedStrings[312] ?? DecodeAndCache(312, 5824, 18);

        public static string GetString313() => CachedStrings[313] ?? DecodeAndCache(313, 5842, 15);

        public static string GetString314() => CachedStrings[314] ?? DecodeAndCache(314, 5857, 10);

        public static string GetString315() => CachedStrings[315] ?? DecodeAndCache(315, 5867, 12);

        public static string GetString316() => CachedStrings[316] ?? DecodeAndCache(316, 5879, 11);

        public static string GetString317() => CachedStrings[317] ?? DecodeAndCache(317, 5890, 10);

        public static string GetString318() => CachedStrings[318] ?? DecodeAndCache(318, 5900, 9);

        /// <summary>
        /// Bytes 5909 to 5953; 5909 + 45 = 5954.
        /// </summary>
        public static string GetString319() => CachedStrings[319] ?? DecodeAndCache(319, 5909, 45);

        public static string GetString320() => CachedStrings[320] ?? DecodeAndCache(320, 5954, 10);

        public static string GetString321() => CachedStrings[321] ?? DecodeAndCache(321, 5964, 19);

        /// <summary>
        /// Bytes 5983 to 6064 (82 bytes), the largest count after slots 13 and 14; 5983 + 82 =
        /// 6065.
        /// </summary>
        public static string GetString322() => CachedStrings[322] ?? DecodeAndCache(322, 5983, 82);

        public static string GetString323() => CachedStrings[323] ?? DecodeAndCache(323, 6065, 21);

        public static string GetString324() => CachedStrings[324] ?? DecodeAndCache(324, 6086, 27);

        public static string GetString325() => CachedStrings[325] ?? DecodeAndCache(325, 6113, 14);

        public static string GetString326() => CachedStrings[326] ?? DecodeAndCache(326, 6127, 22);

        public static string GetString327() => CachedStrings[327] ?? DecodeAndCache(327, 6149, 23);

        public static string GetString328() => CachedStrings[328] ?? DecodeAndCache(328, 6172, 29);

        public static string GetString329() => CachedStrings[329] ?? DecodeAndCache(329, 6201, 15);

        public static string GetString330() => CachedStrings[330] ?? DecodeAndCache(330, 6216, 30);

        public static string GetString331() => CachedStrings[331] ?? DecodeAndCache(331, 6246, 31);

        public static string GetString332() => CachedStrings[332] ?? DecodeAndCache(332, 6277, 35);

        public static string GetString333() => CachedStrings[333] ?? DecodeAndCache(333, 6312, 23);

        public static string GetString334() => CachedStrings[334] ?? DecodeAndCache(334, 6335, 26);

        public static string GetString335() => CachedStrings[335] ?? DecodeAndCache(335, 6361, 31);

        /// <summary>
        /// Bytes 6392 to 6428; 6392 + 37 = 6429.
        /// </summary>
        public static string GetString336() => CachedStrings[336] ?? DecodeAndCache(336, 6392, 37);

        public static string GetString337() => CachedStrings[337] ?? DecodeAndCache(337, 6429, 19);

        public static string GetString338() => CachedStrings[338] ?? DecodeAndCache(338, 6448, 30);

        public static string GetString339() => CachedStrings[339] ?? DecodeAndCache(339, 6478, 31);

        public static string GetString340() => CachedStrings[340] ?? DecodeAndCache(340, 6509, 40);

        public static string GetString341() => CachedStrings[341] ?? DecodeAndCache(341, 6549, 35);

        public static string GetString342() => CachedStrings[342] ?? DecodeAndCache(342, 6584, 35);

        public static string GetString343() => CachedStrings[343] ?? DecodeAndCache(343, 6619, 36);

        /// <summary>
        /// Bytes 6655 to 6699; 6655 + 45 = 6700.
        /// </summary>
        public static string GetString344() => CachedStrings[344] ?? DecodeAndCache(344, 6655, 45);

        public static string GetString345() => CachedStrings[345] ?? DecodeAndCache(345, 6700, 13);

        public static string GetString346() => CachedStrings[346] ?? DecodeAndCache(346, 6713, 20);

        public static string GetString347() => CachedStrings[347] ?? DecodeAndCache(347, 6733, 21);

        public static string GetString348() => CachedStrings[348] ?? DecodeAndCache(348, 6754, 18);

        public static string GetString349() => CachedStrings[349] ?? DecodeAndCache(349, 6772, 23);

        public static string GetString350() => CachedStrings[350] ?? DecodeAndCache(350, 6795, 33);

        public static string GetString351() => CachedStrings[351] ?? DecodeAndCache(351, 6828, 13);

        public static string GetString352() => CachedStrings[352] ?? DecodeAndCache(352, 6841, 17);

        public static string GetString353() => CachedStrings[353] ?? DecodeAndCache(353, 6858, 39);

        public static string GetString354() => CachedStrings[354] ?? DecodeAndCache(354, 6897, 35);

        public static string GetString355() => CachedStrings[355] ?? DecodeAndCache(355, 6932, 28);

        /// <summary>
        /// Bytes 6960 to 7012 (53 bytes); 6960 + 53 = 7013.
        /// </summary>
        public static string GetString356() => CachedStrings[356] ?? DecodeAndCache(356, 6960, 53);

        public static string GetString357() => CachedStrings[357] ?? DecodeAndCache(357, 7013, 34);

        public static string GetString358() => CachedStrings[358] ?? DecodeAndCache(358, 7047, 10);

        public static string GetString359() => CachedStrings[359] ?? DecodeAndCache(359, 7057, 14);

        public static string GetString360() => CachedStrings[360] ?? DecodeAndCache(360, 7071, 16);

        public static string GetString361() => CachedStrings[361] ?? DecodeAndCache(361, 7087, 17);

        /// <summary>
        /// Bytes 7104 to 7115; 7104 + 12 = 7116.
        /// </summary>
        public static string GetString362() => CachedStrings[362] ?? DecodeAndCache(362, 7104, 12);

        /// <summary>
        /// The final one-byte slice at 7116 ends the chain at 7117 = 7116 + 1, the minimum length
        /// of EncodedData. Another entry would take slot 364 at offset 7117, and both arrays would
        /// then have to be at least one element larger.
        /// </summary>
        public static string GetString363() => CachedStrings[363] ?? DecodeAndCache(363, 7116, 1);
    }
}
