/*
 * Writes documents and reads their streams back to check which ones get deflated. A large content
 * stream and an embedded font file must decode to the same bytes. A tiny content stream and an
 * incompressible noise image must stay raw. A long image with an incompressible tail must decode
 * to its full length with its last byte intact.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Xunit;
using GrapeCity.PDF;
using GrapeCity.PDF.Objects;

public class FlateTests
{
	/// <summary>
	/// Only the first GetStreamLength bytes of the buffer are the content.
	/// </summary>
	static byte[] Content(PageObject page)
	{
		ContentObject content = page.Content;
		return content.GetStream().Take(content.GetStreamLength()).ToArray();
	}

	[Fact]
	public void StreamsAreDeflatedWhereSmaller()
	{
		Document doc = new Document();
		// The "*" entry embeds every font, which produces the font file stream checked below.
		doc.Resources.EmbedFonts = new string[] { "*" };
		Font font = new Font("DejaVu Sans", 8);

		// Over 64 KB of content, a few bytes of content, and noise that does not compress.
		PageObject big = doc.Pages.CreatePage();
		for (int i = 0; i < 1500; i++)
			big.GetGraphics().DrawString("line " + i, font, Brushes.Black, 10, i % 800);
		PageObject small = doc.Pages.CreatePage();
		small.GetGraphics().FillRectangle(Brushes.Black, 0, 0, 1, 1);
		Random random = new Random(1);
		Bitmap noise = new Bitmap(160, 160);
		for (int y = 0; y < noise.Height; y++)
			for (int x = 0; x < noise.Width; x++)
				noise.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
		doc.Pages.CreatePage().GetGraphics().DrawImage(noise, 0, 0, 160, 160);

		byte[] pdf = Pdf.Write(doc);
		byte[] bigContent = Content(big), smallContent = Content(small);
		Assert.True(bigContent.Length > 65536);
		Pdf.Run("qpdf", "--check {0}", pdf);

		var streams = Pdf.Streams(pdf);
		Assert.Equal(bigContent, streams.Single(s => s.Number == big.Content.Number).Decoded());
		Pdf.Stream raw = streams.Single(s => s.Number == small.Content.Number);
		Assert.DoesNotContain("/Filter", raw.Dictionary);
		Assert.Equal(smallContent, raw.Data);
		Pdf.Stream image = streams.Single(s => s.Dictionary.Contains("/Subtype /Image"));
		Assert.DoesNotContain("/Filter", image.Dictionary);
		// 160 by 160 pixels at 3 bytes each is 76,800 bytes, stored as they are.
		Assert.Equal(160 * 160 * 3, image.Data.Length);
		// A TrueType file begins 00 01 00 00, which singles out the font file among the streams.
		Pdf.Stream fontFile = streams.Single(s => Pdf.Text(s.Decoded()).StartsWith("\0\u0001\0\0"));
		Assert.Contains("/FlateDecode", fontFile.Dictionary);
		Assert.True(fontFile.Data.Length < fontFile.Decoded().Length);
	}

	[Fact]
	public void DeflatedStreamKeepsItsEnd()
	{
		// 100 white rows, then 1,000 rows of noise that do not compress: at the end the
		// deflater holds back more than one 4,096-byte buffer.
		Document doc = new Document();
		Bitmap bitmap = new Bitmap(1024, 1100, PixelFormat.Format24bppRgb);
		BitmapData data = bitmap.LockBits(new Rectangle(0, 0, 1024, 1100), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
		// At 24 bits a pixel, a 1024-pixel row is 3,072 bytes, already a multiple of 4, so the
		// buffer covers all 1,100 rows; the first 100 rows are set white.
		byte[] pixels = new byte[data.Stride * 1100];
		new Random(1).NextBytes(pixels);
		for (int i = 0; i < data.Stride * 100; i++)
			pixels[i] = 0xFF;
		Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
		bitmap.UnlockBits(data);
		doc.Pages.CreatePage().GetGraphics().DrawImage(bitmap, 0, 0, 1024, 1100);

		Pdf.Stream image = Pdf.Streams(Pdf.Write(doc)).Single(s => s.Dictionary.Contains("/Subtype /Image"));
		Assert.Contains("/FlateDecode", image.Dictionary);
		byte[] samples = image.Decoded();
		Assert.Equal(1024 * 1100 * 3, samples.Length);
		// 1024 by 1100 by 3 gives 3,379,200 samples. The last one is the blue of the bottom right
		// pixel, so a lost tail fails either here or in the length check.
		Assert.Equal(bitmap.GetPixel(1023, 1099).B, samples[samples.Length - 1]);
	}
}
