using System;
using System.ComponentModel;

namespace GrapeCity.PDF.Drawing.EMF
{
	/// <summary>
	/// The document that a record belongs to
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDocument
	{
	}
}
