using System;
using System.Collections;
using System.Globalization;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
	/// <summary>
	/// The objects of a document, in the order they were added
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PDFObjectCollection : IEnumerable
	{
		private ArrayList m_Objects = new ArrayList();
		private ObjectCounter m_Counter;
		private string m_Version = "1.4";

		/// <summary>
		/// A collection that leaves its objects unnumbered
		/// </summary>
		public PDFObjectCollection()
		{
		}

		/// <summary>
		/// A collection that numbers each object it adds with the counter
		/// </summary>
		public PDFObjectCollection( ObjectCounter counter )
		{
			m_Counter = counter;
		}

		public void Add( PDFObject obj )
		{
			if( m_Counter != null )
				obj.m_Number = m_Counter.Next();
			m_Objects.Add( obj );
		}

		/// <summary>
		/// The first object of the type, or null
		/// </summary>
		public PDFObject FindObject( Type type )
		{
			foreach( PDFObject obj in m_Objects )
			{
				if( type.IsInstanceOfType( obj ) )
					return obj;
			}
			return null;
		}

		public int Count
		{
			get
			{
				return m_Objects.Count;
			}
		}

		/// <summary>
		/// PDF version, "1.4" by default
		/// </summary>
		public string Version
		{
			get
			{
				return m_Version;
			}
			set
			{
				m_Version = value;
			}
		}

		public double VersionNumber
		{
			get
			{
				return double.Parse( m_Version, CultureInfo.InvariantCulture );
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_Objects.GetEnumerator();
		}
	}
}
