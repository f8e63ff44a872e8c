/*
 * Turns text into PDF text-showing operators and builds the font objects those operators refer to.
 * SetUseText walks each code point, finds a font among the base font's link fonts (or a fallback
 * picked by CJK ordering) that has a glyph, caches that choice, and emits font switches plus
 * literal or hex-coded strings. Each FontObject records the characters it served in m_UseChars.
 * LoadFontData must run before lookups, SetFontData then wires the descriptor, ToUnicode and
 * CIDFontType2 objects into the collection, and Commit finally fills encodings, widths and the
 * used-character arrays. Link-font names come from a process-wide table built once from the
 * Windows SystemLink registry key.
 */
namespace GrapeCity.PDF.Objects
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using Microsoft.Win32;
    using GrapeCity.PDF.Font;
    using OrderingType = GrapeCity.PDF.Font.AdobeCmap.OrderingType;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FontObject : PDFObject
	{
        /// <summary>
        /// Guards the one-time build of the static s_LinkFontNames table and the lookups in it,
        /// which all FontObject instances share.
        /// </summary>
        static Object s_LinkFontNamesSync = new Object();

		/// <summary>
		/// ToUnicode stream for an embedded Type0 font; it keeps the reader and, after Commit, the
		/// sorted used code points and their parallel codes.
		/// </summary>
		public class ToUnicodeObject : StreamObject
		{
			#region Constructor
			internal ToUnicodeObject()
			{
			}
			internal ToUnicodeObject(
				FontReader fontReader,
				string fontName)
			{
				m_FontReader = fontReader;
				m_FontName = fontName;
				this.Dictionary = new DictionaryObject();
				this.Dictionary["Length"] = 0;
			}
			#endregion

			#region ToString
			override public string ToString()
			{
				return base.ToString() + "(ToUnicode)";
			}
			#endregion

			#region Commit
			/// <summary>
			/// The two arrays are parallel: useChars[i] is a code point and glyphIdxs[i] the code
			/// it was written with in the content stream.
			/// </summary>
			internal void Commit(UInt32[] useChars, int[] glyphIdxs)
			{
				m_useChars = useChars;
				m_glyphIdxs = glyphIdxs;
			}
			#endregion

			#region Member
			internal FontReader m_FontReader;
			protected String m_FontName;
			protected UInt32[] m_useChars;
			protected int[] m_glyphIdxs;
			#endregion
		}
		/*------------------------------------------------------------------------*/
		public class CIDFontType2Object : PDFObject
		{
			#region Constructor
			internal CIDFontType2Object()
			{
			}
			/// <summary>
			/// The descriptor is added to the collection here, before this object, which
			/// SetFontData adds later; embedding picks the subclass that also carries the FontFile2
			/// stream and compacts codes.
			/// </summary>
			internal CIDFontType2Object(
				FontReader fontReader,
				PDFObjectCollection objs,
				bool embed)
			{
				m_FontReader = fontReader;

				m_FontDescriptor =
                    embed ? new FontEmbedDescriptorObject(fontReader, objs) : new FontDescriptorObject(fontReader);
				objs.Add(m_FontDescriptor);

				DictionaryObject cidSystemInfo = new DictionaryObject();
				cidSystemInfo["Registry"] = new StringObject("Adobe");
				// FontObject.Commit replaces this Ordering through SetOrdering before the font is
				// written.
				cidSystemInfo["Ordering"] = new StringObject("UCS2");
				cidSystemInfo["Supplement"] = 0;

				this.Dictionary = new DictionaryObject();
                this.Dictionary["Type"] = "/Font";
                this.Dictionary["Subtype"] = "/CIDFontType2";
				this.Dictionary["BaseFont"] = "/" + m_FontReader.AsciiName;
				this.Dictionary["CIDSystemInfo"] = cidSystemInfo;
				// DW is the widest advance scaled to 1000 units per em, e.g. advanceWidthMax 2048
				// with unitsPerEm 2048 gives 1000; Commit reads it back as an int and leaves
				// widths equal to it out of W.
				this.Dictionary["DW"] = m_FontReader.hhea.advanceWidthMax * 1000 / m_FontReader.head.unitsPerEm;

				this.Dictionary["FontDescriptor"] = new ReferenceObject(m_FontDescriptor);
			}
			#endregion

			#region ToString
			override public string ToString()
			{
				return base.ToString() + "(CIDFontType2)";
			}
			#endregion

            /// <summary>
            /// Requires the CIDSystemInfo dictionary set by the parameterized constructor; the
            /// parameterless one leaves Dictionary unset.
            /// </summary>
            public void SetOrdering(String ordering)
            {
                ((DictionaryObject)Dictionary["CIDSystemInfo"])["Ordering"] = new StringObject(ordering);
            }

			#region Commit
			/// <summary>
			/// Builds W as one flat string of code[width] pairs, e.g. "2[500]3[600]", listing only
			/// glyphs whose scaled width differs from DW and skipping characters with no width. For
			/// CJK orderings the code is the character's CMap code for that ordering; otherwise it
			/// is the value in glyphIdxs, which for embedded fonts is the compact code handed out
			/// by the descriptor.
			/// </summary>
			internal void Commit(UInt32[] useChars, int[] glyphIdxs, AdobeCmap.OrderingType type)
			{
				int dw = (int)this.Dictionary["DW"];
				HmtxTable hmtx = m_FontReader.hmtx;
                CmapTable cmap = m_FontReader.cmap;
                int unitsPer = m_FontReader.head.unitsPerEm;

				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append('[');
				for(int i = 0; i < useChars.Length; i ++)
				{
                    int glyphIndex = cmap.GetGlyphIndex(useChars[i]);
					int width = hmtx.GetWidth(glyphIndex);
					if(width == -1)
						continue;

					// Integer scaling truncates: 1229 at 2048 units per em becomes 600.
					width = width * 1000 / unitsPer;
					if (width == dw)
						continue;
                    if ((type & AdobeCmap.OrderingType.Mask_CJK) != 0)
                        sb.AppendFormat("{0}[{1}]", AdobeCmap.GetCode((UInt16)useChars[i],type), width);
                    else
                        sb.AppendFormat("{0}[{1}]", glyphIdxs[i], width);
				}
				sb.Append(']');
				// A bare "[]" has length 2, so W is omitted when every width equals DW.
				if(sb.Length > 2)
					this.Dictionary["W"] = sb.ToString();
				// Passes the arrays on so an embedded descriptor can hand them to its font-file
				// stream; the plain descriptor ignores them.
				m_FontDescriptor.Commit(useChars, glyphIdxs);
			}
			#endregion

			#region GetGlyphIndex
			public int GetGlyphIndex(
				uint c,
				out int gidx
				)
			{
				return m_FontDescriptor.GetGlyphIndex(c, out gidx);
			}
			#endregion

			#region Property
			public FontDescriptorObject FontDescriptor
			{
				get{return m_FontDescriptor;}
			}
			#endregion

			#region Member
			protected FontDescriptorObject m_FontDescriptor;
			internal FontReader m_FontReader;
			#endregion
		}
		/*------------------------------------------------------------------------*/
		public class FontDescriptorObject : PDFObject
		{
			#region Constructor
			internal FontDescriptorObject()
			{
			}
			/// <summary>
			/// Scales metrics from font units to the 1000-unit glyph space; e.g. ascent 1854 at
			/// 2048 units per em gives 905.
			/// </summary>
			internal FontDescriptorObject(
				FontReader fontReader)
			{
				m_FontReader = fontReader;

				int unitsPer = m_FontReader.head.unitsPerEm;
				HeadTable head = m_FontReader.head;

				this.Dictionary = new DictionaryObject();
                this.Dictionary["Type"] = "/FontDescriptor";
				this.Dictionary["FontName"] = "/" + m_FontReader.AsciiName;
				this.Dictionary["Ascent"] = m_FontReader.hhea.ascent * 1000 / unitsPer;
                // CapHeight, ItalicAngle and StemV are fixed here and not read from the font.
                this.Dictionary["CapHeight"] = 500;
                this.Dictionary["Descent"] = m_FontReader.hhea.descent * 1000 / unitsPer;
                // 32 is the PDF Nonsymbolic flag bit; the embedding subclass overwrites it with 4,
                // the Symbolic bit.
                this.Dictionary["Flags"] = 32;
				this.Dictionary["FontBBox"] =
					new ArrayObject(
					head.xMin * 1000 / unitsPer,
					head.yMin * 1000 / unitsPer,
					head.xMax * 1000 / unitsPer,
					head.yMax * 1000 / unitsPer);
				this.Dictionary["ItalicAngle"] = 0;
				this.Dictionary["StemV"] = 0;
			}
			#endregion

			#region ToString
			override public string ToString()
			{
				return base.ToString() + "(FontDescriptor)";
			}
			#endregion

			#region Commit
			public virtual void Commit(UInt32[] useChars, int[] glyphIdxs)
			{
			}
			#endregion

			#region GetGlyphIndex
			/// <summary>
			/// This public lookup never applies the private-use check; only callers passing chkEudc
			/// true reject U+E000 to U+F8FF.
			/// </summary>
			public virtual int GetGlyphIndex(
				uint c,
				out int gidx)
			{
				return GetGlyphIndex(c, false, out gidx);
			}
			protected int GetGlyphIndex(
				uint c,
				bool chkEudc,
				out int gidx
				)
			{
				// gidx stays -1 whenever the method returns -1, including the private-use early
				// exit.
				gidx = -1;

				// #46223 don't optimize EUDC characters.
				if(chkEudc && 0xe000 <= c && c <= 0xf8ff) return -1;

				gidx = m_FontReader.cmap.GetGlyphIndex(c);
				// Missing cmap entries fail here; after that, a glyph whose loca offsets for gidx
				// and gidx+1 are equal has no outline and counts as missing, except U+0020, U+3000
				// and U+2000 to U+200A, e.g. offsets 1200 and 1200 give -1. The result is the
				// glyph index itself.
				if(gidx == -1)
					return -1;
				// #57470　スペース系文字はグリフが無いため外す
				if(c != 0x20 && c != 0x3000 && (c < 0x2000 || 0x200a < c))
					if(m_FontReader.loca.glyphDataOffset(gidx + 1) - m_FontReader.loca.glyphDataOffset(gidx) == 0)
						gidx = -1;

				return gidx;
			}
			#endregion

			#region Member
			internal FontReader m_FontReader;
			#endregion
		}
		/*------------------------------------------------------------------------*/
		public class FontEmbedDescriptorObject : FontDescriptorObject
		{
			#region Constructor
			/// <summary>
			/// Below PDF 1.5 the descriptor keeps real glyph indices; from 1.5 on it hands out
			/// compact codes. The font-file stream is added to the collection and referenced as
			/// FontFile2.
			/// </summary>
			internal FontEmbedDescriptorObject(
				FontReader fontReader,
				PDFObjectCollection	objs)
				: base(fontReader)
			{
				m_DontOptimize = (objs.VersionNumber < 1.5);
				m_FontFile = new FontFileObject(m_FontReader, m_DontOptimize);
				// 添え字が0, 1はnotdef用なので、それ以外のGIDの番号から無駄に使われているとこ除く
				m_UseChars = new Hashtable();

				objs.Add(m_FontFile);
				// 決め打ち
				this.Dictionary["Flags"] = 4;
				this.Dictionary["FontFile2"] = new ReferenceObject(m_FontFile);
			}
			#endregion

			#region Commit
			public override void Commit(UInt32[] useChars, int[] glyphIdxs)
			{
				m_FontFile.Commit(useChars, glyphIdxs);
			}
			#endregion

			#region GetGlyphIndex
			/// <summary>
			/// Each new character with a glyph receives the next code from 2 upward in first-use
			/// order, e.g. the first is 2 and the second 3; repeats return their stored code.
			/// Misses are not stored. gidx is the real glyph index only on a character's first
			/// call; a repeat returns with gidx -1.
			/// </summary>
			public override int GetGlyphIndex(
				uint c,
				out int gidx
				)
			{
				gidx = -1;

				if (m_DontOptimize)
                    return base.GetGlyphIndex(c, out gidx);

				Object obj = m_UseChars[c];
				if (obj == null) {
                    int index = base.GetGlyphIndex(c, false, out gidx);
                    if (index == -1)
                        return index;

                    // Count + 2 taken before adding gives 2 for an empty table.
                    obj = m_UseChars.Count + 2;
					m_UseChars.Add(c, obj);
				}
				return (int)obj;
			}
			#endregion

			#region Member
			protected FontFileObject m_FontFile;
			protected Hashtable m_UseChars;
			protected bool m_DontOptimize;
			#endregion
		}
		/*------------------------------------------------------------------------*/
		public class FontFileObject : StreamObject
		{
			#region Constructor
			internal FontFileObject()
			{
			}
			/// <summary>
			/// dontOptimize mirrors the descriptor's pre-1.5 mode, in which codes are real glyph
			/// indices.
			/// </summary>
			internal FontFileObject(
				FontReader fontReader,
				bool dontOptimize)
			{
				m_FontReader = fontReader;
				m_DontOptimize = dontOptimize;
			}
			#endregion

			#region ToString
			override public string ToString()
			{
				return base.ToString() + "(FontFile2)";
			}
			#endregion

			#region Commit
			public void Commit(UInt32[] useChars, int[] glyphIdxs)
			{
				m_useChars = useChars;
				m_glyphIdxs = glyphIdxs;
			}
			#endregion

			#region Member
			internal FontReader m_FontReader;
			protected UInt32[] m_useChars;
			protected int[] m_glyphIdxs;
			protected bool m_DontOptimize;
			#endregion
		}
		/* フォントクラス ---------------------------------------------------------------------*/
		#region Constructor
		internal FontObject()
		{
		}

		/// <summary>
		/// The resource name is "F" plus the number, e.g. 3 gives "F3". A name containing ":EUDC"
		/// reuses the parent's reader and so needs a non-null parentFont; other fonts open their
		/// own reader, passing the parent's when there is one.
		/// </summary>
		internal FontObject(
			int no,
			string fontName,
			PDFObjectCollection objs,
			bool embed,
			FontObject parentFont)
		{
			m_PDFObjectCollection = objs;
			m_Embed = embed;

			m_Name = "F" + no;
			m_FontName = fontName;

			m_UseChars = new Hashtable();
			m_UseFonts = new Hashtable();
            if (fontName.IndexOf(":EUDC") != -1) {  // #46359
                m_FontReader = parentFont.m_FontReader;
                return;
            }
            m_FontReader = new FontReader(m_FontName, (parentFont == null ? null : parentFont.m_FontReader));
		}

        /// <summary>
        /// Creates a second resource entry over the same font: name, embedding and reader come from
        /// parentFont, while the used-character and font caches start empty.
        /// </summary>
        internal FontObject(
            string name,
            PDFObjectCollection objs,
            FontObject parentFont)
        {
            m_PDFObjectCollection = objs;
            m_Embed = parentFont.m_Embed;

            m_Name = name;
            m_FontName = parentFont.m_FontName;

            m_UseChars = new Hashtable();
            m_UseFonts = new Hashtable();

            m_FontReader = parentFont.m_FontReader;
        }
		#endregion

		#region Dispose

		override public void Dispose()
		{
			m_FontReader.Dispose();
		}
		#endregion

		#region ToString
		override public string ToString()
		{
			return base.ToString() + "(Font)";
		}
		#endregion

		#region LoadFontData
		/// <summary>
		/// Runs once per instance; later calls return at once, so an embed request after the first
		/// load has no effect. It must precede GetGlyphIndex, SetFontData and Commit, which use the
		/// CIDFontType2 object built here.
		/// </summary>
		public void LoadFontData(
			bool embed
			)
		{
			if(m_LoadDataLock)
				return;
			m_LoadDataLock = true;

			m_Embed = m_Embed || embed;

            m_FontReader.Load();
			// Baseline and descent in 1000ths of the font size; e.g. ascent 1802 at 2048 units
			// gives 879.
			m_BaseLine = m_FontReader.hhea.ascent * 1000 / m_FontReader.head.unitsPerEm;
			m_Descent = m_FontReader.hhea.descent * 1000 / m_FontReader.head.unitsPerEm;
			m_CIDFontType2 = new CIDFontType2Object(
				m_FontReader,
				m_PDFObjectCollection,
				m_Embed);
			// Fonts start as CID fonts; SetUseText may switch one to a simple TrueType font after
			// this call and before SetFontData.
			m_StandardFont = false;

			this.Dictionary = new DictionaryObject();
        }
		#endregion

		#region SetFontData
		/// <summary>
		/// Runs once. A standard font gets an inline descriptor; otherwise the ToUnicode stream
		/// (when embedded) and the CIDFontType2 object are added to the collection and referenced,
		/// so m_StandardFont must be final before the first call.
		/// </summary>
		public void SetFontData()
		{
			if(m_SetDataLock)
				return;
			m_SetDataLock = true;

			if(m_StandardFont)
				this.Dictionary["FontDescriptor"] =
					new FontDescriptorObject(m_FontReader);
			else
			{
				if(m_Embed)
				{
					this.Dictionary["Encoding"] = "/Identity-H";
					m_ToUnicode = new ToUnicodeObject(m_FontReader, this.Name);
					m_PDFObjectCollection.Add(m_ToUnicode);
					this.Dictionary["ToUnicode"] = new ReferenceObject(m_ToUnicode);
				}

				m_PDFObjectCollection.Add(m_CIDFontType2);
                this.Dictionary["DescendantFonts"] = new ArrayObject(new ReferenceObject(m_CIDFontType2));
			}
		}
		#endregion

		#region Commit
		/// <summary>
		/// Fills the Type0 or TrueType dictionary from what SetUseText recorded; call it after all
		/// text is placed, since it narrows CurrentOrdering and removes duplicate codes from
		/// m_UseChars.
		/// </summary>
		override public void Commit()
		{
			if(m_UseChars == null)
				return;
			this.Dictionary["Type"] = "/Font";
            this.Dictionary["Subtype"] = (m_StandardFont ? "/TrueType" : "/Type0");
			this.Dictionary["Name"] = "/" + m_Name;
            this.Dictionary["BaseFont"] = "/" + m_FontReader.AsciiName;

			if(!m_Embed)
			{
				// Without embedding, the first matching ordering bit picks the predefined CMap and
				// narrows CurrentOrdering to that single ordering, in the order Japan1, GB1, CNS1,
				// Korea1.
				if((this.CurrentOrdering & AdobeCmap.OrderingType.Japan1) != 0)
				{
                    this.Dictionary["Encoding"] = "/UniJIS-UCS2-H";
					this.CurrentOrdering = AdobeCmap.OrderingType.Japan1;
				}
				else if((this.CurrentOrdering & AdobeCmap.OrderingType.GB1) != 0)
				{
                    this.Dictionary["Encoding"] = "/UniGB-UCS2-H";
					this.CurrentOrdering = AdobeCmap.OrderingType.GB1;
				}
				else if((this.CurrentOrdering & AdobeCmap.OrderingType.CNS1) != 0)
				{
                    this.Dictionary["Encoding"] = "/UniCNS-UCS2-H";
					this.CurrentOrdering = AdobeCmap.OrderingType.CNS1;
				}
				else if((this.CurrentOrdering & AdobeCmap.OrderingType.Korea1) != 0)
				{
                    this.Dictionary["Encoding"] = "/UniKS-UCS2-H";
					this.CurrentOrdering = AdobeCmap.OrderingType.Korea1;
				}
				else
				{
                    // With no CJK ordering bit set, e.g. only the Ascii bit, the font uses
                    // WinAnsiEncoding.
                    this.Dictionary["Encoding"] = "/WinAnsiEncoding";
				}
			}

			if(m_StandardFont)
			{
				// Starting from the extremes lets the first byte set both bounds; code points are
				// taken as UTF-16 chars and encoded with code page 1252.
				char minChar = (char)255;
				char maxChar = (char)0;
				string chs = "";
				foreach(uint c in m_UseChars.Keys)
					chs = chs + (char)c;

				byte[] bs = System.Text.Encoding.GetEncoding(1252).GetBytes(chs);
				foreach(byte c in bs){
					if(c < minChar) minChar = (char)c;
					if(c > maxChar) maxChar = (char)c;
				}
				// E.g. used 'A' and 'C' give FirstChar 65, LastChar 67 and three widths, 'B'
				// included.
				this.Dictionary["FirstChar"] = (int)minChar;
				this.Dictionary["LastChar"] = (int)maxChar;

				object[] widths = new object[maxChar - minChar + 1];
				HmtxTable hmtx = m_FontReader.hmtx;
				CmapTable cmap = m_FontReader.cmap;
				int unitsPer = m_FontReader.head.unitsPerEm;

                int maxWidth = m_FontReader.hhea.advanceWidthMax * 1000 / m_FontReader.head.unitsPerEm;

				int ri=0;
				for(char c = minChar; c <= maxChar; c ++)
                {
                    // Each byte is decoded back through 1252 to find its character and then its
                    // glyph; a character with no width gets the widest advance.
                    int width = hmtx.GetWidth(cmap.GetGlyphIndex(System.Text.Encoding.GetEncoding(1252).GetString(new byte[1]{(byte)c})[0]));
					if(width == -1)
						width = maxWidth;
					else
						width = width * 1000 / unitsPer;
					widths[ri++] = width;
				}
				this.Dictionary["Widths"] = widths;
			}
			else
			{
				// Embedded fonts address glyphs by code, so their Ordering is Identity; otherwise
				// the ordering value's name is used, already narrowed to one value above.
				if (m_Embed)
                    m_CIDFontType2.SetOrdering("Identity");
                else
                    m_CIDFontType2.SetOrdering(CurrentOrdering.ToString());
                
                // 重複コード削除...
                Hashtable ht = new Hashtable();
                // Keys whose stored code (upper 16 bits) repeats another key's are collapsed: the
                // key enumerated later stays and the earlier one is removed, so each code maps to
                // one character. The key list is copied because m_UseChars changes inside the
                // loop.
                foreach(uint key in new ArrayList(m_UseChars.Keys)) {
                    int val = (int)((uint)m_UseChars[key] >> 16);
                    object o = ht[val];
                    if (o != null) {
                        m_UseChars.Remove(o);
                        ht[val] = key;
                    } else {
                        ht.Add(val, key);
                    }
                }

                // ソート
                ArrayList sortCodes = new ArrayList(m_UseChars.Keys);
				// Ascending code-point order fixes the order of both arrays and of the W entries.
				sortCodes.Sort();

				uint[] keys = (uint[])sortCodes.ToArray(typeof(UInt32));

				// glyphIdxs[i] is the stored code for keys[i], e.g. a packed 0x00021234 gives 2.
				int[] glyphIdxs = new int[keys.Length];

                int index = 0;
				foreach(uint key in keys)
					glyphIdxs[index++] = (int)((uint)m_UseChars[key] >> 16);

				// Only embedded fonts have a ToUnicode stream, created by SetFontData.
				if(m_Embed)
					m_ToUnicode.Commit(keys, glyphIdxs);
				// An embedded font's codes are its CIDs (Identity), whatever its ordering.
				m_CIDFontType2.Commit(keys, glyphIdxs, m_Embed ? (OrderingType)0 : CurrentOrdering);
			}
		}
		#endregion

		#region Property
		public String Name
		{
			get{return m_Name;}
		}

		public String FontName
		{
			get{return m_FontName;}
		}

		public  int BaseLine
		{
			get{return m_BaseLine;}
		}
		public int Descent
		{
			get{return m_Descent;}
		}

		internal FontReader FontReader
		{
			get{return m_FontReader;}
		}

		public bool IsStandardFont
		{
			get{return m_StandardFont;}
		}

		public bool Embed
		{
			get{return m_Embed;}
		}
		#endregion

		#region GetGlyphIndex
		/// <summary>
		/// Caches each found character as (code &lt;&lt; 16) | glyph index, e.g. code 2 and glyph
		/// 0x1234 store 0x00021234, so repeats skip the descriptor and still get the glyph index.
		/// Misses are not cached. The returned code is the glyph index unless the embedded
		/// descriptor compacts codes.
		/// </summary>
		public int GetGlyphIndex(
			uint c,
			out int gidx)
		{
			gidx = -1;

            int fontno = -1;

            Object ret = m_UseChars[c];
			if(ret == null){
				fontno = m_CIDFontType2.GetGlyphIndex(c, out gidx);
				if(fontno != -1)
					m_UseChars.Add(c, (uint)((fontno << 16) | gidx));
			}else{
				fontno = (int)((uint)ret >> 16);
				gidx = (int)(uint)ret & 0xffff;
			}
			return fontno;
		}
		#endregion

		#region SetUseText
		/// <summary>
		/// Drops carriage returns and splits on line feeds; each line's operators except the last
		/// are followed by " 1 TL T*" to set the leading to 1 and move to the next line. The
		/// reported width is the widest line's.
		/// </summary>
		internal string SetUseTextMultiLine(
			String text,
			ResourcesObject res,
			out int width)
		{
			width = 0;

			int tmpWidth;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			string ret = "";
			string pdfText = text.Replace("\r", "");
			foreach(string s in pdfText.Split('\n'))
			{
				tmpWidth = 0;
				if(ret != "")
					sb.Append(ret + " 1 TL T*\n");

				ret = SetUseText(s, res, out tmpWidth);
				if(width < tmpWidth)
					width = tmpWidth;
			}
			sb.Append(ret);

			return sb.ToString();
		}
        
		/// <summary>
		/// Returns operators that select fonts with " 1 Tf" and show the text, switching whenever
		/// the chosen font changes, and reports the summed advance in 1000ths of the font size.
		/// </summary>
		internal String SetUseText(
			String text,
			ResourcesObject res,
			out int width)
		{
			text = text.Replace("\\", "¥"); // #63434

			width = 0;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			FontObject beforeFont = null;
			FontObject preFont = null;
            ArrayList linkFonts = new ArrayList();
			linkFonts.AddRange(GetLinkFonts(res.ResourceManager));

			// utf32 holds a pending high surrogate or the code point being handled; 0 means
			// nothing is pending.
			uint utf32 = 0;
			foreach(char c in text.ToCharArray())
			{
				// Control characters are dropped without clearing a pending high surrogate.
				if(c < 0x20)
					continue;

				// #78278
				if(0xD800 <= utf32 && utf32 <= 0xDBFF)
					utf32 = (0xDC00 <= c && c <= 0xDFFF) ? (uint)((utf32 - 0xD800) * 0x400 + (c - 0xDC00) + 0x10000) : 0;	// #65374

				// A pending high surrogate was combined above, e.g. D83D then DE00 gives 0x3D *
				// 0x400 + 0x200 + 0x10000 = 0x1F600; a following char that is not a low surrogate
				// clears it, so the orphan is dropped and this char is handled alone.
				if(utf32 == 0)
					utf32 = c;
				// A high surrogate just stored waits here for the next char.
				if(utf32 < 0xD800 || utf32 > 0xDBFF)
				{
					// m_UseFonts remembers which font served each code point, so later occurrences
					// go straight to that font's cache.
					preFont = (FontObject)m_UseFonts[utf32];
					int gidx = -1, fontno = (preFont == null ? -1 : preFont.GetGlyphIndex(utf32, out gidx));
					if(fontno == -1)
					for(int i = 0; i < linkFonts.Count; i ++)
					{
						FontObject f = (FontObject)linkFonts[i];
						// Candidates are loaded with this font's embed flag; an already loaded
						// font keeps its first setting.
						f.LoadFontData(m_Embed);
						fontno = f.GetGlyphIndex(utf32, out gidx);
						if(fontno == -1)
							continue;

						// An embedded font needs no encoding check and is used as found.
						if(f.m_Embed)
						{
							f.SetFontData();
							m_UseFonts.Add(utf32, f);
                            preFont = f;
							break;
						}

						OrderingType tmpType = 0;
						bool hasEncoding = false, encUseChars = false;
						// Picks an ordering from the first of the font's CJK or 1252 code pages
						// that can encode the character: the bytes must not be a lone '?' for a
						// character other than '?', and for 1252 they must decode back to the same
						// character. Characters beyond the BMP get no encoding.
						foreach(int cp in f.m_FontReader.CodePage)
						{
							if(!hasEncoding && utf32 < 0x10000 &&
								(cp == 932 || cp == 936 || cp == 949 || cp == 950 || cp == 1252))
							{
								byte[] bs = System.Text.Encoding.GetEncoding(cp).GetBytes(new String((char)utf32, 1));
								if(!(bs.Length == 1 && bs[0] == '?' && bs[0] != c))
								{
									switch(cp){
										case 932: tmpType = OrderingType.Japan1; break;
										case 936: tmpType = OrderingType.GB1; break;
										case 949: tmpType = OrderingType.Korea1; break;
										case 950: tmpType = OrderingType.CNS1; break;
										case 1252:
											if(System.Text.Encoding.GetEncoding(cp).GetString(bs)[0] != (ushort)utf32)
												continue;
											tmpType = OrderingType.Ascii;
											break;
										default: continue;
									}
									// If that ordering's CMap has no code for the character, the
									// ordering is dropped, f's cached entry for it is removed and
									// the next code page is tried.
									if(tmpType != 0 && AdobeCmap.GetCode(c, tmpType) == 0){	// #60025
										tmpType = 0;
										f.m_UseChars.Remove(utf32);
										continue;
									}

									hasEncoding = true;
								}
							}
							// encUseChars marks a font with any CJK code page, even one that
							// failed to encode this character.
							if(cp == 932 || cp == 936 || cp == 949 || cp == 950)
								encUseChars = true;
						}

						// A CJK-capable font that matched only through 1252 is checked again; if
						// no ordering is found the character counts as unencodable.
						if(encUseChars && tmpType == OrderingType.Ascii){
							if((tmpType = AdobeCmap.CheckOrderingType(utf32, true)) == 0)
								hasEncoding = false;
						}

						// Without an encoding the glyph must come from an embedded copy of the
						// same font: if such a copy is already listed this font is skipped,
						// otherwise one is fetched, inserted right after it, loaded, wired and
						// queried.
						if(!hasEncoding){
							int j = 0;
                            for (; j < linkFonts.Count && (((FontObject)linkFonts[j]).FontName != f.FontName || !((FontObject)linkFonts[j]).Embed); j++) ;
                            if (j < linkFonts.Count)
                                continue;
							f = res.ResourceManager.GetFontObject(f.FontName, true, this);
							linkFonts.Insert(i + 1, f);
                            f.LoadFontData(true);
                            f.SetFontData();
                            fontno = f.GetGlyphIndex(utf32, out gidx);
							if(fontno == -1)
								continue;
							m_UseFonts.Add(utf32, f);
                            preFont = f;
						}else{
							// Only the first character to settle a font fixes its ordering; later
							// characters reuse the font whatever their own ordering.
							if(f.CurrentOrdering == 0) {
								if((tmpType & AdobeCmap.OrderingType.Mask_Substitute) != 0){
                                    f.m_UseChars.Remove(utf32); // #44915
									continue;
								}

								// A font matched only through 1252 with no CJK code page becomes a
								// simple TrueType font; this must happen before SetFontData below,
								// which runs once.
								if((tmpType & AdobeCmap.OrderingType.Ascii) != 0 && !encUseChars)
								{
									f.m_StandardFont = true;
									tmpType = AdobeCmap.OrderingType.Ascii;
								}
								f.CurrentOrdering = tmpType;
                            }

                            f.SetFontData();
							m_UseFonts.Add(utf32, f);
                            preFont = f;
						}
						// The first font that yields a code ends the search.
						break;
					}

                    if (fontno == -1) { // リンクフォントからない場合
                        String fontName;
                        // Fallback when no link font has the glyph: the character's ordering names
                        // a font, which is added once as an embedded font carrying that ordering;
                        // if an embedded font of that name is already listed, nothing new is
                        // tried.
                        OrderingType ordering = AdobeCmap.CheckOrderingType(utf32, false);
                        fontName = AdobeCmap.GetFontName(ordering);
                        if (fontName != null) {
                            int i = 0;
                            for (; i < linkFonts.Count && (((FontObject)linkFonts[i]).FontName != fontName || !((FontObject)linkFonts[i]).Embed); i++) ;
                            if (i >= linkFonts.Count) {
                                FontObject f = res.ResourceManager.GetFontObject(fontName, true, this);
                                f.CurrentOrdering = ordering;
                                linkFonts.Add(f);
                                f.LoadFontData(true);
                                f.SetFontData();
                                fontno = f.GetGlyphIndex(utf32, out gidx);
                                if (fontno != -1) {
                                    m_UseFonts.Add(utf32, f);
                                    preFont = f;
                                }
                            }
                        }
                    }


					// Characters no font can show are dropped and add no width.
					if(fontno == -1)
					{
						utf32 = 0;
						continue;
					}

					// リンクフォントの切り替え
					if(!Object.ReferenceEquals(beforeFont, preFont))
					{
						// On a font change the previous string is closed with ")Tj " or ">Tj " and
						// the new font is selected at size 1, opening a literal string for a
						// standard font and a hex string otherwise.
						res.UseFontObject(preFont);
						if(beforeFont != null)
							sb.Append((beforeFont.IsStandardFont ? ")" : ">") + "Tj ");

						sb.Append("/" + preFont.Name + " 1 Tf " + (preFont.IsStandardFont ? "(" : "<"));
						beforeFont = preFont;
					}
					// Width in 1000ths of the size; a missing width uses the widest advance, e.g.
					// 1229 at 2048 units adds 600.
					int gidxwidth = preFont.m_FontReader.hmtx.GetWidth(gidx);
					if(gidxwidth < 0)
						gidxwidth = preFont.m_FontReader.hhea.advanceWidthMax;
					gidxwidth = gidxwidth * 1000 / preFont.m_FontReader.head.unitsPerEm;
					width += gidxwidth;
					// Standard fonts get the raw char in a literal string with \, ( and ) escaped;
					// embedded fonts write the code as four hex digits (2 gives "0002"), and
					// non-embedded CID fonts write the UTF-16 char, e.g. U+3042 gives "3042".
					if(preFont.IsStandardFont)
					{
						if(c == '\\' || c == '(' || c == ')')
							sb.Append('\\');
						sb.Append(c);
					}
					else
					{
						// #39968
						if(preFont.m_Embed)
							sb.Append(fontno.ToString("X4"));
						else
							sb.Append(((int)c).ToString("X4"));
					}
					// Clears the state for the next character.
					utf32 = 0;
				}
			}

			// sb is non-empty only after a font was selected, so beforeFont is set here.
			if(sb.Length > 0)
				sb.Append((beforeFont.IsStandardFont ? ")" : ">") + "Tj ");
			return sb.ToString();
		}
		#endregion

		#region GetLinkFonts
		/// <summary>
		/// Built once per object: the font's link-name list, whose first entry is the font itself,
		/// at this font's embed setting, then an embedded ":LINK" variant and a system-default
		/// ":LINK" font when FontReader finds files for them. The order sets lookup priority in
		/// SetUseText.
		/// </summary>
		private FontObject[] GetLinkFonts(ResourceManager res)
		{
			if(m_LinkFonts == null)
			{
                ArrayList al = new ArrayList();
				foreach(string s in GetLinkFontNames(m_FontName))
					al.Add(res.GetFontObject(s, m_Embed));
				if(FontReader.GetFilename(m_FontName + ":LINK") != null)
                    al.Add(res.GetFontObject(m_FontName + ":LINK", true, this));
                if (FontReader.GetFilename("SystemDefault:LINK") != null)
                    al.Add(res.GetFontObject("SystemDefault:LINK", true));
                m_LinkFonts = (FontObject[])al.ToArray(typeof(FontObject));
			}
			return m_LinkFonts;
		}

        /// <summary>
        /// Returns the font name followed by its linked face names, without duplicates and in table
        /// order; a name missing from the table gets itself followed by one fixed UI face's list
        /// when that face has an entry.
        /// </summary>
        private static String[] GetLinkFontNames(
			String fontName)
        {
            System.Collections.ArrayList al = new System.Collections.ArrayList();
            lock (s_LinkFontNamesSync) {
                // The table is built on the first call and reused by every later call for the life
                // of the process.
                if (s_LinkFontNames == null) {
                    s_LinkFontNames = new Hashtable();
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontLink\SystemLink");
                    if (key != null) {
                        Hashtable expandFontNames = new Hashtable();
                        // Each value name is a base face; values that are not string arrays are
                        // skipped.
                        foreach (string fn in key.GetValueNames()) {
                            string[] names = null;
                            try {
                                names = (string[])key.GetValue(fn);
                            } catch (InvalidCastException) { }
                            if (names == null)
                                continue;
                            ArrayList linkFontNames = new ArrayList();
                            // Every list starts with a fixed sans-serif face, later placed after
                            // the base face's own name.
                            linkFontNames.Add("Microsoft Sans Serif");
                            foreach (string name in names) {
                                // Two-part entries are file,face and add the face name as
                                // System.Drawing.Font resolves it; faces it rejects are skipped.
                                string[] buf = name.Split(',');
                                if (buf.Length == 2) {
                                    try {
                                        System.Drawing.Font f = new System.Drawing.Font(buf[1], 10);
                                        linkFontNames.Add(f.Name);
                                        f.Dispose();
                                        continue;
                                    } catch (Exception) { continue; }
                                }
                                // Other entries count only when the first part names a .ttf file,
                                // whose full name is read from the file and resolved the same way;
                                // results are cached per file during this build.
                                if (buf[0].ToLower().IndexOf(".ttf") != -1) {
                                    String fName = (String)expandFontNames[buf[0]];
                                    if (fName == null) {
                                        try {
                                            using (FontReader fontReader = new FontReader(buf[0], null)) {
                                                fontReader.Load();
                                                System.Drawing.Font f = new System.Drawing.Font(fontReader.FullName, 10);
                                                fName = f.Name;
                                                f.Dispose();
                                            }
                                            expandFontNames.Add(buf[0], fName);
                                        } catch (Exception) { }
                                    }
                                    if (fName != null)
                                        linkFontNames.Add(fName);
                                }
                            }
                            // The base face is resolved the same way and put first; when two value
                            // names resolve to one face, only the first list is kept.
                            try {
                                System.Drawing.Font f = new System.Drawing.Font(fn, 10);
                                linkFontNames.Insert(0, f.Name);
                                if (!s_LinkFontNames.Contains(f.Name))
                                    s_LinkFontNames.Add(f.Name, linkFontNames.ToArray(typeof(string)));
                                f.Dispose();
                            } catch (Exception) { }  // 辞書の前方一致が見れないみたいなのでこんなことする
                        }
                        key.Close();
                    }
                }
                // Lookup is by exact resolved face name.
                String[] ret = (String[])s_LinkFontNames[fontName];
                if (ret != null) {
                    Hashtable hs = new Hashtable();
                    foreach (String s in ret) {
                        if (!hs.Contains(s)) {
                            hs.Add(s, s);
                            al.Add(s);
                        }
                    }
                } else {
                    al.Add(fontName);
                    if (s_LinkFontNames.ContainsKey("MS UI Gothic"))
                        al.AddRange((string[])s_LinkFontNames["MS UI Gothic"]);
                }
			}
            return (string[])al.ToArray(typeof(string));
		}
		#endregion

		#region Member
		/// <summary>
		/// Ordering bits for a non-embedded font: 0 until SetUseText settles it, and Commit narrows
		/// it to a single CJK value.
		/// </summary>
		public OrderingType CurrentOrdering;
		private PDFObjectCollection m_PDFObjectCollection;
		private bool m_LoadDataLock;
		private bool m_SetDataLock;
		protected String m_Name;
		protected String m_FontName;
		protected int m_BaseLine;
		protected int m_Descent;
		protected bool m_StandardFont;
		protected bool m_Embed;
		/// <summary>
		/// Link fonts in lookup order, built on first use by GetLinkFonts.
		/// </summary>
		private FontObject[] m_LinkFonts;
		private static Hashtable s_LinkFontNames;
		protected ToUnicodeObject m_ToUnicode;
		protected CIDFontType2Object m_CIDFontType2;
		/// <summary>
		/// Code point to (code &lt;&lt; 16) | glyph index for characters this font served.
		/// </summary>
		protected Hashtable m_UseChars;
		/// <summary>
		/// Code point to the FontObject SetUseText chose for it.
		/// </summary>
		protected Hashtable m_UseFonts;
		internal FontReader m_FontReader;
		#endregion
	}
}
