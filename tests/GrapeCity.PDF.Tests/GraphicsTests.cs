/*
 * Draws text, images, rectangles and clips through the PDF Graphics, then checks the file with
 * external tools and a rendered page. The checks cover where text lands, one image object per
 * distinct image and its encoding, palettes that survive encryption and carriage-return bytes,
 * solid and tiled fills, and clip replacement. Gradient and Saved make the source images.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using Xunit;
using GrapeCity.PDF;
using PdfGraphics = GrapeCity.PDF.Drawing.Graphics;

public class GraphicsTests
{
	/// <summary>
	/// Red rises with x and green with y, from 0 toward 255, over a fixed blue of 128; at the
	/// middle of a 100 by 60 image, both red and green are 127.
	/// </summary>
	static Bitmap Gradient(int width, int height)
	{
		Bitmap bitmap = new Bitmap(width, height);
		for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++)
				bitmap.SetPixel(x, y, Color.FromArgb(x * 255 / width, y * 255 / height, 128));
		return bitmap;
	}

	/// <summary>
	/// Saving and reloading gives an image held in that format; the stream is left open because
	/// Image.FromStream needs it for the image's lifetime.
	/// </summary>
	static Image Saved(Image image, ImageFormat format)
	{
		MemoryStream ms = new MemoryStream();
		image.Save(ms, format);
		return Image.FromStream(ms);
	}

	[Fact]
	public void TextIsWhereItWasDrawn()
	{
		Document doc = new Document();
		doc.Pages.CreatePage().GetGraphics().DrawString("Latin line\nété \U0001D538", new Font("DejaVu Sans", 10), Brushes.Black, 50, 60);
		string bbox = Pdf.Run("pdftotext", "-bbox {0} -", Pdf.Write(doc));

		Assert.Matches("xMin=\"50.0+\" yMin=\"60.0+\" [^>]*>Latin<", bbox);
		// The second line starts 10 points below the first, which is the font size.
		Assert.Matches("xMin=\"50.0+\" yMin=\"70.0+\" [^>]*>été<", bbox);
		Assert.Matches("yMin=\"70.0+\" [^>]*>\U0001D538<", bbox);
	}

	[Fact]
	public void ImagesAreWrittenOnceEach()
	{
		Document doc = new Document();
		PdfGraphics g = doc.Pages.CreatePage().GetGraphics();
		Image png = Saved(Gradient(100, 60), ImageFormat.Png);
		g.DrawImage(png, 10, 10, 100, 60);
		g.DrawImage(png, 200, 10, 50, 30);
		g.DrawImage(Saved(Gradient(90, 70), ImageFormat.Jpeg), 10, 100, 90, 70);
		g.DrawImage(Saved(Gradient(50, 40), ImageFormat.Gif), 10, 200, 50, 40);
		byte[] pdf = Pdf.Write(doc);

		Pdf.Run("qpdf", "--check {0}", pdf);
		string[] rows = Pdf.Run("pdfimages", "-list {0}", pdf).Trim().Split('\n');
		// The listing has two heading lines plus one row per drawing; the PNG drawn twice repeats
		// one object number in rows 2 and 3.
		Assert.Equal(6, rows.Length);
		Assert.Matches(@"^ +1 +0 image +100 +60 +rgb +3 +8 +image +no +(\d+) +0 ", rows[2]);
		Assert.Equal(Regex.Match(rows[2], @"no +(\d+) ").Value, Regex.Match(rows[3], @"no +(\d+) ").Value);
		// The JPEG stays JPEG-encoded, and the GIF becomes a one-component indexed image.
		Assert.Matches(@"image +90 +70 +rgb +3 +8 +jpeg ", rows[4]);
		Assert.Matches(@"image +50 +40 +index +1 +8 +image ", rows[5]);

		// The picture is on the page: its top left pixel, its middle one.
		Bitmap page = Pdf.Render(pdf);
		Assert.Equal(Color.FromArgb(0, 0, 128), page.GetPixel(10, 10));
		// Page point (60, 40) is image pixel (50, 30), where red is 50 * 255 / 100 = 127 and green
		// is 30 * 255 / 60 = 127.
		Assert.InRange(page.GetPixel(60, 40).R, 120, 135);
		Assert.InRange(page.GetPixel(60, 40).G, 120, 135);
	}

	[Fact]
	public void EncryptedIndexedImageKeepsItsColours()
	{
		Document doc = new Document();
		doc.Security.UserPassword = "user";
		Bitmap ellipse = new Bitmap(60, 40);
		using (Graphics g = Graphics.FromImage(ellipse))
		{
			g.Clear(Color.White);
			g.FillEllipse(Brushes.Red, 0, 0, 60, 40);
		}
		Bitmap gif = (Bitmap)Saved(ellipse, ImageFormat.Gif);
		doc.Pages.CreatePage().GetGraphics().DrawImage(gif, 10, 10, 60, 40);
		byte[] pdf = Pdf.Write(doc);

		Pdf.Run("qpdf", "--password=user --check {0}", pdf);
		Bitmap page = Pdf.Render(pdf, "-upw user");
		// With offsets of 10, the ellipse's centre and a white corner pixel must keep their exact
		// colours.
		Assert.Equal(gif.GetPixel(30, 20).ToArgb(), page.GetPixel(40, 30).ToArgb());
		Assert.Equal(gif.GetPixel(1, 1).ToArgb(), page.GetPixel(11, 11).ToArgb());
	}

	// A palette byte 13 is a carriage return, which a literal string must not hold bare:
	// qpdf reads a bare one, with the line feed after it, as a single line feed.
	[Fact]
	public void PaletteKeepsItsCarriageReturns()
	{
		Document doc = new Document();
		Bitmap indexed = new Bitmap(20, 20, PixelFormat.Format8bppIndexed);
		ColorPalette palette = indexed.Palette;
		palette.Entries[0] = Color.FromArgb(13, 10, 200);
		indexed.Palette = palette;
		doc.Pages.CreatePage().GetGraphics().DrawImage(indexed, 10, 10, 20, 20);

		// Entry 0, with colours 13, 10 and 200, must come out as the hex bytes 0d 0a c8.
		Assert.Matches(@"/DeviceRGB\s+255\s+<0d0ac8", Pdf.Run("qpdf", "--qdf {0} -", Pdf.Write(doc)));
	}

	[Fact]
	public void RectanglesAreFilled()
	{
		Document doc = new Document();
		PdfGraphics g = doc.Pages.CreatePage().GetGraphics();
		g.FillRectangle(new SolidBrush(Color.Red), 10, 10, 50, 50);
		Bitmap tile = new Bitmap(10, 10);
		using (Graphics tg = Graphics.FromImage(tile))
		{
			tg.Clear(Color.Blue);
			tg.FillRectangle(Brushes.Lime, 0, 0, 5, 10);
		}
		g.FillRectangle(new TextureBrush(tile), 100, 10, 100, 50);
		Bitmap page = Pdf.Render(Pdf.Write(doc));

		Assert.Equal(Color.FromArgb(255, 0, 0), page.GetPixel(35, 35));
		Assert.Equal(Color.FromArgb(255, 255, 255), page.GetPixel(65, 35));
		// The tiles repeat every 10 points: green then blue, from the page's left edge.
		Assert.Equal(Color.FromArgb(0, 255, 0), page.GetPixel(122, 35));
		// x 122 and x 192 are 2 points into a tile, in the green half, and x 127 is 7 points in,
		// in the blue half; x 205 is past the fill's right edge at 200.
		Assert.Equal(Color.FromArgb(0, 0, 255), page.GetPixel(127, 35));
		Assert.Equal(Color.FromArgb(0, 255, 0), page.GetPixel(192, 35));
		Assert.Equal(Color.FromArgb(255, 255, 255), page.GetPixel(205, 35));
	}

	[Fact]
	public void ClipHidesWhatIsOutside()
	{
		Document doc = new Document();
		PdfGraphics g = doc.Pages.CreatePage().GetGraphics();
		g.SetClip(new Region(new RectangleF(50, 50, 100, 50)));
		g.FillRectangle(Brushes.Blue, 0, 0, 300, 300);
		g.DrawString("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX", new Font("DejaVu Sans", 40), Brushes.Black, 0, 200);
		g.SetClip(new Region(new RectangleF(200, 50, 50, 50)));
		g.FillRectangle(Brushes.Red, 0, 0, 300, 300);
		Bitmap page = Pdf.Render(Pdf.Write(doc));

		Assert.Equal(Color.FromArgb(0, 0, 255), page.GetPixel(100, 75));
		Assert.Equal(Color.FromArgb(255, 255, 255), page.GetPixel(100, 120));
		Assert.Equal(Color.FromArgb(255, 255, 255), page.GetPixel(40, 75));
		// Red shows inside the new rectangle, so the second SetClip replaces the first rather than
		// intersecting with it; at x 175, between the two clips, the page stays white.
		Assert.Equal(Color.FromArgb(255, 0, 0), page.GetPixel(225, 75));
		Assert.Equal(Color.FromArgb(255, 255, 255), page.GetPixel(175, 75));
		// The text at y 200 lies wholly below the first clip, so row 220 stays white.
		for (int x = 0; x < 300; x += 3)
			Assert.Equal(Color.FromArgb(255, 255, 255), page.GetPixel(x, 220));
	}
}
