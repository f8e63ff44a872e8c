/*
 * Writes documents to bytes and checks them with external PDF tools. It covers page sizes, pages
 * flushed in steps through a Writer, info strings, password security and permissions, the header
 * version, the trailer's keys, and a content object used after Dispose.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using Xunit;
using GrapeCity.PDF;
using GrapeCity.PDF.Objects;

public class DocumentTests
{
	[Fact]
	public void PagesHaveTheirSizes()
	{
		Document doc = new Document();
		doc.Pages.CreatePage();
		// Only the second page gets a size; the first keeps the default, which is reported as 595
		// x 842 points.
		doc.Pages.CreatePage().PaperSize = new SizeF(300, 400);
		byte[] pdf = Pdf.Write(doc);

		Pdf.Run("qpdf", "--check {0}", pdf);
		string info = Pdf.Run("pdfinfo", "-f 1 -l 2 {0}", pdf);
		Assert.Contains("Pages:           2", info);
		Assert.Matches(@"Page +1 size: +595 x 842 pts", info);
		Assert.Matches(@"Page +2 size: +300 x 400 pts", info);
	}

	[Fact]
	public void FlushedPagesAreWrittenOnce()
	{
		Document doc = new Document();
		MemoryStream ms = new MemoryStream();
		Writer writer = new Writer(doc, ms);
		Font font = new Font("DejaVu Sans", 12);
		doc.Pages.CreatePage().GetGraphics().DrawString("one", font, Brushes.Black, 10, 10);
		// The test expects each Flush to write the pages made so far and Close to end the file;
		// the count below shows that no page is written twice.
		writer.Flush();
		doc.Pages.CreatePage().GetGraphics().DrawString("two", font, Brushes.Black, 10, 10);
		writer.Flush();
		writer.Close();
		doc.Dispose();

		byte[] pdf = ms.ToArray();
		Pdf.Run("qpdf", "--check {0}", pdf);
		// The pattern needs CR LF right after /Page, so the /Type /Pages node is not counted.
		Assert.Equal(2, Regex.Matches(Pdf.Text(pdf), @"/Type /Page\r\n").Count);
		// pdftotext ends each page's text with a blank line and a form feed.
		Assert.Equal("one\n\n\ftwo\n\n\f", Pdf.Run("pdftotext", "{0} -", pdf));
	}

	[Fact]
	public void InfoShowsNonAsciiText()
	{
		Document doc = new Document();
		doc.Info.Title = "Tïtle 日本";
		doc.Info.Author = "Author (a)";
		doc.Info.Subject = "Subject";
		doc.Info.Creator = "Creator";
		doc.Info.Producer = "Producer";
		doc.Info.CreationDate = new DateTime(2020, 1, 2, 3, 4, 5);
		doc.Pages.CreatePage();

		// -rawdates prints the date as it is stored, so the written date string is compared
		// directly.
		string info = Pdf.Run("pdfinfo", "-rawdates {0}", Pdf.Write(doc));
		Assert.Contains("Title:           Tïtle 日本", info);
		Assert.Contains("Author:          Author (a)", info);
		Assert.Contains("Subject:         Subject", info);
		Assert.Contains("Creator:         Creator", info);
		Assert.Contains("Producer:        Producer", info);
		Assert.Contains("CreationDate:    D:20200102030405", info);
	}

	[Fact]
	public void SecurityNeedsTheUserPassword()
	{
		Document doc = new Document();
		doc.Info.Title = "Secret Tïtle";
		doc.Security.UserPassword = "user";
		doc.Security.OwnerPassword = "owner";
		doc.Security.PermissionPrint = false;
		doc.Security.PermissionContentCopy = false;
		doc.Pages.CreatePage().GetGraphics().DrawString("secret", new Font("DejaVu Sans", 12), Brushes.Black, 10, 10);
		byte[] pdf = Pdf.Write(doc);

		Pdf.Run("qpdf", "--password=user --check {0}", pdf);
		Pdf.Run("pdfinfo", "{0}", pdf, 1);
		string info = Pdf.Run("pdfinfo", "-upw user {0}", pdf);
		Assert.Contains("Title:           Secret Tïtle", info);
		// A text string in UTF-16 is big-endian, after FE FF.
		Assert.Contains("/Title <feff0053006500630072006500740020005400ef0074006c0065>", Pdf.Run("qpdf", "--password=user --decrypt --qdf {0} -", pdf));
		// Only print and copy were turned off, so the change and annotation rights stay on.
		Assert.Contains("print:no copy:no change:yes addNotes:yes algorithm:RC4", info);
		Assert.Equal("secret\n\n\f", Pdf.Run("pdftotext", "-upw user {0} -", pdf));
	}

	[Fact]
	public void VersionIsTheHeader()
	{
		Document doc = new Document();
		// By default, version 1.4 heads the file, and a set Version replaces it; the header line
		// ends in CR LF.
		Assert.StartsWith("%PDF-1.4\r\n", Pdf.Text(Pdf.Write(doc)));
		doc = new Document();
		doc.Version = "1.5";
		Assert.StartsWith("%PDF-1.5\r\n", Pdf.Text(Pdf.Write(doc)));
	}

	[Fact]
	public void TrailerNamesOnlyWhatIsThere()
	{
		Document doc = new Document();
		doc.Pages.CreatePage();
		string text = Pdf.Text(Pdf.Write(doc));
		Assert.DoesNotContain("/Info", text);
		Assert.DoesNotContain("/Encrypt", text);
		// /Size counts the xref entries, object 0 plus objects 1 to 3, and the catalog is object
		// 1.
		Assert.Contains("/Size 4\r\n/Root 1 0 R", text);

		// A security object with nothing set encrypts nothing.
		doc = new Document();
		Assert.False(doc.Security.IsSecure);
		byte[] pdf = Pdf.Write(doc);
		Assert.DoesNotContain("/Encrypt", Pdf.Text(pdf));
		// With no pages, /Kids is an empty array.
		Assert.Contains("/Kids []", Pdf.Text(pdf));
		Pdf.Run("qpdf", "--check {0}", pdf);
	}

	[Fact]
	public void ContentIsClosedAfterDispose()
	{
		Document doc = new Document();
		ContentObject content = doc.Pages.CreatePage().GetGraphics();
		content.Dispose();
		// Reading Writer on a disposed content object throws ErrAlreadyProcess.
		Assert.Throws<PDFException.ErrAlreadyProcess>(() => content.Writer);
	}
}
