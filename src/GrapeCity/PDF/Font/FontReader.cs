namespace GrapeCity.PDF.Font
{
	#region usage
	using System;
	using System.IO;
	using System.Text;
	using System.Collections;
	using System.Globalization;
	using System.ComponentModel;
	using Microsoft.Win32;
	#endregion

	/// <summary>
	/// The head table: units per em and the bounding box of all glyphs.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HeadTable
	{
		public int unitsPerEm;
		public int xMin;
		public int yMin;
		public int xMax;
		public int yMax;
	}

	/// <summary>
	/// The hhea table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HheaTable
	{
		public int ascent;
		public int descent;
		public int advanceWidthMax;
	}

	/// <summary>
	/// The hmtx table: the advance width of each glyph.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HmtxTable
	{
		internal int[] m_Widths;

		/// <summary>
		/// The advance of the glyph, -1 for a glyph that is not in the font.
		/// </summary>
		public int GetWidth(int glyph)
		{
			if (glyph < 0 || glyph >= m_Widths.Length)
				return -1;
			return m_Widths[glyph];
		}
	}

	/// <summary>
	/// The cmap table, from its Unicode subtable of format 12 or, without one, format 4.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CmapTable
	{
		// Format 12 groups, or format 4 segments: start, end and the glyph of start (format 12),
		// or start, end, idDelta and idRangeOffset (format 4).
		internal uint[] m_Starts;
		internal uint[] m_Ends;
		internal int[] m_Deltas;
		internal int[] m_RangeOffsets;
		internal int[] m_GlyphIds;

		/// <summary>
		/// The glyph of a Unicode code (UTF-32), -1 where the font has none.
		/// </summary>
		public int GetGlyphIndex(uint code)
		{
			if (m_Starts == null)
				return -1;
			int lo = 0, hi = m_Starts.Length - 1, glyph = 0;
			while (lo <= hi)
			{
				int mid = (lo + hi) / 2;
				if (code < m_Starts[mid])
					hi = mid - 1;
				else if (code > m_Ends[mid])
					lo = mid + 1;
				else
				{
					if (m_RangeOffsets == null)
						glyph = m_Deltas[mid] + (int)(code - m_Starts[mid]);
					else if (m_RangeOffsets[mid] == 0)
						glyph = (int)((code + m_Deltas[mid]) & 0xffff);
					else
					{
						// idRangeOffset counts bytes from its own place in the table to the
						// glyph id; the ids are read as one array after the segment arrays.
						int index = m_RangeOffsets[mid] / 2 + (int)(code - m_Starts[mid]) - (m_Starts.Length - mid);
						if (0 <= index && index < m_GlyphIds.Length && m_GlyphIds[index] != 0)
							glyph = (m_GlyphIds[index] + m_Deltas[mid]) & 0xffff;
					}
					break;
				}
			}
			return glyph == 0 ? -1 : glyph;
		}
	}

	/// <summary>
	/// The loca table: where each glyph's data starts in glyf.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class LocaTable
	{
		internal int[] m_Offsets;

		public int glyphDataOffset(int glyph)
		{
			return m_Offsets[glyph];
		}
	}

	/// <summary>
	/// Reads a TrueType font (.ttf) or a face of a TrueType collection (.ttc) from the fonts
	/// folder, found by its name.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FontReader : IDisposable
	{
		static Object s_FacesSync = new Object();
		// Lower-case face name to its FaceEntry.
		static Hashtable s_Faces;

		class FaceEntry
		{
			public string Path;
			public int Index;
			public int Rank;
		}

		private string m_FontName;
		private FontReader m_Parent;
		private FileStream m_Stream;
		private Hashtable m_Tables;

		public HeadTable head;
		public HheaTable hhea;
		public HmtxTable hmtx;
		public CmapTable cmap;
		public LocaTable loca;

		private string m_AsciiName;
		private string m_FullName;
		private int[] m_CodePage;

		#region constructor
		/// <summary>
		/// fontName: a face name or a font file's name; parent: the base font's reader, whose
		/// tables stand in for those this font lacks. Nothing is read until Load.
		/// </summary>
		public FontReader(string fontName, FontReader parent)
		{
			m_FontName = fontName;
			m_Parent = parent;
		}
		#endregion

		#region property
		/// <summary>
		/// The PostScript name, plain ASCII without spaces.
		/// </summary>
		public string AsciiName
		{
			get { return m_AsciiName; }
		}

		public string FullName
		{
			get { return m_FullName; }
		}

		/// <summary>
		/// The Windows code pages that the OS/2 table lists.
		/// </summary>
		public int[] CodePage
		{
			get { return m_CodePage; }
		}
		#endregion

		#region Load
		public void Load()
		{
			if (m_Stream != null)
				return;

			int index = 0;
			string path = FindFace(m_FontName, out index);
			if (path == null)
				throw new PDFException("The font \"" + m_FontName + "\" is not found in " + FontsFolder + ".");
			m_Stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			m_Tables = ReadDirectory(m_Stream, index);

			byte[] b = ReadTable("head");
			if (b != null)
			{
				head = new HeadTable();
				head.unitsPerEm = U16(b, 18);
				head.xMin = S16(b, 36);
				head.yMin = S16(b, 38);
				head.xMax = S16(b, 40);
				head.yMax = S16(b, 42);
			}
			int indexToLocFormat = (b != null ? S16(b, 50) : 0);

			int numberOfHMetrics = 0;
			b = ReadTable("hhea");
			if (b != null)
			{
				hhea = new HheaTable();
				hhea.ascent = S16(b, 4);
				hhea.descent = S16(b, 6);
				hhea.advanceWidthMax = U16(b, 10);
				numberOfHMetrics = U16(b, 34);
			}

			b = ReadTable("maxp");
			int numGlyphs = (b != null ? U16(b, 4) : 0);

			b = ReadTable("hmtx");
			if (b != null && numberOfHMetrics > 0)
			{
				// Glyphs past numberOfHMetrics share the last advance.
				hmtx = new HmtxTable();
				hmtx.m_Widths = new int[Math.Max(numGlyphs, numberOfHMetrics)];
				for (int i = 0; i < hmtx.m_Widths.Length; i++)
					hmtx.m_Widths[i] = U16(b, Math.Min(i, numberOfHMetrics - 1) * 4);
			}

			b = ReadTable("loca");
			if (b != null)
			{
				loca = new LocaTable();
				loca.m_Offsets = new int[numGlyphs + 1];
				for (int i = 0; i <= numGlyphs; i++)
					loca.m_Offsets[i] = (indexToLocFormat == 0 ? U16(b, i * 2) * 2 : (int)U32(b, i * 4));
			}

			b = ReadTable("cmap");
			if (b != null)
				cmap = ReadCmap(b);

			b = ReadTable("name");
			if (b != null)
			{
				Hashtable names = ReadNames(b, false);
				m_FullName = (string)names[4];
				m_AsciiName = (string)names[6];
				if (m_AsciiName == null)
					m_AsciiName = m_FullName;
				if (m_AsciiName != null)
				{
					// A PDF name: printable ASCII without spaces or delimiters.
					StringBuilder sb = new StringBuilder();
					foreach (char c in m_AsciiName)
						if (c > 0x20 && c < 0x7f && "()<>[]{}/%#".IndexOf(c) == -1)
							sb.Append(c);
					m_AsciiName = sb.ToString();
				}
			}

			b = ReadTable("OS/2");
			if (b != null && b.Length >= 82)
			{
				// ulCodePageRange1: bit n stands for the code page at n.
				int[] pages = { 1252, 1250, 1251, 1253, 1254, 1255, 1256, 1257, 1258, 0, 0, 0, 0, 0, 0, 0, 874, 932, 936, 949, 950, 1361 };
				uint range = U32(b, 78);
				ArrayList list = new ArrayList();
				for (int i = 0; i < pages.Length; i++)
					if ((range & (1u << i)) != 0 && pages[i] != 0)
						list.Add(pages[i]);
				m_CodePage = (int[])list.ToArray(typeof(int));
			}

			if (m_Parent != null)
			{
				if (head == null) head = m_Parent.head;
				if (hhea == null) hhea = m_Parent.hhea;
				if (hmtx == null) hmtx = m_Parent.hmtx;
				if (cmap == null) cmap = m_Parent.cmap;
				if (m_FullName == null) m_FullName = m_Parent.FullName;
				if (m_AsciiName == null) m_AsciiName = m_Parent.AsciiName;
				if (m_CodePage == null) m_CodePage = m_Parent.CodePage;
			}
			if (m_CodePage == null)
				m_CodePage = new int[0];
			if (cmap == null)
				cmap = new CmapTable();
			if (head == null || hhea == null || hmtx == null || loca == null)
				throw new PDFException("The font \"" + m_FontName + "\" is not a TrueType font.");
		}
		#endregion

		#region Dispose
		public void Dispose()
		{
			if (m_Stream != null)
				m_Stream.Close();
			m_Stream = null;
		}
		#endregion

		#region ReadTable
		/// <summary>
		/// A table's bytes, the parent's where this font lacks it, or null.
		/// </summary>
		internal byte[] ReadTable(string tag)
		{
			long[] entry = (long[])m_Tables[tag];
			if (entry == null)
				return (m_Parent != null ? m_Parent.ReadTable(tag) : null);
			return Read(m_Stream, entry[0], (int)entry[1]);
		}

		/// <summary>
		/// A glyph's data in the glyf table; empty for a glyph without outline.
		/// </summary>
		internal byte[] ReadGlyph(int glyph)
		{
			long[] entry = (long[])m_Tables["glyf"];
			int start = loca.glyphDataOffset(glyph);
			return Read(m_Stream, entry[0] + start, loca.glyphDataOffset(glyph + 1) - start);
		}
		#endregion

		#region GetFilename
		/// <summary>
		/// The file that holds the face, or null. A name ending in ":LINK" is the end-user-defined
		/// character font that Windows lists for the face.
		/// </summary>
		public static string GetFilename(string fontName)
		{
			int index;
			return FindFace(fontName, out index);
		}

		static string FontsFolder
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.Fonts); }
		}

		static string FindFace(string fontName, out int index)
		{
			index = 0;
			string folder = FontsFolder;
			if (fontName.EndsWith(":LINK"))
			{
				string face = fontName.Substring(0, fontName.Length - 5);
				string file = null;
				try
				{
					RegistryKey key = Registry.CurrentUser.OpenSubKey(@"EUDC\" + CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
					if (key != null)
					{
						file = (string)key.GetValue(face == "SystemDefault" ? "SystemDefaultEUDCFont" : face);
						key.Close();
					}
				}
				catch (Exception) { }
				if (file == null || file == "")
					return null;
				if (!Path.IsPathRooted(file))
					file = Path.Combine(folder, file);
				return (File.Exists(file) ? file : null);
			}

			string lower = fontName.ToLower(CultureInfo.InvariantCulture);
			if (lower.EndsWith(".ttf") || lower.EndsWith(".ttc") || lower.EndsWith(".tte"))
			{
				string file = Path.Combine(folder, fontName);
				return (File.Exists(file) ? file : null);
			}

			lock (s_FacesSync)
			{
				if (s_Faces == null)
					s_Faces = ScanFolder(folder);
			}
			FaceEntry entry = (FaceEntry)s_Faces[lower];
			if (entry == null)
				return null;
			index = entry.Index;
			return entry.Path;
		}

		// Indexes every face of the folder by its family and full names: a face whose full name
		// it is first, then a family's regular face, then its other faces.
		static Hashtable ScanFolder(string folder)
		{
			Hashtable faces = new Hashtable();
			if (!Directory.Exists(folder))
				return faces;
			string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				string ext = Path.GetExtension(file).ToLower(CultureInfo.InvariantCulture);
				if (ext != ".ttf" && ext != ".ttc")
					continue;
				try
				{
					using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						int count = 1;
						byte[] b = Read(fs, 0, 12);
						if (Encoding.ASCII.GetString(b, 0, 4) == "ttcf")
							count = (int)U32(b, 8);
						for (int i = 0; i < count; i++)
						{
							Hashtable tables = ReadDirectory(fs, i);
							long[] name = (long[])tables["name"];
							long[] head = (long[])tables["head"];
							if (name == null || head == null)
								continue;
							bool regular = (U16(Read(fs, head[0], (int)head[1]), 44) & 3) == 0;
							Hashtable names = ReadNames(Read(fs, name[0], (int)name[1]), true);
							foreach (DictionaryEntry de in names)
							{
								int rank = ((string)de.Value).StartsWith("4:") ? 0 : (regular ? 1 : 2);
								string key = ((string)de.Key).ToLower(CultureInfo.InvariantCulture);
								FaceEntry old = (FaceEntry)faces[key];
								if (old == null || old.Rank > rank)
								{
									FaceEntry entry = new FaceEntry();
									entry.Path = file;
									entry.Index = i;
									entry.Rank = rank;
									faces[key] = entry;
								}
							}
						}
					}
				}
				catch (Exception) { }
			}
			return faces;
		}
		#endregion

		#region reading
		// The table directory of the face: tag to { offset, length }.
		static Hashtable ReadDirectory(Stream strm, int index)
		{
			long offset = 0;
			byte[] b = Read(strm, 0, 12);
			if (Encoding.ASCII.GetString(b, 0, 4) == "ttcf")
				offset = U32(Read(strm, 12 + index * 4, 4), 0);
			b = Read(strm, offset, 6);
			int numTables = U16(b, 4);
			b = Read(strm, offset + 12, numTables * 16);
			Hashtable tables = new Hashtable();
			for (int i = 0; i < numTables; i++)
				tables[Encoding.ASCII.GetString(b, i * 16, 4)] = new long[] { U32(b, i * 16 + 8), U32(b, i * 16 + 12) };
			return tables;
		}

		// allNames false: the English (or first) name of each name id.
		// allNames true: every family (1) and full (4) name, in every language, to its id as "1:" or "4:".
		static Hashtable ReadNames(byte[] b, bool allNames)
		{
			Hashtable names = new Hashtable();
			Hashtable english = new Hashtable();
			int count = U16(b, 2);
			int strings = U16(b, 4);
			for (int i = 0; i < count; i++)
			{
				int rec = 6 + i * 12;
				int platform = U16(b, rec), encoding = U16(b, rec + 2), language = U16(b, rec + 4);
				int id = U16(b, rec + 6), length = U16(b, rec + 8), offset = strings + U16(b, rec + 10);
				if (offset + length > b.Length)
					continue;
				string s;
				if (platform == 0 || (platform == 3 && (encoding == 0 || encoding == 1 || encoding == 10)))
					s = Encoding.BigEndianUnicode.GetString(b, offset, length);
				else if (platform == 1 && encoding == 0)
					s = Encoding.ASCII.GetString(b, offset, length);
				else
					continue;
				bool isEnglish = (platform == 3 && language == 0x409) || (platform == 1 && language == 0);
				if (allNames)
				{
					if (id == 4 || (id == 1 && !names.ContainsKey(s)))
						names[s] = id + ":";
				}
				else if (!names.ContainsKey(id) || (isEnglish && !english.ContainsKey(id)))
				{
					names[id] = s;
					if (isEnglish)
						english[id] = id;
				}
			}
			return names;
		}

		static CmapTable ReadCmap(byte[] b)
		{
			int count = U16(b, 2), format4 = -1, format12 = -1;
			for (int i = 0; i < count; i++)
			{
				int platform = U16(b, 4 + i * 8), encoding = U16(b, 6 + i * 8);
				int offset = (int)U32(b, 8 + i * 8);
				if (!(platform == 0 || (platform == 3 && (encoding == 1 || encoding == 10))))
					continue;
				int format = U16(b, offset);
				if (format == 12 && format12 == -1)
					format12 = offset;
				else if (format == 4 && format4 == -1)
					format4 = offset;
			}

			CmapTable cmap = new CmapTable();
			if (format12 != -1)
			{
				int groups = (int)U32(b, format12 + 12);
				cmap.m_Starts = new uint[groups];
				cmap.m_Ends = new uint[groups];
				cmap.m_Deltas = new int[groups];
				for (int i = 0; i < groups; i++)
				{
					int g = format12 + 16 + i * 12;
					cmap.m_Starts[i] = U32(b, g);
					cmap.m_Ends[i] = U32(b, g + 4);
					cmap.m_Deltas[i] = (int)U32(b, g + 8);
				}
			}
			else if (format4 != -1)
			{
				int length = U16(b, format4 + 2);
				int segCount = U16(b, format4 + 6) / 2;
				int ends = format4 + 14, starts = ends + segCount * 2 + 2;
				int deltas = starts + segCount * 2, ranges = deltas + segCount * 2, ids = ranges + segCount * 2;
				cmap.m_Starts = new uint[segCount];
				cmap.m_Ends = new uint[segCount];
				cmap.m_Deltas = new int[segCount];
				cmap.m_RangeOffsets = new int[segCount];
				for (int i = 0; i < segCount; i++)
				{
					cmap.m_Ends[i] = (uint)U16(b, ends + i * 2);
					cmap.m_Starts[i] = (uint)U16(b, starts + i * 2);
					cmap.m_Deltas[i] = S16(b, deltas + i * 2);
					cmap.m_RangeOffsets[i] = U16(b, ranges + i * 2);
				}
				int idCount = Math.Max(0, Math.Min(format4 + length, b.Length) - ids) / 2;
				cmap.m_GlyphIds = new int[idCount];
				for (int i = 0; i < idCount; i++)
					cmap.m_GlyphIds[i] = U16(b, ids + i * 2);
			}
			return cmap;
		}

		static byte[] Read(Stream strm, long offset, int length)
		{
			byte[] b = new byte[length];
			strm.Seek(offset, SeekOrigin.Begin);
			int pos = 0, n;
			while (pos < length && (n = strm.Read(b, pos, length - pos)) > 0)
				pos += n;
			if (pos < length)
				throw new PDFException("The font file is truncated.");
			return b;
		}

		internal static int U16(byte[] b, int pos)
		{
			return (b[pos] << 8) | b[pos + 1];
		}

		internal static int S16(byte[] b, int pos)
		{
			return (short)U16(b, pos);
		}

		internal static uint U32(byte[] b, int pos)
		{
			return ((uint)b[pos] << 24) | ((uint)b[pos + 1] << 16) | ((uint)b[pos + 2] << 8) | b[pos + 3];
		}
		#endregion
	}
}
