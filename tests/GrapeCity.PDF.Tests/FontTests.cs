/*
 * Checks FontReader on its own: names, tables, code pages, glyph lookups, collection faces and
 * missing fonts. It also checks the fonts written into PDFs: an unembedded font's metrics scaled
 * to 1000 units, an embedded CID font's text and glyphs, and embedding of listed families only.
 * AssertOutlines reloads the embedded file through FontReader and compares it glyph by glyph with
 * the source font.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;
using GrapeCity.PDF;
using GrapeCity.PDF.Font;

public class FontTests
{
	static FontReader Load(string name)
	{
		FontReader reader = new FontReader(name, null);
		reader.Load();
		return reader;
	}

	[Fact]
	public void ReaderGivesGlyphsAndWidths()
	{
		FontReader reader = Load("DejaVu Sans");
		Assert.Equal("DejaVuSans", reader.AsciiName);
		Assert.Equal(2048, reader.head.unitsPerEm);
		Assert.Contains(1252, reader.CodePage);
		Assert.Equal(36, reader.cmap.GetGlyphIndex('A'));
		Assert.Equal(1401, reader.hmtx.GetWidth(36));
		// Lookups take full code points, so one beyond 0xFFFF finds a glyph. A missing character
		// gives -1, and the width of glyph -1 is also -1.
		Assert.Equal(5495, reader.cmap.GetGlyphIndex(0x1D538));
		Assert.Equal(-1, reader.cmap.GetGlyphIndex('中'));
		Assert.Equal(-1, reader.hmtx.GetWidth(-1));
		// Glyph 3 is the space: no outline.
		Assert.Equal(reader.loca.glyphDataOffset(3), reader.loca.glyphDataOffset(4));
		reader.Dispose();
		reader.Dispose();
	}

	[Fact]
	public void CollectionFaceIsPickedByName()
	{
		Assert.EndsWith("wqy-zenhei.ttc", FontReader.GetFilename("WenQuanYi Zen Hei Mono"));
		FontReader reader = Load("WenQuanYi Zen Hei Mono");
		Assert.Equal("WenQuanYi Zen Hei Mono", reader.FullName);
		Assert.Contains(932, reader.CodePage);
		Assert.NotEqual(-1, reader.cmap.GetGlyphIndex('中'));
		reader.Dispose();
	}

	[Fact]
	public void MissingFontFailsOnLoad()
	{
		Assert.Null(FontReader.GetFilename("No Such Font"));
		Assert.Null(FontReader.GetFilename("DejaVu Sans:LINK"));
		FontReader reader = new FontReader("No Such Font", null);
		PDFException e = Assert.Throws<PDFException>(() => reader.Load());
		Assert.Contains("No Such Font", e.Message);
	}

	[Fact]
	public void TextWithoutEmbeddingUsesTheFontsMetrics()
	{
		Document doc = new Document();
		doc.Pages.CreatePage().GetGraphics().DrawString("AV", new Font("DejaVu Sans", 12), Brushes.Black, 10, 10);
		byte[] pdf = Pdf.Write(doc);

		Assert.Matches(@"DejaVuSans +TrueType +WinAnsi +no", Pdf.Run("pdffonts", "{0}", pdf));
		string text = Pdf.Text(pdf);
		// 1901, -483 and the box at 2048 units per em, and 1401 for A and V.
		Assert.Contains("/Ascent 928\r\n", text);
		Assert.Contains("/Descent -235\r\n", text);
		Assert.Contains("/FontBBox [-1020 -462 1793 1232]", text);
		// 'A' is 65 and 'V' is 86, so 22 widths run between them, with the two used ones at 684.
		Assert.Matches(@"/FirstChar 65\r\n/LastChar 86\r\n/Widths \[684 (\d+ ){20}684\]", text);
	}

	[Theory]
	[InlineData("1.4")]
	[InlineData("1.5")]
	public void EmbeddedTextComesBack(string version)
	{
		Document doc = new Document();
		doc.Version = version;
		doc.Resources.EmbedFonts = new string[] { "*" };
		doc.Pages.CreatePage().GetGraphics().DrawString("Embedded é 𝔸", new Font("DejaVu Sans", 12), Brushes.Black, 10, 10);
		byte[] pdf = Pdf.Write(doc);

		// The last three pdffonts columns mean: embedded, not a subset, and with a ToUnicode map.
		Assert.Matches(@"DejaVuSans +CID TrueType +Identity-H +yes +no +yes", Pdf.Run("pdffonts", "{0}", pdf));
		Assert.Equal("Embedded é 𝔸", Pdf.Run("pdftotext", "{0} -", pdf).Trim());
		AssertOutlines(pdf);
	}

	[Fact]
	public void OnlyListedFontsAreEmbedded()
	{
		Document doc = new Document();
		doc.Resources.EmbedFonts = new string[] { "DejaVu Serif" };
		var g = doc.Pages.CreatePage().GetGraphics();
		g.DrawString("sans", new Font("DejaVu Sans", 12), Brushes.Black, 10, 10);
		g.DrawString("serif", new Font("DejaVu Serif", 12), Brushes.Black, 10, 30);
		string fonts = Pdf.Run("pdffonts", "{0}", Pdf.Write(doc));
		Assert.Matches(@"DejaVuSans +TrueType +WinAnsi +no", fonts);
		Assert.Matches(@"DejaVuSerif +CID TrueType +Identity-H +yes", fonts);
	}

	// The written font, read back, has at each code of the text the outline of its character.
	static void AssertOutlines(byte[] pdf)
	{
		var streams = Pdf.Streams(pdf);
		string toUnicode = Pdf.Text(streams.Single(s => Pdf.Text(s.Decoded()).Contains("beginbfchar")).Decoded());
		Pdf.Stream fontFile = streams.Single(s => Pdf.Text(s.Decoded()).StartsWith("\0\u0001\0\0"));

		string name = Guid.NewGuid() + ".ttf";
		// The file goes into the system fonts folder under a random name so that FontReader can
		// load it by that name; it is deleted afterwards.
		string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), name);
		File.WriteAllBytes(path, fontFile.Decoded());
		try
		{
			FontReader written = Load(name), font = Load("DejaVu Sans");
			int count = 0;
			foreach (Match m in Regex.Matches(toUnicode, "<([0-9a-f]{4})><([0-9a-f]{4,8})>"))
			{
				int code = Convert.ToInt32(m.Groups[1].Value, 16);
				string s = m.Groups[2].Value;
				// A code that maps beyond 0xFFFF is written as a surrogate pair in 8 hex digits,
				// which is joined back into one code point here.
				uint c = s.Length == 4 ? Convert.ToUInt32(s, 16) : (uint)char.ConvertToUtf32((char)Convert.ToInt32(s.Substring(0, 4), 16), (char)Convert.ToInt32(s.Substring(4), 16));
				// The written font's glyph index is the code itself; that glyph is compared with
				// the source font's glyph for the same character.
				Assert.Equal(Outline(font, font.cmap.GetGlyphIndex(c)), Outline(written, code));
				Assert.Equal(font.hmtx.GetWidth(font.cmap.GetGlyphIndex(c)), written.hmtx.GetWidth(code));
				count++;
			}
			// "Embedded é 𝔸" holds 8 distinct characters: E, m, b, e, d, space, é and 𝔸.
			Assert.Equal(8, count);
			written.Dispose();
		}
		finally
		{
			File.Delete(path);
		}
	}

	// The glyph's data, with each component of a composite glyph replaced by its own outline.
	static string Outline(FontReader reader, int glyph)
	{
		byte[] data = reader.ReadGlyph(glyph);
		// Data shorter than the 10-byte header means the glyph has no outline, and a contour count
		// of 0 or more means a simple glyph; both cases compare as raw bytes.
		if (data.Length < 10 || (short)((data[0] << 8) | data[1]) >= 0)
			return BitConverter.ToString(data);
		string outline = "";
		int pos = 10, flags;
		do
		{
			flags = (data[pos] << 8) | data[pos + 1];
			outline += "[" + Outline(reader, (data[pos + 2] << 8) | data[pos + 3]) + "]";
			// Each component holds flags and a glyph index, then 2 or 4 bytes of arguments chosen
			// by bit 0, then 0, 2, 4 or 8 bytes of scale chosen by bits 3, 6 and 7; bit 5 marks
			// more components. Comparing components by outline lets their glyph numbers differ
			// between the two fonts.
			pos += 4 + ((flags & 1) != 0 ? 4 : 2) + ((flags & 8) != 0 ? 2 : (flags & 0x40) != 0 ? 4 : (flags & 0x80) != 0 ? 8 : 0);
		} while ((flags & 0x20) != 0);
		return outline;
	}
}
