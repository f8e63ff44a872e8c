/*
 * Turns a System.Drawing region into polygon outlines, one list of Point per polygon, with
 * coordinates multiplied by the magnification. For a region whose data is not 36 bytes long, it
 * fills through the region into an in-memory metafile and reads back the polygon records. If no
 * polygon is collected, the scaled bounding rectangle becomes the single outline.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace GrapeCity.PDF.Drawing.EMF
{
	using Graphics = System.Drawing.Graphics;

	/// <summary>
	/// Regionクラスから、クリッピングパスを生成する場合に用います。
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Region
	{
		/// <summary>
		/// パスの最適化処理を行います。
		/// </summary>
		private static ArrayList OptimizePoints(ArrayList pts)
		{
			return pts;
		}

		/// <summary>
		/// クリッピングパスを得る場合に用います。
		/// </summary>
		/// <param name="rgn">
		/// クリッピングパスを計算する対象の Regionクラス
		/// </param>
		/// <returns>ArrayList型の配列</returns>
		public static ArrayList[] GetClipPath(System.Drawing.Region rgn , int magnification , SizeF paperSize)
		{
			ArrayList path = new ArrayList();

			RectangleF rect;
			Graphics g = Graphics.FromHwnd(System.IntPtr.Zero);
			// The state is saved so the unit change or clip applied next can be undone before g is
			// disposed.
			GraphicsState curState = g.Save();
			if(rgn.GetRegionData().Data.Length == 36)
			{
				// Pixel units make the bounds pixel values, matching the metafile frame unit
				// below.
				g.PageUnit = GraphicsUnit.Pixel;
				rect = rgn.GetBounds(g);
				g.Restore(curState);
				g.Dispose();
			}
			else
			{
				rect = rgn.GetBounds(g);

				g.SetClip(rgn, CombineMode.Replace);
				RectangleF paperRect = rect;
				// The frame is one pixel larger on each side; bounds at (10,10) sized 100x50
				// become (9,9) sized 102x52.
				paperRect.Offset(-1,-1);
				paperRect.Width +=2 ;
				paperRect.Height +=2 ;

				IntPtr hdc = g.GetHdc();

				MemoryStream ms = new MemoryStream();
				Metafile mf = new Metafile(ms , hdc , paperRect , MetafileFrameUnit.Pixel);
				// The device context must be released before g is used again.
				g.ReleaseHdc(hdc);

				g.Restore(curState);
				g.Dispose();

				g = Graphics.FromImage(mf);
				// Scaling multiplies every recorded coordinate, which is why the bounds tests
				// below multiply by the magnification too.
				g.ScaleTransform(magnification , magnification);

				// Black is filled only where the clip allows, and the polygon records read back
				// below are taken as the region's outline.
				g.SetClip(rgn , CombineMode.Replace);
				g.IntersectClip(paperRect);
				g.FillRectangle(Brushes.Black , paperRect);

				// The recording graphics and then the metafile must be disposed before the stream is
				// read, or its records are not complete in the stream.
				g.Dispose();
				mf.Dispose();

				// The stream is rewound so the reader starts at the first record.
				ms.Seek(0 , SeekOrigin.Begin);
				Document doc = Reader.Read(
				ms , 
					typeof(Records.EMR_POLYGON16),
					typeof(Records.EMR_POLYPOLYGON16),
					typeof(Records.EMR_POLYGON),
					typeof(Records.EMR_POLYPOLYGON) ,
					typeof(Records.EMR_MODIFYWORLDTRANSFORM));

				foreach(Records.Record rec in doc)
				{
					// Records after the first world-transform record are ignored.
					if(rec is Records.EMR_MODIFYWORLDTRANSFORM)
					{
						break;
					}
					
					if(rec is Records.EMR_POLYGON16)
					{
						int overflow = 0;
						Records.EMR_POLYGON16 pg16 = (Records.EMR_POLYGON16)rec;
						ArrayList list = new ArrayList();
						foreach (Records.POINTS p in pg16.apts)
						{
							// With magnification 2 and rect.Right 50, a point with x above 100
							// counts as outside; the polygon is dropped only if every point is
							// outside.
							if(p.x < 0 || rect.Right * magnification < p.x
								|| p.y < 0 || rect.Bottom * magnification < p.y)
							{
								overflow ++;
							}
							list.Add(new Point(p.x , p.y));
						}
						if(overflow<pg16.apts.Length) path.Add(OptimizePoints(list));
					}
					else if(rec is Records.EMR_POLYGON)
					{
						Records.EMR_POLYGON pg = (Records.EMR_POLYGON)rec;
						ArrayList list = new ArrayList();
						foreach (Records.POINTL p in pg.apts)
						{
							list.Add(new Point(p.x , p.y));
						}
						path.Add(OptimizePoints(list));
					}
					else if(rec is Records.EMR_POLYPOLYGON16)
					{
						Records.EMR_POLYPOLYGON16 pg = (Records.EMR_POLYPOLYGON16)rec;
						int count = 0;
						// All polygons share one flat point array; counts {4,3} take points 0–3,
						// then 4–6.
						for (long i = 0; i < pg.nPolys; i++)
						{
							ArrayList list = new ArrayList();
							int max = (int)pg.aPolyCounts[i];
							for(int j=0; j<max; ++j)
							{
								Records.POINTS p = pg.apts[count++];
								list.Add(new Point(p.x , p.y));
							}
							path.Add(OptimizePoints(list));
						}
					}
					else if(rec is Records.EMR_POLYPOLYGON)
					{
						Records.EMR_POLYPOLYGON pg = (Records.EMR_POLYPOLYGON)rec;
						int count = 0;
						foreach (uint poly in pg.aPolyCounts)
						{
							ArrayList list = new ArrayList();
							for(int i=0; i<poly; ++i)
							{
								Records.POINTL p = pg.apts[count++];
								list.Add(new Point(p.x , p.y));
							}
							path.Add(OptimizePoints(list));
						}
					}
				}

				ms.Close();
			}

			// The top edge is moved up by one; bounds (10,20)–(30,40) at magnification 2 give
			// (20,39), (20,80), (60,80), (60,39).
			if(path.Count == 0)
			{
				ArrayList list = new ArrayList();
				list.Add(new Point((int)(rect.Left * magnification),(int)(rect.Top * magnification)-1));
				list.Add(new Point((int)(rect.Left * magnification),(int)(rect.Bottom * magnification)));
				list.Add(new Point((int)(rect.Right * magnification),(int)(rect.Bottom * magnification)));
				list.Add(new Point((int)(rect.Right * magnification),(int)(rect.Top * magnification)-1));
				path.Add(list);
			}

			return (ArrayList[])path.ToArray(typeof(ArrayList));
		}
	}
}
