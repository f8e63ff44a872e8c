/*
 * Names the EMF record type numbers and the sixteen binary raster operations as enums, each member
 * given its number explicitly, so a type number can be cast straight to the member of that name.
 */
using System;

namespace GrapeCity.PDF.Drawing.EMF.Records
{
	/// <summary>
	/// EMF record type numbers, named as the record classes
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public enum RecordType
	{
		/// <summary>
		/// The values have gaps; casting a number that is not listed gives an unnamed value, for
		/// which Enum.IsDefined returns false.
		/// </summary>
		EMR_HEADER = 1,
		EMR_POLYGON = 3,
		EMR_POLYPOLYGON = 8,
		EMR_SETWINDOWEXTEX = 9,
		EMR_SETWINDOWORGEX = 10,
		EMR_SETVIEWPORTEXTEX = 11,
		EMR_EOF = 14,
		EMR_SETMAPMODE = 17,
		EMR_SETBKMODE = 18,
		EMR_SETPOLYFILLMODE = 19,
		EMR_SETROP2 = 20,
		EMR_SETSTRETCHBLTMODE = 21,
		EMR_SETTEXTALIGN = 22,
		EMR_SETTEXTCOLOR = 24,
		EMR_SETBKCOLOR = 25,
		EMR_INTERSECTCLIPRECT = 30,
		EMR_SAVEDC = 33,
		EMR_RESTOREDC = 34,
		EMR_MODIFYWORLDTRANSFORM = 36,
		EMR_SELECTOBJECT = 37,
		EMR_DELETEOBJECT = 40,
		EMR_SELECTPALETTE = 48,
		EMR_SETMITERLIMIT = 58,
		EMR_BEGINPATH = 59,
		EMR_ENDPATH = 60,
		EMR_GDICOMMENT = 70,
		EMR_EXTSELECTCLIPRGN = 75,
		EMR_BITBLT = 76,
		EMR_STRETCHDIBITS = 81,
		EMR_EXTCREATEFONTINDIRECTW = 82,
		EMR_EXTTEXTOUTW = 84,
		EMR_POLYGON16 = 86,
		EMR_POLYPOLYGON16 = 91,
		EMR_SETICMMODE = 98,
	}

	/// <summary>
	/// Binary raster operations (EMR_SETROP2)
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public enum ROP2
	{
		/// <summary>
		/// The values run from 1 to 16 without a gap, so any number in that range casts to a named
		/// member.
		/// </summary>
		R2_BLACK = 1,
		R2_NOTMERGEPEN = 2,
		R2_MASKNOTPEN = 3,
		R2_NOTCOPYPEN = 4,
		R2_MASKPENNOT = 5,
		R2_NOT = 6,
		R2_XORPEN = 7,
		R2_NOTMASKPEN = 8,
		R2_MASKPEN = 9,
		R2_NOTXORPEN = 10,
		R2_NOP = 11,
		R2_MERGENOTPEN = 12,
		R2_COPYPEN = 13,
		R2_MERGEPENNOT = 14,
		R2_MERGEPEN = 15,
		R2_WHITE = 16,
	}
}
