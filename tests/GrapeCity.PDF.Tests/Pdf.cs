using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using GrapeCity.PDF;

// Writes documents and reads back what the tests look at: the file's text, its stream
// objects, and what Debian's PDF tools (qpdf, poppler-utils) say of it.
static class Pdf
{
	public static byte[] Write(Document doc)
	{
		MemoryStream ms = new MemoryStream();
		Writer.Write(doc, ms);
		return ms.ToArray();
	}

	public static string Text(byte[] pdf)
	{
		return Encoding.GetEncoding(28591).GetString(pdf);
	}

	public class Stream
	{
		public int Number;
		public string Dictionary;
		public byte[] Data;

		// The data, inflated where it is deflated; the inflater checks the zlib trailer.
		public byte[] Decoded()
		{
			if (!Dictionary.Contains("/FlateDecode"))
				return Data;
			MemoryStream ms = new MemoryStream();
			new InflaterInputStream(new MemoryStream(Data)).CopyTo(ms);
			return ms.ToArray();
		}
	}

	public static List<Stream> Streams(byte[] pdf)
	{
		List<Stream> list = new List<Stream>();
		string text = Text(pdf);
		foreach (Match m in Regex.Matches(text, @"(\d+) 0 obj\r\n(<<(?:(?!endobj).)*?\r\n>>)\r\nstream\r\n", RegexOptions.Singleline))
		{
			Stream s = new Stream();
			s.Number = int.Parse(m.Groups[1].Value);
			s.Dictionary = m.Groups[2].Value;
			int length = int.Parse(Regex.Match(s.Dictionary, @"/Length (\d+)").Groups[1].Value);
			s.Data = new byte[length];
			Array.Copy(pdf, m.Index + m.Length, s.Data, 0, length);
			list.Add(s);
		}
		return list;
	}

	// Runs a tool on the PDF, saved to a temporary file, and returns what it printed.
	public static string Run(string tool, string args, byte[] pdf)
	{
		return Run(tool, args, pdf, 0);
	}

	public static string Run(string tool, string args, byte[] pdf, int exitCode)
	{
		string path = Path.GetTempFileName();
		File.WriteAllBytes(path, pdf);
		try
		{
			ProcessStartInfo psi = new ProcessStartInfo(tool, args.Replace("{0}", "\"" + path + "\""));
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			psi.StandardOutputEncoding = Encoding.UTF8;
			using (Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
				p.WaitForExit();
				if (p.ExitCode != exitCode)
					throw new Exception(tool + " " + args + " exited " + p.ExitCode + ": " + output);
				return output;
			}
		}
		finally
		{
			File.Delete(path);
		}
	}

	// The page rendered at 72 dpi, one pixel a point; options such as "-upw user" go to pdftoppm.
	public static System.Drawing.Bitmap Render(byte[] pdf, string options = "")
	{
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(dir);
		try
		{
			Run("pdftoppm", options + " -r 72 -png -singlefile {0} \"" + Path.Combine(dir, "page") + "\"", pdf);
			using (System.Drawing.Image image = System.Drawing.Image.FromFile(Path.Combine(dir, "page.png")))
				return new System.Drawing.Bitmap(image);
		}
		finally
		{
			Directory.Delete(dir, true);
		}
	}
}
