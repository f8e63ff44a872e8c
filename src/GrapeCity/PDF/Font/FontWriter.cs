namespace GrapeCity.PDF.Font
{
	#region usage
	using System;
	using System.IO;
	using System.Text;
	using System.Collections;
	using System.ComponentModel;
	#endregion

	/// <summary>
	/// Writes the subset of a TrueType font that a PDF's text uses, for a FontFile2 stream.
	/// The text's codes are the glyph ids of the written font.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FontWriter
	{
		private FontReader m_FontReader;
		private uint[] m_UseChars;
		private int[] m_GlyphIdxs;
		private bool m_DontOptimize;

		#region constructor
		public FontWriter(FontReader fontReader)
		{
			m_FontReader = fontReader;
		}
		#endregion

		#region SetUsedChar
		/// <summary>
		/// useChars: the characters of the text; glyphIdxs: the code written for each.
		/// dontOptimize: the codes are the font's own glyph ids; otherwise each code gets the
		/// glyph of its character.
		/// </summary>
		public void SetUsedChar(uint[] useChars, int[] glyphIdxs, bool dontOptimize)
		{
			m_UseChars = useChars;
			m_GlyphIdxs = glyphIdxs;
			m_DontOptimize = dontOptimize;
		}
		#endregion

		#region Write
		public void Write(Stream strm)
		{
			// newToOld: the font's glyph at each glyph id of the written font, -1 for none.
			ArrayList newToOld = new ArrayList();
			Hashtable oldToNew = new Hashtable();
			SetGlyph(newToOld, oldToNew, 0, 0);
			for (int i = 0; i < m_GlyphIdxs.Length; i++)
			{
				int old = (m_DontOptimize ? m_GlyphIdxs[i] : m_FontReader.cmap.GetGlyphIndex(m_UseChars[i]));
				if (old >= 0)
					SetGlyph(newToOld, oldToNew, m_GlyphIdxs[i], old);
			}

			// Components of composite glyphs join the font: at their own ids with dontOptimize,
			// else after the last glyph; each glyph added is read in its turn.
			ArrayList todo = new ArrayList();
			for (int n = 0; n < newToOld.Count; n++)
				if ((int)newToOld[n] >= 0)
					todo.Add(n);
			Hashtable datas = new Hashtable();
			for (int t = 0; t < todo.Count; t++)
			{
				int n = (int)todo[t];
				byte[] data = m_FontReader.ReadGlyph((int)newToOld[n]);
				if (data.Length >= 10 && FontReader.S16(data, 0) < 0)
				{
					int pos = 10, flags;
					do
					{
						flags = FontReader.U16(data, pos);
						int component = FontReader.U16(data, pos + 2);
						object id = oldToNew[component];
						if (id == null)
						{
							id = (m_DontOptimize ? component : newToOld.Count);
							SetGlyph(newToOld, oldToNew, (int)id, component);
							todo.Add(id);
						}
						data[pos + 2] = (byte)((int)id >> 8);
						data[pos + 3] = (byte)(int)id;
						pos += 4 + ((flags & 0x01) != 0 ? 4 : 2);
						if ((flags & 0x08) != 0) pos += 2;
						else if ((flags & 0x40) != 0) pos += 4;
						else if ((flags & 0x80) != 0) pos += 8;
					} while ((flags & 0x20) != 0);
				}
				datas[n] = data;
			}
			ArrayList glyphs = new ArrayList();
			for (int n = 0; n < newToOld.Count; n++)
				glyphs.Add(datas.ContainsKey(n) ? datas[n] : new byte[0]);
			int numGlyphs = glyphs.Count;

			// glyf with long loca offsets, and a full metric for each glyph.
			MemoryStream glyf = new MemoryStream();
			byte[] loca = new byte[(numGlyphs + 1) * 4];
			byte[] hmtx = new byte[numGlyphs * 4];
			byte[] srcHmtx = m_FontReader.ReadTable("hmtx");
			byte[] hhea = m_FontReader.ReadTable("hhea");
			int numberOfHMetrics = FontReader.U16(hhea, 34);
			for (int n = 0; n < numGlyphs; n++)
			{
				PutU32(loca, n * 4, (uint)glyf.Length);
				byte[] data = (byte[])glyphs[n];
				glyf.Write(data, 0, data.Length);
				while (glyf.Length % 4 != 0)
					glyf.WriteByte(0);

				int old = (int)newToOld[n];
				if (old >= 0)
				{
					int metric = Math.Min(old, numberOfHMetrics - 1) * 4;
					int lsb = (old < numberOfHMetrics ? metric + 2 : numberOfHMetrics * 4 + (old - numberOfHMetrics) * 2);
					PutU16(hmtx, n * 4, FontReader.U16(srcHmtx, metric));
					PutU16(hmtx, n * 4 + 2, FontReader.U16(srcHmtx, lsb));
				}
			}
			PutU32(loca, numGlyphs * 4, (uint)glyf.Length);

			byte[] head = m_FontReader.ReadTable("head");
			PutU32(head, 8, 0);			// checkSumAdjustment, set at the end
			PutU16(head, 50, 1);		// indexToLocFormat: long
			PutU16(hhea, 34, numGlyphs);
			byte[] maxp = m_FontReader.ReadTable("maxp");
			PutU16(maxp, 4, numGlyphs);

			SortedList tables = new SortedList(StringComparer.Ordinal);
			tables["head"] = head;
			tables["hhea"] = hhea;
			tables["maxp"] = maxp;
			tables["hmtx"] = hmtx;
			tables["loca"] = loca;
			tables["glyf"] = glyf.ToArray();
			foreach (string tag in new string[] { "cvt ", "fpgm", "prep" })
			{
				byte[] b = m_FontReader.ReadTable(tag);
				if (b != null)
					tables[tag] = b;
			}

			// The offset table and the table records, then each table padded to 4 bytes.
			int numTables = tables.Count;
			int entrySelector = 0;
			while ((2 << entrySelector) <= numTables)
				entrySelector++;
			int searchRange = (1 << entrySelector) * 16;
			byte[] dir = new byte[12 + numTables * 16];
			PutU32(dir, 0, 0x00010000);
			PutU16(dir, 4, numTables);
			PutU16(dir, 6, searchRange);
			PutU16(dir, 8, entrySelector);
			PutU16(dir, 10, numTables * 16 - searchRange);

			MemoryStream font = new MemoryStream();
			font.Write(dir, 0, dir.Length);
			int headOffset = 0;
			for (int i = 0; i < numTables; i++)
			{
				string tag = (string)tables.GetKey(i);
				byte[] b = (byte[])tables.GetByIndex(i);
				if (tag == "head")
					headOffset = (int)font.Length;
				Encoding.ASCII.GetBytes(tag, 0, 4, dir, 12 + i * 16);
				PutU32(dir, 12 + i * 16 + 4, CheckSum(b, b.Length));
				PutU32(dir, 12 + i * 16 + 8, (uint)font.Length);
				PutU32(dir, 12 + i * 16 + 12, (uint)b.Length);
				font.Write(b, 0, b.Length);
				while (font.Length % 4 != 0)
					font.WriteByte(0);
			}
			byte[] result = font.ToArray();
			Array.Copy(dir, result, dir.Length);
			PutU32(result, headOffset + 8, 0xB1B0AFBA - CheckSum(result, result.Length));
			strm.Write(result, 0, result.Length);
		}
		#endregion

		#region helper
		// Puts the font's glyph old at id n of the written font; ids between stay empty.
		private static void SetGlyph(ArrayList newToOld, Hashtable oldToNew, int n, int old)
		{
			while (newToOld.Count <= n)
				newToOld.Add(-1);
			newToOld[n] = old;
			if (!oldToNew.ContainsKey(old))
				oldToNew[old] = n;
		}

		private static uint CheckSum(byte[] b, int length)
		{
			uint sum = 0;
			for (int i = 0; i < length; i += 4)
			{
				uint v = 0;
				for (int j = 0; j < 4; j++)
					v = (v << 8) | (i + j < length ? b[i + j] : (uint)0);
				sum += v;
			}
			return sum;
		}

		private static void PutU16(byte[] b, int pos, int v)
		{
			b[pos] = (byte)(v >> 8);
			b[pos + 1] = (byte)v;
		}

		private static void PutU32(byte[] b, int pos, uint v)
		{
			b[pos] = (byte)(v >> 24);
			b[pos + 1] = (byte)(v >> 16);
			b[pos + 2] = (byte)(v >> 8);
			b[pos + 3] = (byte)v;
		}
		#endregion
	}
}
