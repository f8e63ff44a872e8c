namespace GrapeCity.PDF.Font
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// Adobe's character collections: the CID of a Unicode character in each, and the fonts
    /// that cover them.
    /// </summary>
    public partial class AdobeCmap
	{
        /// <summary>
        /// The character collections; a font may hold several.
        /// </summary>
        [Flags]
        public enum OrderingType
        {
            Ascii = 0x01,
            Japan1 = 0x02,
            GB1 = 0x04,
            CNS1 = 0x08,
            Korea1 = 0x10,
            Mask_CJK = Japan1 | GB1 | CNS1 | Korea1,
            // The collection only borrows the character (a Latin letter in a CJK font).
            Mask_Substitute = 0x100,
        }

        static Object s_Sync = new Object();
        static AdobeCmapBase s_Korea1;

        // The fonts that Windows ships for each collection, then one that covers all four.
        static readonly string[] s_Japan1Fonts = { "MS Gothic", "MS UI Gothic", "Meiryo", "Yu Gothic" };
        static readonly string[] s_GB1Fonts = { "SimSun", "Microsoft YaHei" };
        static readonly string[] s_CNS1Fonts = { "MingLiU", "PMingLiU", "Microsoft JhengHei" };
        static readonly string[] s_Korea1Fonts = { "Gulim", "Malgun Gothic", "Batang" };
        const string c_AllCJKFont = "WenQuanYi Zen Hei";

        /// <summary>
        /// The CID of a Unicode code in the collection, 0 where it has none; for Ascii the code.
        /// </summary>
        public static int GetCode(UInt16 code, OrderingType type)
        {
            if ((type & OrderingType.Ascii) != 0)
                return code;
            // Only Korea1 has a table class; its data, like the other three, is not shipped.
            if ((type & OrderingType.Korea1) != 0)
            {
                lock (s_Sync)
                {
                    if (s_Korea1 == null)
                        s_Korea1 = new AdobeCmapKorea1();
                }
                return s_Korea1.GetCode(code);
            }
            return 0;
        }

        /// <summary>
        /// substitute false: the collections of the character's script, 0 for other scripts.
        /// substitute true: the collections that map the code, with Mask_Substitute, or 0.
        /// </summary>
        public static OrderingType CheckOrderingType(uint code, bool substitute)
        {
            OrderingType ret = 0;
            if (substitute)
            {
                foreach (OrderingType type in new OrderingType[] { OrderingType.Japan1, OrderingType.GB1, OrderingType.CNS1, OrderingType.Korea1 })
                {
                    if (code < 0x10000 && GetCode((UInt16)code, type) != 0)
                        ret |= type;
                }
                return ret == 0 ? ret : ret | OrderingType.Mask_Substitute;
            }

            if ((0x3040 <= code && code <= 0x30ff) || (0x31f0 <= code && code <= 0x31ff) || (0xff66 <= code && code <= 0xff9f))
                ret = OrderingType.Japan1;      // Hiragana, Katakana
            else if ((0x1100 <= code && code <= 0x11ff) || (0x3130 <= code && code <= 0x318f) || (0xac00 <= code && code <= 0xd7af))
                ret = OrderingType.Korea1;      // Hangul
            else if ((0x3100 <= code && code <= 0x312f) || (0x31a0 <= code && code <= 0x31bf))
                ret = OrderingType.CNS1;        // Bopomofo
            else if ((0x3400 <= code && code <= 0x4dbf) || (0x4e00 <= code && code <= 0x9fff)
                || (0xf900 <= code && code <= 0xfaff) || (0x20000 <= code && code <= 0x3ffff))
                ret = OrderingType.Mask_CJK;    // CJK ideographs
            return ret;
        }

        /// <summary>
        /// The first installed font for the collections, or null.
        /// </summary>
        public static string GetFontName(OrderingType type)
        {
            if ((type & OrderingType.Mask_CJK) == 0)
                return null;
            ArrayList names = new ArrayList();
            if ((type & OrderingType.Japan1) != 0) names.AddRange(s_Japan1Fonts);
            if ((type & OrderingType.GB1) != 0) names.AddRange(s_GB1Fonts);
            if ((type & OrderingType.CNS1) != 0) names.AddRange(s_CNS1Fonts);
            if ((type & OrderingType.Korea1) != 0) names.AddRange(s_Korea1Fonts);
            names.Add(c_AllCJKFont);
            foreach (string name in names)
            {
                if (FontReader.GetFilename(name) != null)
                    return name;
            }
            return null;
        }

        /// <summary>
        /// A collection's table: the deriving class's c_MapData, in Adobe's CMap lines
        /// ("&lt;4e00&gt; &lt;4e05&gt; 1200" for a range, "&lt;4e10&gt; 1300" for one code), read once.
        /// </summary>
        internal abstract class AdobeCmapBase
        {
            // The ranges, looked up as a cmap's groups: start, end and the CID of start.
            private CmapTable m_Table = new CmapTable();

            protected AdobeCmapBase()
            {
                FieldInfo fi = GetType().GetField("c_MapData", BindingFlags.Public | BindingFlags.Static);
                string data = (fi == null ? "" : (string)fi.GetValue(null));
                ArrayList starts = new ArrayList(), ends = new ArrayList(), cids = new ArrayList();
                foreach (string line in data.Split('\n'))
                {
                    string[] items = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (items.Length < 2 || !items[0].StartsWith("<"))
                        continue;
                    uint start = uint.Parse(items[0].Trim('<', '>'), NumberStyles.HexNumber);
                    starts.Add(start);
                    ends.Add(items.Length > 2 ? uint.Parse(items[1].Trim('<', '>'), NumberStyles.HexNumber) : start);
                    cids.Add(int.Parse(items[items.Length - 1]));
                }
                m_Table.m_Starts = (uint[])starts.ToArray(typeof(uint));
                m_Table.m_Ends = (uint[])ends.ToArray(typeof(uint));
                m_Table.m_Deltas = (int[])cids.ToArray(typeof(int));
                Array.Sort((uint[])m_Table.m_Starts.Clone(), m_Table.m_Ends);
                Array.Sort(m_Table.m_Starts, m_Table.m_Deltas);
            }

            /// <summary>
            /// The CID of the code, 0 where no line maps it.
            /// </summary>
            internal int GetCode(UInt16 code)
            {
                return Math.Max(0, m_Table.GetGlyphIndex(code));
            }
        }

        internal partial class AdobeCmapKorea1 : AdobeCmapBase
	    {
	        /// <summary>
	        /// The CMap data.
	        /// </summary>
	        public const string c_MapData = "";
	    }
	}
}
