using System;

namespace GrapeCity.PDF
{
	/// <summary>
	/// Represents an error raised by the PDF class library
	/// </summary>
	public class PDFException : Exception
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PDFException( string message ) : base( message )
		{
		}

		/// <summary>
		/// Deflating a stream returned a zlib error code
		/// </summary>
		public class ErrIncorrectFlateStream : PDFException
		{
			public ErrIncorrectFlateStream( int err )
				: base( "Incorrect flate stream (zlib error " + err + ")." )
			{
			}
		}

		/// <summary>
		/// The object was already disposed
		/// </summary>
		public class ErrAlreadyProcess : PDFException
		{
			public ErrAlreadyProcess()
				: base( "The object has already been processed." )
			{
			}
		}
	}
}
