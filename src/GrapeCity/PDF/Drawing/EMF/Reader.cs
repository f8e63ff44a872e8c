/*
 * Parses an EMF stream one record at a time. Each 8-byte header gives a type and a total size, and
 * the body is read into one reused buffer. The type's RecordType name is matched to a class in the
 * Records namespace. That class is built, linked to the resulting Document, filled by its Read and
 * added in stream order.
 */
using System;
using System.IO;
using System.ComponentModel;
using GrapeCity.PDF.Drawing.EMF.Records;

namespace GrapeCity.PDF.Drawing.EMF
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Reader
	{
		public static Document Read(Stream strm, params Type[] targetRecords)
		{
			Document doc = new Document();
			byte[] buf = new byte[4096];
			string typePrefix = typeof(Record).ToString();
			// Keeps the namespace up to and including its last dot, so a RecordType value named
			// EMR_EOF resolves to the EMR_EOF class beside Record.
			typePrefix = typePrefix.Substring( 0, typePrefix.LastIndexOf( "." ) + 1);

			while( ReadFully( strm, buf, 8 ) == 8 )
			{
				int type = BitConverter.ToInt32( buf, 0 );
				// The stored size includes the 8 header bytes, so a 24-byte record leaves a
				// 16-byte body.
				int size = BitConverter.ToInt32( buf, 4 ) - 8;

				if( size < 0 || ( strm.CanSeek && size > strm.Length - strm.Position ) )
					throw new InvalidDataException( "Invalid EMF record size." );

				// All records share this buffer, so a record's Read must copy out any bytes it
				// keeps.
				if( buf.Length < size )
					buf = new byte[ size + 4096 ];

				if( ReadFully( strm, buf, size ) < size )
					throw new InvalidDataException( "Invalid EMF record size." );

				// A value with no matching class gives null, and its body, already consumed, is
				// dropped.
				Type recordType = Type.GetType( typePrefix + (RecordType)type );

				if( recordType != null )
				{
					bool target = true;

					if( targetRecords != null && targetRecords.Length > 0 )
					{
						target = false;

						
						foreach( Type tp in targetRecords )
						{
							if( tp == recordType )
							{
								target = true;
								break;
							}
						}

					}

					if( target )
					{
						Record record = (Record)new System.ComponentModel.Design.Serialization.InstanceDescriptor( recordType.GetConstructor( new Type[]{} ), new System.Collections.ArrayList() ).Invoke();
						record.SetDocument( doc );
						record.Read( buf, 0, size );
						doc.Add( record );
					}
				}
			}

			return doc;
		}

		// A stream may hand out fewer bytes than asked for, so reading goes on until count
		// bytes are in or the stream ends; the number read is returned.
		private static int ReadFully( Stream strm, byte[] buf, int count )
		{
			int read = 0, n;
			while( read < count && ( n = strm.Read( buf, read, count - read ) ) > 0 )
				read += n;
			return read;
		}
	}
}
