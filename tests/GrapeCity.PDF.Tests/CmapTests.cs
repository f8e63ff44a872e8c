/*
 * Checks the CJK path from lookup to written font. AdobeCmap sorts characters by script into Adobe
 * collections and names a fallback font for each collection. Text that the chosen font cannot show
 * is drawn with that fallback font embedded. A table's codes come from its range data, which is
 * tested through the small ShortTable.
 */
using System;
using System.Drawing;
using Xunit;
using GrapeCity.PDF;
using GrapeCity.PDF.Font;
using OrderingType = GrapeCity.PDF.Font.AdobeCmap.OrderingType;

public class CmapTests
{
	class ShortTable : AdobeCmap.AdobeCmapBase
	{
		/// <summary>
		/// The tests below read this data as two entries: the single code 0x4e10 gives 1300, and
		/// the range 0x4e00 to 0x4e05 gives 1200 upward, so 0x4e05 gives 1205.
		/// </summary>
		public const string c_MapData = "<4e10> 1300\n<4e00> <4e05> 1200\n";
	}

	[Fact]
	public void CjkTextFallsBackToAnEmbeddedFont()
	{
		Document doc = new Document();
		Font font = new Font("DejaVu Sans", 12);
		var g = doc.Pages.CreatePage().GetGraphics();
		g.DrawString("日本語 한국어 中文", font, Brushes.Black, 10, 10);
		// The fallback font's own text, embedded too, with its widths: 1000 units an ideograph.
		g.DrawString("文字", new Font("WenQuanYi Zen Hei", 10), Brushes.Black, 10, 40);
		byte[] pdf = Pdf.Write(doc);

		string fonts = Pdf.Run("pdffonts", "{0}", pdf);
		Assert.Matches(@"WenQuanYiZenHei +CID TrueType +Identity-H +yes", fonts);
		Assert.Equal("日本語 한국어 中文\n文字", Pdf.Run("pdftotext", "{0} -", pdf).Trim());
		// At 10 points and 1000 units an ideograph, the two ideographs are 20 points wide, so a
		// box starting at x 10 ends at 30.
		Assert.Matches("xMin=\"10.0+\" yMin=\"40.0+\" xMax=\"30.0+\" [^>]*>文字<", Pdf.Run("pdftotext", "-bbox {0} -", pdf));
	}

	[Fact]
	public void ScriptsGiveTheirCollections()
	{
		Assert.Equal(OrderingType.Japan1, AdobeCmap.CheckOrderingType('あ', false));
		Assert.Equal(OrderingType.Japan1, AdobeCmap.CheckOrderingType('カ', false));
		Assert.Equal(OrderingType.Korea1, AdobeCmap.CheckOrderingType('한', false));
		Assert.Equal(OrderingType.CNS1, AdobeCmap.CheckOrderingType('ㄅ', false));
		// A Han ideograph, shared by several collections, gives the whole CJK mask rather than a
		// single collection; a code point beyond 0xFFFF is passed as an int.
		Assert.Equal(OrderingType.Mask_CJK, AdobeCmap.CheckOrderingType('中', false));
		Assert.Equal(OrderingType.Mask_CJK, AdobeCmap.CheckOrderingType(0x20000, false));
		Assert.Equal((OrderingType)0, AdobeCmap.CheckOrderingType('A', false));
		// No table maps a Latin letter, so none borrows it.
		Assert.Equal((OrderingType)0, AdobeCmap.CheckOrderingType('A', true));
		Assert.Equal("WenQuanYi Zen Hei", AdobeCmap.GetFontName(OrderingType.Korea1));
		Assert.Null(AdobeCmap.GetFontName(0));
	}

	[Fact]
	public void CodesComeFromTheTable()
	{
		Assert.Equal(0x41, AdobeCmap.GetCode('A', OrderingType.Ascii));
		Assert.Equal(0, AdobeCmap.GetCode('한', OrderingType.Korea1));
		Assert.Equal(0, AdobeCmap.GetCode('中', OrderingType.GB1));

		ShortTable table = new ShortTable();
		Assert.Equal(1200, table.GetCode(0x4e00));
		Assert.Equal(1205, table.GetCode(0x4e05));
		Assert.Equal(1300, table.GetCode(0x4e10));
		// 0x4e06 falls just past the range and before the single code, and 0x3000 is below every
		// entry, so both give 0.
		Assert.Equal(0, table.GetCode(0x4e06));
		Assert.Equal(0, table.GetCode(0x3000));
	}
}
