/*
 * Writes a one-page PDF to the single path given: document info, a line of navy text and a
 * generated 120 by 80 bitmap scaled to 240 by 160 points.
 */
using System;
using System.IO;
using System.Drawing;
using GrapeCity.PDF;
using GrapeCity.PDF.Objects;

// Writes a one-page PDF: document info, a line of text and an image.
class Program
{
	static int Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: Example.exe output.pdf");
			return 1;
		}

		Document doc = new Document();
		doc.Info.Title = "Example";
		doc.Info.Author = "GrapeCity.PDF";

		PageObject page = doc.Pages.CreatePage();
		GrapeCity.PDF.Drawing.Graphics g = page.GetGraphics();

		using (System.Drawing.Font font = new System.Drawing.Font("DejaVu Sans", 24))
			g.DrawString("Hello, PDF!", font, Brushes.Navy, 72, 72);

		using (Bitmap image = new Bitmap(120, 80))
		{
			for (int y = 0; y < image.Height; y++)
				for (int x = 0; x < image.Width; x++)
					image.SetPixel(x, y, Color.FromArgb(x * 2, y * 3, 160));
			g.DrawImage(image, 72, 130, 240, 160);

			using (FileStream fs = new FileStream(args[0], FileMode.Create))
				Writer.Write(doc, fs);
		}
		doc.Dispose();
		Console.WriteLine("Wrote " + args[0]);
		return 0;
	}
}
