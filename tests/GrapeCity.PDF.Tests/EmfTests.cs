using System;
using System.IO;
using System.Collections;
using Xunit;
using GrapeCity.PDF.Drawing.EMF;
using GrapeCity.PDF.Drawing.EMF.Records;
using Record = GrapeCity.PDF.Drawing.EMF.Records.Record;

public class EmfTests
{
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
		Assert.Equal(1, polygons.apts[5].y);
		Assert.Equal(1, polygons.apts[6].x);
		Assert.IsType<EMR_EOF>(records[3]);
		Assert.Contains("cpts = 3 (00000003)", polygon.ToString());
		Assert.Contains("rclBounds RECTL = {", polygon.ToString());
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
		Array.Resize(ref data, data.Length - 4);
		Assert.Throws<InvalidDataException>(() => Reader.Read(new MemoryStream(data)));
	}
}
