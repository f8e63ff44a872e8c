using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.PDF.Drawing.EMF.Records;

namespace GrapeCity.PDF.Drawing.EMF
{
	/// <summary>
	/// The records read from an enhanced metafile, in the order of reading
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Document : IDocument, IEnumerable
	{
		private ArrayList m_Records = new ArrayList();

		public void Add( Record record )
		{
			m_Records.Add( record );
		}

		public IEnumerator GetEnumerator()
		{
			return m_Records.GetEnumerator();
		}
	}
}
