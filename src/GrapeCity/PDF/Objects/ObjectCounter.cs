using System;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
	/// <summary>
	/// Gives out the object numbers of a document
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ObjectCounter
	{
		private int m_Last;

		/// <summary>
		/// The next object number: 1, 2, 3... with no gap, as the xref table needs
		/// </summary>
		internal int Next()
		{
			return ++m_Last;
		}
	}
}
