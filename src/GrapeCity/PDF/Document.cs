/*
 * Builds a PDF document as one shared object collection. The constructor ties the collection to a
 * counter, hands it to both the resource manager and the page tree, and adds the root and pages
 * objects. The info and security objects join the same collection on first use, and Dispose
 * disposes every collected object before the resource manager.
 */
using System;
using System.ComponentModel;

using GrapeCity.PDF.Objects;

namespace GrapeCity.PDF
{
	/// <summary>
	/// Represents document
	/// </summary>
	public class Document : IDisposable
	{
		internal ObjectCounter ObjectCounter;

		PagesObject m_Pages;
		ResourceManager m_ResourceManager;
		PDFObjectCollection m_Objects;
		InfoObject m_Info;
		SecurityObject m_Security;


		/// <summary>
		/// Constructor
		/// </summary>
		public Document()
		{
			ObjectCounter = new ObjectCounter();

			// The counter is made first because the collection is built on it. The resource
			// manager and the pages object then receive this same collection, so anything they add
			// sits beside the root.
			m_Objects = new PDFObjectCollection( ObjectCounter );
			m_ResourceManager = new ResourceManager( m_Objects );
			m_Pages = new PagesObject( m_ResourceManager, m_Objects );

			m_Objects.Add( new RootObject( m_Pages ) );
			m_Objects.Add( m_Pages );
		}
		
		/// <summary>
		/// Dispose PDF document
		/// </summary>
		public void Dispose()
		{
			foreach( PDFObject obj in m_Objects )
				obj.Dispose();

			m_ResourceManager.Dispose();
		}

		/// <summary>
		/// Document version string
		/// </summary>
		public string Version
		{
			get
			{
				return m_Objects.Version;
			}
			set
			{
				m_Objects.Version = value;
			}
		}

		/// <summary>
		/// PDF information
		/// </summary>
		public InfoObject Info
		{
			get
			{
				// The first read creates the info object and adds it to Objects, so merely reading
				// the property changes the collection; later reads return that same instance.
				if ( m_Info == null )
					Objects.Add( m_Info = new InfoObject() );
				return m_Info;
			}
		}

		/// <summary>
		/// PDF Security
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SecurityObject Security
		{
			get
			{
				if( m_Security == null )
					Objects.Add( m_Security = new SecurityObject() );
				return m_Security;
			}
		}

		/// <summary>
		/// PDF Pages
		/// </summary>
		public PagesObject Pages
		{
			get
			{
				return m_Pages;
			}
		}

		/// <summary>
		/// Resource manager
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ResourceManager Resources
		{
			get
			{
				return m_ResourceManager;
			}
		}

		/// <summary>
		/// PDF objects
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PDFObjectCollection Objects
		{
			get
			{
				return m_Objects;
			}
		}
	}
}
