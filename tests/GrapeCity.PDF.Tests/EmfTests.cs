/*
 * Builds EMF records by hand and reads them back with Reader.Read. The tests check the order and
 * fields of polygon, poly-polygon and text records, reads that return a few bytes at a time, a
 * clip region header, a font record, filtering by type, and a truncated file. Read must read
 * eagerly, because the truncated file throws from the call itself, before any enumeration.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using Xunit;
using GrapeCity.PDF.Drawing.EMF;
using GrapeCity.PDF.Drawing.EMF.Records;
using Record = GrapeCity.PDF.Drawing.EMF.Records.Record;

public class EmfTests
{
	/// <summary>
	/// Each record is its type, then its size in bytes (8 for these two fields plus 4 for each
	/// value), then the values, all little-endian; Record(14, 0, 16, 20) is 20 bytes.
	/// </summary>
	static byte[] Record(int type, params int[] values)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write(type);
		w.Write(8 + values.Length * 4);
		foreach (int v in values)
			w.Write(v);
		return ms.ToArray();
	}

	// A header, a triangle, two polygons (a triangle and a square) and the end.
	static MemoryStream Metafile()
	{
		MemoryStream ms = new MemoryStream();
		// Points are 16-bit pairs packed with x low and y high, so (2 << 16) | 3 is x 3, y 2. The
		// poly-polygon record gives bounds, 2 polygons, 7 points, the counts 3 and 4, then the
		// seven points.
		byte[][] records = {
			Record(1, new int[20]),
			Record(86, 0, 0, 10, 10, 3, (1 << 16) | 0, (2 << 16) | 3, (4 << 16) | 5),
			Record(91, 0, 0, 10, 10, 2, 7, 3, 4, 0, 1 << 16, 1, 0, 1 << 16, (1 << 16) | 1, 1),
			Record(14, 0, 16, 20),
		};
		foreach (byte[] r in records)
			ms.Write(r, 0, r.Length);
		ms.Position = 0;
		return ms;
	}

	[Fact]
	public void RecordsComeBackInOrder()
	{
		ArrayList records = new ArrayList();
		foreach (Record rec in Reader.Read(Metafile()))
			records.Add(rec);

		Assert.Equal(4, records.Count);
		Assert.IsType<EMR_HEADER>(records[0]);
		EMR_POLYGON16 polygon = Assert.IsType<EMR_POLYGON16>(records[1]);
		Assert.Equal(3u, polygon.cpts);
		Assert.Equal(new short[] { 0, 1, 3, 2, 5, 4 }, new short[] { polygon.apts[0].x, polygon.apts[0].y, polygon.apts[1].x, polygon.apts[1].y, polygon.apts[2].x, polygon.apts[2].y });
		EMR_POLYPOLYGON16 polygons = Assert.IsType<EMR_POLYPOLYGON16>(records[2]);
		Assert.Equal(new uint[] { 3, 4 }, polygons.aPolyCounts);
		Assert.Equal(7, polygons.apts.Length);
		// Point 5 is (1 << 16) | 1, so x 1 and y 1; point 6 is 1, so x 1 and y 0.
		Assert.Equal(1, polygons.apts[5].y);
		Assert.Equal(1, polygons.apts[6].x);
		Assert.IsType<EMR_EOF>(records[3]);
		Assert.Contains("cpts = 3 (00000003)", polygon.ToString());
		Assert.Contains("rclBounds RECTL = {", polygon.ToString());
	}

	// A stream that hands out at most three bytes a call, as a network stream may.
	class TrickleStream : MemoryStream
	{
		public TrickleStream(byte[] data) : base(data) { }
		public override int Read(byte[] buffer, int offset, int count)
		{
			return base.Read(buffer, offset, Math.Min(count, 3));
		}
	}

	[Fact]
	public void ShortReadsKeepTheRecordsWhole()
	{
		ArrayList records = new ArrayList();
		foreach (Record rec in Reader.Read(new TrickleStream(Metafile().ToArray())))
			records.Add(rec);

		Assert.Equal(4, records.Count);
		Assert.Equal(5, ((EMR_POLYGON16)records[1]).apts[2].x);
		Assert.Equal(new uint[] { 3, 4 }, ((EMR_POLYPOLYGON16)records[2]).aPolyCounts);
	}

	// Text of two and of three characters, the text padded to four bytes, then a spacing each.
	[Fact]
	public void TextSpacingFollowsThePaddedText()
	{
		MemoryStream ms = new MemoryStream();
		// Offsets count from the record start: the 8-byte header, bounds, mode, two scales and the
		// EMRTEXT fields put the text at 76. "ab" is 4 bytes, so its spacing is at 80, while "abc"
		// is 6 bytes padded to 8, which puts its spacing at 84.
		foreach (byte[] r in new byte[][] {
			Record(84, 0, 0, 10, 10, 1, 0, 0, 0, 0, 2, 76, 0, 0, 0, 10, 10, 80, 0x00620061, 7, 9),
			Record(84, 0, 0, 10, 10, 1, 0, 0, 0, 0, 3, 76, 0, 0, 0, 10, 10, 84, 0x00620061, 0x63, 7, 9, 11) })
			ms.Write(r, 0, r.Length);
		ms.Position = 0;
		ArrayList records = new ArrayList();
		foreach (EMR_EXTTEXTOUTW rec in Reader.Read(ms))
			records.Add(rec.emrtext);

		Assert.Equal("ab", ((EMRTEXT)records[0]).strText);
		Assert.Equal(new int[] { 7, 9 }, ((EMRTEXT)records[0]).Dxs);
		Assert.Equal("abc", ((EMRTEXT)records[1]).strText);
		Assert.Equal(new int[] { 7, 9, 11 }, ((EMRTEXT)records[1]).Dxs);
	}

	[Fact]
	public void ClipRegionHeaderHoldsItsBounds()
	{
		// The region header is 32 bytes and holds one rectangle, so nRgnSize is 16, the size of
		// that one rectangle, and the bounds equal it.
		EMR_EXTSELECTCLIPRGN clip = (EMR_EXTSELECTCLIPRGN)Assert.Single((IEnumerable)Reader.Read(new MemoryStream(
			Record(75, 48, 5, 32, 1, 1, 16, 10, 20, 30, 40, 10, 20, 30, 40))));
		Assert.Equal(16u, clip.rgnData.rdh.nRgnSize);
		Assert.Equal(new int[] { 10, 20, 30, 40 }, new int[] { clip.rgnData.rdh.rcBound.left, clip.rgnData.rdh.rcBound.top, clip.rgnData.rdh.rcBound.right, clip.rgnData.rdh.rcBound.bottom });
	}

	// A height of 0 asks for the default height.
	[Fact]
	public void FontOfDefaultHeightIsMade()
	{
		byte[] face = new byte[64];
		Encoding.Unicode.GetBytes("DejaVu Sans").CopyTo(face, 0);
		int[] values = new int[24];
		values[0] = 1;
		values[5] = 400;
		// values[0] is the object index. The LOGFONT begins at values[1] with height 0 and has
		// weight 400 at values[5]. Its 64-byte face name, 32 UTF-16 characters, starts at byte 32.
		Buffer.BlockCopy(face, 0, values, 32, 64);
		EMR_EXTCREATEFONTINDIRECTW font = (EMR_EXTCREATEFONTINDIRECTW)Assert.Single((IEnumerable)Reader.Read(new MemoryStream(Record(82, values))));

		Assert.Equal("DejaVu Sans", font.elfw.lfFaceName);
		font.Play(null);
		font.Dispose();
	}

	[Fact]
	public void FilterKeepsOnlyItsTypes()
	{
		ArrayList records = new ArrayList();
		foreach (Record rec in Reader.Read(Metafile(), typeof(EMR_POLYPOLYGON16)))
			records.Add(rec);
		Assert.IsType<EMR_POLYPOLYGON16>(Assert.Single(records));
	}

	[Fact]
	public void RecordPastTheEndThrows()
	{
		byte[] data = Metafile().ToArray();
		// Cutting 4 bytes leaves the end record claiming 20 bytes with only 16 present.
		Array.Resize(ref data, data.Length - 4);
		Assert.Throws<InvalidDataException>(() => Reader.Read(new MemoryStream(data)));
	}
}
