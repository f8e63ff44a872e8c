/*
 * Describes EMF records as classes whose public fields mirror their binary layout, and fills them
 * by reflection. Record.Read walks the public instance fields in the order reflection returns
 * them, decoding numbers with BitConverter and building nested record fields recursively.
 * Subclasses override Read to call the base first and then parse strings, arrays and other
 * variable parts. A marker attribute lets one field also set ObjectID, Play lets a record act on a
 * Graphics, and ToString dumps a record and its nested records as indented text.
 */
using System;
using System.Reflection;
using System.Drawing;

namespace GrapeCity.PDF.Drawing.EMF.Records
{
	using Font = System.Drawing.Font;
	using Graphics = System.Drawing.Graphics;

	/// <summary>
	/// Pure marker with no data: when Record.Read meets an int or uint field carrying it, the value
	/// is copied into ObjectID as well.
	/// </summary>
	[AttributeUsage( AttributeTargets.All )]
	class ObjectIDAttribute : Attribute
	{
	}



	/// <summary>
	/// Base for every record and nested structure here; the reader calls SetDocument before Read,
	/// and subclasses add fields or override Read, Play and Dispose.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class Record : IDisposable
	{
		private IDocument m_Document;

		/// <summary>
		/// Drops the document reference; a record that made a GDI+ object disposes it as well.
		/// </summary>
		public virtual void Dispose()
		{
			m_Document = null;
		}

		internal void SetDocument( IDocument doc )
		{
			m_Document = doc;
		}

		/// <summary>
		/// Stays -1 unless Read meets a field marked with ObjectIDAttribute; in this file only the
		/// font record's ihFont carries it.
		/// </summary>
		protected int m_ObjectID = -1;
		public int ObjectID
		{
			get
			{
				return m_ObjectID;
			}
		}


		/// <summary>
		/// Returns the count of bytes consumed from pos, which callers add to their own position.
		/// An override calls this first and reads its variable part after it. Field declaration
		/// order therefore has to follow the byte order of the record.
		/// </summary>
		public virtual int Read( byte[] buf, int pos, int len )
		{
			int ret = 0;

			foreach( FieldInfo fi in this.GetType().GetFields( BindingFlags.Public | BindingFlags.Instance ) )
			{
				int rt = 0;

				bool isObjectID = fi.GetCustomAttributes( typeof(ObjectIDAttribute), true ).Length > 0;

				// Only types deriving directly from Record count as nested. Because Read is
				// virtual, a nested type's own override runs, so EMRTEXT inside EMR_EXTTEXTOUTW
				// reads its text too. A type two levels below Record matches no branch.
				if( fi.FieldType.BaseType == typeof( Record ) )
				{
					Record rc = (Record)new System.ComponentModel.Design.Serialization.InstanceDescriptor(fi.FieldType.GetConstructor( new Type[]{} ), new System.Collections.ArrayList()).Invoke();
					rt = rc.Read( buf, pos, len );
					fi.SetValue( this, rc );
				}
				else if( fi.FieldType == typeof( byte ) )
				{
					fi.SetValue( this, buf[pos] );
					rt = 1;
				}
				else if( fi.FieldType == typeof( short ) )
				{
					fi.SetValue( this, BitConverter.ToInt16( buf, pos ) );
					rt = 2;
				}
				else if( fi.FieldType == typeof( ushort ) )
				{
					fi.SetValue( this, BitConverter.ToUInt16( buf, pos ) );
					rt = 2;
				}
				else if( fi.FieldType == typeof( int ) )
				{
					int ival = BitConverter.ToInt32( buf, pos );

					fi.SetValue( this, ival );

					if( isObjectID )
						m_ObjectID = ival;

					rt = 4;
				}
				else if( fi.FieldType == typeof( uint ) )
				{
					uint ival = BitConverter.ToUInt32( buf, pos );

					fi.SetValue( this, ival );

					// For example, ihFont on the font record is a uint and so lands here, setting
					// ObjectID as well as the field.
					if( isObjectID )
						m_ObjectID = (int)ival;

					rt = 4;
				}
				else if( fi.FieldType == typeof( float ) )
				{
					fi.SetValue( this, BitConverter.ToSingle( buf, pos ) );
					rt = 4;
				}


				// A field matching no branch, such as an array or a string, leaves rt at 0 and the
				// position unchanged, so overrides fill those fields themselves afterwards.
				pos += rt;
				len -= rt;
				ret += rt;
			}

			return ret;
		}

		/// <summary>
		/// Does nothing by default; the font record overrides it.
		/// </summary>
		public virtual void Play( Graphics g )
		{
		}

		public override string ToString()
		{
			return ToString( "" );
		}
		/// <summary>
		/// Each nesting level adds two spaces of indent. Byte, short and int fields are followed by
		/// their hex form padded to 2, 4 or 8 digits, so an int of -1 prints as -1 (FFFFFFFF).
		/// </summary>
		private string ToString( string spc )
		{
			string ret = "";

			ret += GetType().Name + " = {\n";


			foreach( MemberInfo smi in this.GetType().GetMembers( BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.GetProperty ) )
			{
				if( smi is FieldInfo )
				{
					FieldInfo fi = (FieldInfo)smi;

					object ov = fi.GetValue( this );

					// A nested record prints its type name on the field's line and then its
					// members one level deeper.
					if( fi.FieldType.BaseType == typeof( Record ) )
						ret += spc + "  " + fi.Name + " " + ((Record)ov).ToString( spc + "  " );
					else if( fi.FieldType == typeof( byte ) )
						ret += spc + "  " + fi.Name + " = " + ov + string.Format( " ({0:X2})\n", ov );
					else if( fi.FieldType == typeof( short ) || fi.FieldType == typeof( ushort ) )
						ret += spc + "  " + fi.Name + " = " + ov + string.Format( " ({0:X4})\n", ov );
					else if( fi.FieldType == typeof( int ) || fi.FieldType == typeof( uint ) )
						ret += spc + "  " + fi.Name + " = " + ov + string.Format( " ({0:X8})\n", ov );
					else
						ret += spc + "  " + fi.Name + " = " + ov + "\n";
				}
				else if( smi is PropertyInfo )
				{
					PropertyInfo pi = (PropertyInfo)smi;
					// A getter that throws is caught and printed as its declaring type's name
					// followed by [], and the dump continues with the next member.
					try
					{
						object ov = pi.GetValue( this, null );
						ret += spc + "  " + pi.Name + " = " + ov + "\n";
					}
					catch( Exception )
					{
						ret += spc + "  " + pi.Name + " = " + pi.DeclaringType.Name + "[]\n";
					}
				}
			}

			ret += spc + "}\n";

			return ret;
		}
	}

	/// <summary>
	/// Read consumes 16 bytes, one int per edge.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class RECTL : Record
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	/// <summary>
	/// Read consumes 4 bytes, two shorts.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class POINTS : Record
	{
		public short x;
		public short y;
	}

	/// <summary>
	/// Read consumes 8 bytes, two ints.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class POINTL : Record
	{
		public int x;
		public int y;
	}

	/// <summary>
	/// Read consumes 8 bytes, two ints.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class SIZEL : Record
	{
		public int cx;
		public int cy;
	}

	/// <summary>
	/// Read consumes 24 bytes, six floats.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class XFORM : Record
	{
		public float eM11;
		public float eM12;
		public float eM21;
		public float eM22;
		public float eDx;
		public float eDy;
	}

	/// <summary>
	/// Four uints plus the nested 16-byte RECTL make 32 bytes.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class RGNDATAHEADER : Record
	{
		public uint dwSize;
		public uint iType;
		public uint nCount;
		public uint nRgnSize;
		public RECTL rcBound;
	}

	/// <summary>
	/// Read stops after the 32-byte header; no further bytes are parsed by this class.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class RGNDATA : Record
	{
		public RGNDATAHEADER rdh;
	}

	/// <summary>
	/// Five ints and eight bytes give the 28 bytes the base Read consumes before the face name.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class LOGFONT : Record
	{
		public int lfHeight;
		public int lfWidth;
		public int lfEscapement;
		public int lfOrientation;
		public int lfWeight;
		public byte lfItalic;
		public byte lfUnderline;
		public byte lfStrikeOut;
		public byte lfCharSet;
		public byte lfOutPrecision;
		public byte lfClipPrecision;
		public byte lfQuality;
		public byte lfPitchAndFamily;
		/// <summary>
		/// Private, so the base Read never touches it; only the override fills it.
		/// </summary>
		private string m_lfFaceName;
		public string lfFaceName
		{
			get
			{
				return m_lfFaceName;
			}
		}


		/// <summary>
		/// After the 28 fixed bytes, the face name takes 64 bytes of UTF-16, which is 32
		/// characters, cut at the first NUL. The result is 92. A name with no NUL in those bytes
		/// makes IndexOf return -1 and Substring throw.
		/// </summary>
		public override int Read( byte[] buf, int pos, int len )
		{
			int ret = 0;

			int rt = base.Read( buf, pos, len );
			pos += rt;
			ret += rt;

			m_lfFaceName = System.Text.Encoding.Unicode.GetString( buf, pos, 64 );
			m_lfFaceName = m_lfFaceName.Substring( 0, m_lfFaceName.IndexOf( '\0' ) );

			rt = 64;
			ret += rt;

			return ret;
		}
	}

	/// <summary>
	/// Fixed part is 40 bytes: an 8-byte point, four 4-byte values and a 16-byte RECTL.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMRTEXT : Record
	{
		public POINTL ptlReference;
		public int nChars;
		public uint offString;
		public uint fOptions;
		public RECTL rcl;
		public uint offDx;


		private string m_strText;
		public string strText
		{
			get
			{
				return m_strText;
			}
		}

		private System.Collections.ArrayList m_Dxs = new System.Collections.ArrayList();
		/// <summary>
		/// Every get copies the list into a new array, so edits to the returned array do not reach
		/// the record.
		/// </summary>
		public int[] Dxs
		{
			get
			{
				return (int[])m_Dxs.ToArray( typeof(int) );
			}
		}


		/// <summary>
		/// Reads the UTF-16 text from the bytes right after the 40 fixed bytes, then one int per
		/// character after padding. The result adds up the fixed bytes, the padded text and the
		/// spacing values.
		/// </summary>
		public override int Read( byte[] buf, int pos, int len )
		{
			int ret = 0;

			int rt = base.Read( buf, pos, len );
			pos += rt;
			len -= rt;
			ret += rt;

			// Rejects a count the remaining bytes cannot hold; with len 10, at most 5 characters
			// pass. A negative len means the fixed part already ran past the record.
			if( nChars < 0 || len < 0 || nChars > len / 2 )
				throw new ArgumentException( "Invalid EMF text length." );

			m_strText = System.Text.Encoding.Unicode.GetString( buf, pos, nChars * 2 );

			// The text is padded to a multiple of four bytes before the spacing values; with nChars
			// 5 that is 12 bytes, then 20 bytes of Dxs, one 4-byte value per character.
			rt = ( nChars * 2 + 3 ) & ~3;
			pos += rt;
			ret += rt;

			for( int i = 0; i < nChars; i++ )
				m_Dxs.Add( BitConverter.ToInt32( buf, pos + i * 4 ) );

			rt = nChars * 4;
			pos += rt;
			ret += rt;

			return ret;
		}
	}

	/// <summary>
	/// Read consumes 40 bytes in declaration order.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class BITMAPINFOHEADER : Record
	{
		public uint biSize;
		public int biWidth;
		public int biHeight;
		public ushort biPlanes;
		public ushort biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
	}




	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_POLYGON : Record
	{
		public RECTL rclBounds;
		public uint cpts;
		public POINTL[] apts;

		/// <summary>
		/// The base reads the 20 fixed bytes, bounds and count; the array field is skipped there
		/// and read here at 8 bytes a point.
		/// </summary>
		public override int Read( byte[] buf, int pos, int len )
		{
			int ret = 0;

			int rt = base.Read( buf, pos, len );
			pos += rt;
			len -= rt;
			ret += rt;

			// Tested before allocating, so 6 points in 40 remaining bytes throws rather than
			// building the array. The len < 0 test comes first, so the uint cast only sees
			// non-negative values.
			if( len < 0 || cpts > (uint)len / 8 )
				throw new ArgumentException( "Invalid EMF point count." );

			apts = new POINTL[cpts];

			for( uint i = 0; i < cpts; i++ )
			{
				apts[i] = new POINTL();
				rt = apts[i].Read( buf, pos, len );
				pos	+= rt;
				len -= rt;
				ret += rt;
			}

			return ret;
		}
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_POLYGON16 : Record
	{
		public RECTL rclBounds;
		public uint cpts; //  : uint;
		public POINTS[] apts;

		/// <summary>
		/// Same layout as EMR_POLYGON but with 4-byte POINTS, so the limit is len divided by 4.
		/// </summary>
		public override int Read( byte[] buf, int pos, int len )
		{
			int ret = 0;

			int rt = base.Read( buf, pos, len );
			pos += rt;
			len -= rt;
			ret += rt;

			if( len < 0 || cpts > (uint)len / 4 )
				throw new ArgumentException( "Invalid EMF point count." );

			apts = new POINTS[cpts];

			for( uint i = 0; i < cpts; i++ )
			{
				apts[i] = new POINTS();
				rt = apts[i].Read( buf, pos, len );
				pos	+= rt;
				len -= rt;
				ret += rt;
			}

			return ret;
		}
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_POLYPOLYGON : Record
	{
		public RECTL rclBounds;
		public uint nPolys;
		public uint cpts;
		public uint[] aPolyCounts;
		public POINTL[] apts;

		/// <summary>
		/// After 24 fixed bytes come nPolys 4-byte counts, then cpts 8-byte points, each block
		/// checked against what is left. With len 40 and nPolys 2, the counts take 8 bytes and at
		/// most 4 points fit the remaining 32.
		/// </summary>
		public override int Read( byte[] buf, int pos, int len )
		{
			int ret = 0;

			int rt = base.Read( buf, pos, len );
			pos += rt;
			len -= rt;
			ret += rt;

			if( len < 0 || nPolys > (uint)len / 4 )
				throw new ArgumentException( "Invalid EMF polygon count." );

			aPolyCounts = new uint[nPolys];

			for( uint i = 0; i < nPolys; i++ )
			{
				aPolyCounts[i] = BitConverter.ToUInt32( buf, pos );

				rt = 4;
				pos	+= rt;
				len -= rt;
				ret += rt;
			}

			// len has already been reduced by the counts, so this limit applies only to the bytes
			// after them.
			if( len < 0 || cpts > (uint)len / 8 )
				throw new ArgumentException( "Invalid EMF point count." );

			apts = new POINTL[cpts];

			for( uint i = 0; i < cpts; i++ )
			{
				apts[i] = new POINTL();
				rt = apts[i].Read( buf, pos, len );
				pos	+= rt;
				len -= rt;
				ret += rt;
			}

			return ret;
		}
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_POLYPOLYGON16 : Record
	{
		public RECTL rclBounds;
		public uint nPolys;
		public uint cpts; //  : uint;
		public uint[] aPolyCounts;
		public POINTS[] apts;

		/// <summary>
		/// As EMR_POLYPOLYGON, but the points are 4-byte POINTS checked against len divided by 4.
		/// </summary>
		public override int Read( byte[] buf, int pos, int len )
		{
			int ret = 0;

			int rt = base.Read( buf, pos, len );
			pos += rt;
			len -= rt;
			ret += rt;

			if( len < 0 || nPolys > (uint)len / 4 )
				throw new ArgumentException( "Invalid EMF polygon count." );

			aPolyCounts = new uint[nPolys];

			for( uint i = 0; i < nPolys; i++ )
			{
				aPolyCounts[i] = BitConverter.ToUInt32( buf, pos );

				rt = 4;
				pos	+= rt;
				len -= rt;
				ret += rt;
			}

			if( len < 0 || cpts > (uint)len / 4 )
				throw new ArgumentException( "Invalid EMF point count." );

			apts = new POINTS[cpts];

			for( uint i = 0; i < cpts; i++ )
			{
				apts[i] = new POINTS();
				rt = apts[i].Read( buf, pos, len );
				pos	+= rt;
				len -= rt;
				ret += rt;
			}

			return ret;
		}
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETPOLYFILLMODE : Record
	{
		public uint iMode;
	}

	/// <summary>
	/// Records with no fields read nothing. The reader has already taken the whole record from the
	/// stream, so their payload is simply passed over.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SAVEDC : Record
	{
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_GDICOMMENT : Record
	{
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETICMMODE : Record
	{
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETMITERLIMIT : Record
	{
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_BEGINPATH : Record
	{
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_ENDPATH : Record
	{
	}

	/// <summary>
	/// The fixed fields read here total 80 bytes.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_HEADER : Record
	{
		public RECTL rclBounds;
		public RECTL rclFrame;

		public uint dSignature;
		public uint nVersion;
		public uint nBytes;
		public uint nRecords;
		public ushort nHandles;
		public ushort sReserved;
		public uint nDescription;
		public uint offDescription;
		public uint nPalEntries;

		public SIZEL szlDevice;

		public SIZEL szlMillimeters;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETWINDOWEXTEX : Record
	{
		public SIZEL szlExtent;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETVIEWPORTEXTEX : Record
	{
		public SIZEL szlExtent;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETWINDOWORGEX : Record
	{
		public POINTL ptlOrigin;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_EOF : Record
	{
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETMAPMODE : Record
	{
		public uint iMode;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETBKMODE : Record
	{
		public uint iMode;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETROP2 : Record
	{
		public ROP2 iMode;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETSTRETCHBLTMODE : Record
	{
		public uint iMode;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETTEXTALIGN : Record
	{
		public uint iMode;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETTEXTCOLOR : Record
	{
		public uint crColor;	// : COLORREF;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SETBKCOLOR : Record
	{
		public uint crColor;	// : COLORREF;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_INTERSECTCLIPRECT : Record
	{
		public RECTL rclClip;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_RESTOREDC : Record
	{
		public int iRelative; // : LongInt;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_MODIFYWORLDTRANSFORM : Record
	{
		public XFORM xform;
		public uint iMode;
	}

	/// <summary>
	/// ihObject has no ObjectID marker, so ObjectID stays -1 on these records.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SELECTOBJECT : Record
	{
		public uint ihObject;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_SELECTPALETTE : Record
	{
		public uint ihPal;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_DELETEOBJECT : Record
	{
		public uint ihObject;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_EXTSELECTCLIPRGN : Record
	{
		public uint cbRgnData;
		public int iMode; // : LongInt;
		public RGNDATA rgnData;
	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_BITBLT : Record
	{
		public RECTL rclBounds;
		public int xDest; // : LongInt;
		public int yDest; // : LongInt;
		public int cxDest; // : LongInt;
		public int cyDest; // : LongInt;
		public uint dwRop;
		public int xSrc; // : LongInt;
		public int ySrc; // : LongInt;
		public XFORM xformSrc;
		public uint crBkColorSrc;	// : COLORREF
		public uint iUsageSrc;
		public uint offBmiSrc;
		public uint cbBmiSrc;
		public uint offBitsSrc;
		public uint cbBitsSrc;
	}

	/// <summary>
	/// ihFont is marked, so ObjectID reports its value. elfw is read as a nested LOGFONT through
	/// its own override, which also supplies the face name.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_EXTCREATEFONTINDIRECTW : Record
	{
		[ObjectID]
		public uint ihFont;
		public LOGFONT elfw;

		private Font m_Font;

		/// <summary>
		/// Builds the font once and keeps it for later calls; nothing is drawn on g.
		/// </summary>
		public override void Play( Graphics g )
		{
			if( m_Font == null )
			{
				// The height's sign is dropped, so -16 and 16 both give a 16 pixel font; 0 asks for
				// the default font's height.
				float sz = Math.Abs(elfw.lfHeight);
				if( sz == 0 ) sz = SystemFonts.DefaultFont.Height;
				FontStyle style = FontStyle.Regular;
				if( elfw.lfItalic != 0 ) style |= FontStyle.Italic;
				if( elfw.lfStrikeOut != 0 ) style |= FontStyle.Strikeout;
				if( elfw.lfUnderline != 0 ) style |= FontStyle.Underline;
				// Weights above 400 turn bold, so 700 is bold and 400 stays regular.
				if( elfw.lfWeight > 400 ) style |= FontStyle.Bold;

				// The LOGFONT character set byte is passed as the font's GDI character set.
				m_Font = new Font( elfw.lfFaceName,
					sz,
					style,
					GraphicsUnit.Pixel,
					elfw.lfCharSet );
			}
		}

		/// <summary>
		/// Disposes the cached font and clears it, so a later Play would build a new one, then lets
		/// the base drop the document.
		/// </summary>
		public override void Dispose()
		{
			if( m_Font != null )
				m_Font.Dispose();
			m_Font = null;
			base.Dispose();
		}

	}

	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_STRETCHDIBITS : Record
	{
		public RECTL rclBounds;
		public int xDest; // : LongInt
		public int yDest; // : LongInt
		public int xSrc; // : LongInt
		public int ySrc; // : LongInt
		public int cxSrc; // : LongInt
		public int cySrc; // : LongInt
		public uint offBmiSrc; // : DWORD
		public int cbBmiSrc; // : LongInt
		public uint offBitsSrc; // : DWORD
		public int cbBitsSrc; // : LongInt
		public uint iUsageSrc; // : DWORD
		public uint dwRop; //  : DWORD
		public int cxDest; //  : LongInt
		public int cyDest; //  : LongInt


		public BITMAPINFOHEADER BmiSrc;
		public byte[] BitsSrc;

		/// <summary>
		/// The base reads 72 bytes of fixed fields plus the nested 40-byte BmiSrc, 112 in all.
		/// BitsSrc is an array, so the base skips it, and the cbBitsSrc bytes that follow are
		/// copied here.
		/// </summary>
		public override int Read( byte[] buf, int pos, int len )
		{
			int ret = 0;

			int rt = base.Read( buf, pos, len );
			pos += rt;
			len -= rt;
			ret += rt;

			// A negative size, or one past the remaining bytes, throws before allocation; a size
			// of 0 gives an empty array.
			if( cbBitsSrc < 0 || cbBitsSrc > len )
				throw new ArgumentException( "Invalid EMF bitmap size." );

			BitsSrc = new byte[cbBitsSrc];
			// Copied out because the reader reuses buf for the next record.
			Array.Copy( buf, pos, BitsSrc, 0, cbBitsSrc );

			pos += cbBitsSrc;
			ret	+= cbBitsSrc;

			return ret;
		}
	}

	/// <summary>
	/// 28 fixed bytes come first, then emrtext, whose own Read override runs through the
	/// nested-record branch and brings the text and spacing values with it.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class EMR_EXTTEXTOUTW : Record
	{
		public RECTL rclBounds;
		public uint iGraphicsMode; // : DWORD;
		public float exScale; // : single;
		public float eyScale; // : single;
		public EMRTEXT emrtext;
	}
}
