using System;
using System.Drawing;
using System.Collections;
using System.Globalization;
using System.ComponentModel;
using GrapeCity.PDF.Objects;

namespace GrapeCity.PDF.Drawing
{
	using Font = System.Drawing.Font;

	/// <summary>
	/// Draws on a page: writes the page's content stream. Units are points, with the origin at
	/// the top left of the page.
	/// </summary>
	public class Graphics : ContentObject
	{
		// Clip paths come in units times this.
		private const int c_Magnification = 10;

		// True while a clip's q is open.
		private bool m_Clipped;

		/// <summary>
		/// The System.Drawing.Graphics is taken as given; nothing is drawn through it.
		/// </summary>
		internal Graphics(PageObject page, System.Drawing.Graphics g)
			: base(page)
		{
		}

		public override string ToString()
		{
			return base.ToString() + "(Graphics)";
		}

		#region DrawString
		/// <summary>
		/// Draws the text with its top left at (x, y); a line feed starts a new line.
		/// </summary>
		public void DrawString(string s, Font font, Brush brush, float x, float y)
		{
			ResourcesObject res = m_Page.Resource;
			FontObject fontObject = res.GetFontObject(font);
			fontObject.LoadFontData(res.ResourceManager.IsEmbed(font.Name));
			int width;
			string text = fontObject.SetUseTextMultiLine(s, res, out width);
			if (text.Length == 0)
				return;

			float size = font.SizeInPoints;
			float baseline = Top(y) - fontObject.BaseLine * size / 1000;
			Writer.Write("BT\n" + FillColor(brush) + F(size) + " 0 0 " + F(size) + " " + F(x) + " " + F(baseline) + " Tm\n");
			Writer.Write(text + "\nET\n");
		}
		#endregion

		#region DrawImage
		public void DrawImage(Image image, float x, float y, float width, float height)
		{
			ImageObject img = m_Page.Resource.UseImageObject(image);
			Writer.Write("q " + F(width) + " 0 0 " + F(height) + " " + F(x) + " " + F(Top(y) - height) + " cm /" + img.Name + " Do Q\n");
		}
		#endregion

		#region FillRectangle
		/// <summary>
		/// Fills with a SolidBrush's colour, or tiles a TextureBrush's image.
		/// </summary>
		public void FillRectangle(Brush brush, float x, float y, float width, float height)
		{
			string fill;
			if (brush is TextureBrush)
				fill = "/Pattern cs /" + m_Page.Resource.UsePatternObject((TextureBrush)brush).Name + " scn ";
			else
				fill = FillColor(brush);
			Writer.Write("q " + fill + F(x) + " " + F(Top(y) - height) + " " + F(width) + " " + F(height) + " re f Q\n");
		}
		#endregion

		#region SetClip
		/// <summary>
		/// Clips what is drawn after it to the region, until the next SetClip.
		/// </summary>
		public void SetClip(System.Drawing.Region region)
		{
			ArrayList[] paths = EMF.Region.GetClipPath(region, c_Magnification, m_Page.PaperSize);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(m_Clipped ? "Q q\n" : "q\n");
			foreach (ArrayList path in paths)
			{
				for (int i = 0; i < path.Count; i++)
				{
					Point p = (Point)path[i];
					sb.Append(F((float)p.X / c_Magnification) + " " + F(Top((float)p.Y / c_Magnification)) + (i == 0 ? " m\n" : " l\n"));
				}
				sb.Append("h\n");
			}
			sb.Append("W n\n");
			Writer.Write(sb.ToString());
			m_Clipped = true;
		}
		#endregion

		#region Commit
		/// <summary>
		/// Closes an open clip before the stream's length is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Commit()
		{
			if (m_Clipped)
				Writer.Write("Q\n");
			m_Clipped = false;
			base.Commit();
		}
		#endregion

		#region helper
		// The page's y, which grows upward, for a y from the top.
		private float Top(float y)
		{
			return m_Page.PaperSize.Height - y;
		}

		// A SolidBrush's colour as a fill colour, black for other brushes.
		private static string FillColor(Brush brush)
		{
			Color c = (brush is SolidBrush ? ((SolidBrush)brush).Color : System.Drawing.Color.Black);
			return F(c.R / 255f) + " " + F(c.G / 255f) + " " + F(c.B / 255f) + " rg\n";
		}

		private static string F(float v)
		{
			return v.ToString("0.###", CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
