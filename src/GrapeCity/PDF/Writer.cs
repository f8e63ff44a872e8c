/*
 * Serializes a Document's objects to a Stream as a PDF file: a version header, numbered indirect
 * objects, a cross-reference table and a trailer. Flush may be called repeatedly to write page and
 * content objects early and dispose of them. Close writes every object not yet written, then the
 * table and trailer, and closes the stream. Both share one table from object number to byte
 * offset, so each object goes out once and the header only on the first call. Nested writer
 * classes copy an object into themselves and write it, encrypting strings and stream data when the
 * document holds a secure SecurityObject.
 */
namespace GrapeCity.PDF
{
	#region usage
	using System;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using System.ComponentModel;
	using System.Collections;
	using System.Text.RegularExpressions;
	using GrapeCity.PDF.Streams.Flate;
	using GrapeCity.PDF.Objects;
	using GrapeCity.PDF.Font;
	#endregion

	/// <summary>
	/// Document and Stream must be set, by the constructor or the properties, before Flush or Close
	/// is called.
	/// </summary>
	public class Writer
	{

		private Document m_Document;
		private Stream m_Stream;
		/// <summary>
		/// Set by WriteHeader so the header is written only once, whichever of Flush or Close runs
		/// first.
		/// </summary>
		private bool m_WriteHeader;
		/// <summary>
		/// Maps object number to the byte offset where that object starts; key 0 holds offset 0 for
		/// the free entry. Flush and Close skip numbers already present, and Close builds the xref
		/// table from it.
		/// </summary>
		private Hashtable m_FlushObjects = new Hashtable();

		#region constructor

		public Writer()
		{
		}

		public Writer(Document doc,Stream strm)
		{
			this.m_Document = doc;
			this.m_Stream = strm;
		}

		#endregion

		#region property 

		public Document Document
		{
			get 
			{
				return this.m_Document; 
			}
			set
			{
				this.m_Document = value;
			}
		}
	
		public Stream Stream
		{
			get 
			{ 
				return this.m_Stream; 
			}
			set 
			{
				this.m_Stream = value; 
			}
		}

		#endregion
		#region Flush

		/// <summary>
		/// Writes only page and content objects not yet written, committing each first and
		/// disposing it once its bytes are out; every other object waits for Close.
		/// </summary>
		public void Flush()
		{
			SecurityObject sec = (SecurityObject)this.m_Document.Objects.FindObject( typeof(SecurityObject) );

			// 暗号化が不要な場合はnullを設定するようにした
			sec = ( sec != null && sec.IsSecure ? sec : null );
			this.WriteHeader();

			foreach ( PDFObject obj in this.m_Document.Objects )
			{
				if (m_FlushObjects.Contains(obj.Number))
					continue;
				if ((obj is PageObject) || (obj is ContentObject))
				{
					obj.Commit();

					// The offset is taken before writing, so it points at the object's "N 0 obj"
					// line.
					this.m_FlushObjects.Add(obj.Number, (int)m_Stream.Seek(0,SeekOrigin.Current));
	
					IWriter writer = null;
					if (obj is StreamObject)
					{
						writer = new WriterStreamObject(obj,sec);
					}
					else
					{
						writer = new WriterPDFObject(obj,sec);
					}
					writer.Write(this.m_Stream);

					obj.Dispose();
				}
			}
		}

		#endregion
		#region Close

		/// <summary>
		/// Must be the last call on this writer, since it ends by closing the stream.
		/// </summary>
		public void Close()
		{
			SecurityObject sec = (SecurityObject)this.m_Document.Objects.FindObject( typeof(SecurityObject) );

			// 暗号化が不要な場合はnullを設定するようにした
			sec = ( sec != null && sec.IsSecure ? sec : null );
			this.WriteHeader();

			foreach ( PDFObject obj in this.m_Document.Objects )
			{
				// Every remaining object is committed before any of them is written.
				if ( !this.m_FlushObjects.Contains(obj.Number) )
				{
					obj.Commit();
				}
			}

			foreach ( PDFObject obj in this.m_Document.Objects )
			{
				if ( !this.m_FlushObjects.Contains(obj.Number) )
				{
					this.m_FlushObjects.Add( obj.Number,(int) m_Stream.Seek(0,SeekOrigin.Current) );

					IWriter writer = null;

					// The specific types are tested before StreamObject and the plain PDFObject
					// fallback, so the first match picks the writer.
					if ( obj is Objects.FontObject.FontFileObject )
					{
						writer = new WriterFontFileObject(obj,sec);
					}
					else if ( obj is Objects.FontObject.ToUnicodeObject )
					{
						writer = new WriterToUnicodeObject(obj,sec);
					}
					else if ( obj is BinaryStreamObject )
					{
						writer = new WriterBinaryStreamObject(obj,sec);
					}
					else if ( obj is StreamObject )
					{
						writer = new WriterStreamObject(obj,sec);
					}
					else
					{
						writer = new WriterPDFObject(obj,sec);
					}
					writer.Write(this.m_Stream);
				}
			}

			int xrefpos = (int)this.m_Stream.Seek(0,SeekOrigin.Current);
			StringBuilder		sb;
			sb = new StringBuilder();
			// Row i is the offset stored under object number i, so the table lists numbers 0 up to
			// the count less one. Offset 1234 is written as "0000001234 00000 n", and row 0, from
			// WriteHeader, reads "0000000000 65535 f".
			sb.AppendFormat("xref\r\n0 {0}\r\n",this.m_FlushObjects.Count);
			for ( int i = 0 ; i < this.m_FlushObjects.Count ; i++ )
			{
				sb.AppendFormat("{0:D10} {1}\r\n",this.m_FlushObjects[i],(i==0 ? "65535 f" : "00000 n"));
			}

			byte[]	b;
			b = Encoding.ASCII.GetBytes(sb.ToString());
			this.m_Stream.Write(b,0,b.Length);

			PDFObject root = this.m_Document.Objects.FindObject(typeof(RootObject));
			sb = new StringBuilder();
			// /Size counts the document's objects plus the free entry 0.
			sb.Append("trailer\r\n<<\r\n/Size "+ (this.m_Document.Objects.Count + 1) + "\r\n/Root " + root.Number +  " 0 R\r\n");
			PDFObject info = this.m_Document.Objects.FindObject( typeof(InfoObject) );
			if ( info != null )
			{
				sb.Append("/Info " + info.Number + " 0 R\r\n");
			}
			if ( sec != null )
			{
				sb.Append("/Encrypt " + sec.Number + " 0 R\r\n");
				string	str = "";
				// The same hex of sec.Field, two digits per byte, fills both /ID entries.
				foreach ( byte x in sec.Field )
				{
					str += x.ToString("X2");
				}
				sb.Append("/ID [<" + str + "><" + str + ">]\r\n");
			}
			sb.Append(">>\r\n");
			// startxref gives the offset of the "xref" keyword, taken before the table was
			// written.
			sb.AppendFormat("startxref\r\n{0}\r\n%%EOF\r\n",xrefpos);

			b = Encoding.ASCII.GetBytes(sb.ToString());
			this.m_Stream.Write(b,0,b.Length);
			m_Stream.Close();
		}



		#endregion
		#region Write

		/// <summary>
		/// Writes the whole document in one call and closes the stream.
		/// </summary>
		public static void Write(Document doc,Stream strm)
		{
			Writer writer = new Writer(doc,strm);
			writer.Close();
		}

		#endregion
		#region WriteHeader

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected void WriteHeader()
		{
			if ( this.m_WriteHeader )
			{
				return;
			}
			
			this.m_WriteHeader = true;

			// Adds the free entry 0 with offset 0 to the offset table.
			this.m_FlushObjects.Add(0,0);
			// The version is formatted with one decimal place, so 1.4 gives "%PDF-1.4".
			byte[] header = Encoding.ASCII.GetBytes(string.Format("%PDF-{0:0.0}\r\n",this.m_Document.Version)); 
			this.m_Stream.Write(header,0,header.Length);
		}


		#endregion
		#region WriterPDFObject

		/// <summary>
		/// Writes a non-stream object: CloneTo copies obj into this instance, then its value is
		/// serialized recursively. WriteDictionary writes just the value, which WriterStreamObject
		/// uses for its stream dictionary.
		/// </summary>
		private class WriterPDFObject : PDFObject,IWriter
		{
			public WriterPDFObject(PDFObject obj,SecurityObject security)
			{
				this.m_Security = security;

				obj.CloneTo(this);
			}

			private SecurityObject m_Security;
			private Stream	m_Stream;

			#region WriteDictionary
			public void WriteDictionary(Stream strm)
			{
				this.m_Stream = strm;
				this.BuildByObject(m_Value);
			}

			#endregion

			#region Write

			void IWriter.Write(Stream strm)
			{
				this.m_Stream = strm;
				this.Write(this.m_Number + " 0 obj\r\n");
				this.BuildByObject(m_Value);
				this.Write("\r\nendobj\r\n");
			}



			#endregion

			#region Write

			private void Write(string val)
			{
				byte[] b = Encoding.ASCII.GetBytes(val);
				m_Stream.Write(b,0,b.Length);
			}

			#endregion
			#region BuildByObject

			/// <summary>
			/// The specific types are tested before PDFObject. Other PDFObjects are written through
			/// their Value, a plain array is wrapped in an ArrayObject, other non-null values go
			/// out through ToString, and null writes nothing.
			/// </summary>
			private void BuildByObject(object obj)
			{
				if ( obj is ReferenceObject )
				{
					this.BuildByReference((ReferenceObject)obj);
				}
				else if ( obj is ArrayObject )
				{
					this.BuildByArray((ArrayObject)obj);
				}
				else if ( obj is DictionaryObject )
				{
					this.BuildByDictionary((DictionaryObject)obj);
				}
				else if ( obj is StringObject )
				{
					this.BuildByStringObject((StringObject)obj);
				}
				else if ( obj is PDFObject )
				{
					this.BuildByPDFObject((PDFObject)obj);
				}
				else if ( obj is System.Array )
				{
					this.BuildByArray(new ArrayObject((object[])obj));
				}
				else if ( obj != null )
				{
					this.Write(obj.ToString());
				}
			}

			#endregion
			#region BuildByReference

			private void BuildByReference(ReferenceObject obj)
			{
				// References always use generation 0, as does every object header written here.
				this.Write(obj.Object.Number + " 0 R");
			}

			#endregion
			#region BuildByArray

			private void BuildByArray(ArrayObject obj)
			{
				// Items are separated by single spaces: values 1 and 2 give "[1 2]", and no values
				// give "[]".
				bool first = true;
				foreach ( object item in obj.Values )
				{
					this.Write(first ? "[" : " ");
					first = false;
					this.BuildByObject(item);
				}
				this.Write(first ? "[]" : "]");
			}

			#endregion
			#region BuildByDictionary

			private void BuildByDictionary(DictionaryObject obj)
			{
				this.Write("<<");
				foreach ( string key in obj.Keys )
				{
					object value = obj[key];
					// Each key starts its own line; a null value leaves just "/Key" with no
					// trailing space.
					this.Write("\r\n/" + key + (value == null ? "" : " "));
					this.BuildByObject(value);
				}
				this.Write("\r\n>>");
			}

			#endregion
			#region BuildByStringObject

			private void BuildByStringObject(StringObject obj)
			{
				Encoding coder	= Encoding.ASCII;
				// ASCII encoding replaces any non-ASCII character, so str equals obj.Value only
				// when the text is plain ASCII.
				byte[] b		= coder.GetBytes(obj.Value);
				string str		= coder.GetString(b);

				if ( this.m_Security != null )
				{
					// Text that does not round-trip through ASCII, or has its own encoding, is
					// re-encoded as UTF-16BE with its byte-order mark before encryption.
					if (!str.Equals(obj.Value) || obj.Encoding != null)
					{
						coder = Encoding.BigEndianUnicode;
        
						ArrayList ulist = new ArrayList();
						ulist.AddRange(new byte[]{0xFE, 0xFF});
						ulist.AddRange(coder.GetBytes(obj.Value));
						b = (byte[])ulist.ToArray(typeof(byte));
					}
					// The bytes are encrypted in place under the number of the object being
					// written, which for a nested string is the enclosing object.
					this.m_Security.EncryptData(this.Number,b);
					string	hex = "<";
					foreach( byte v in b )
					{
						hex += v.ToString("X2");
					}
					hex += ">";
					this.Write(hex);
				}
				else
				{
					if ( str.Equals(obj.Value) )
					{
						// ASCII text containing any character from 0x00 to 0x19 goes out as hex
						// bytes instead of a literal string.
						if ( Regex.Match(str,"[\\x00-\\x19]").Success )
						{
							str = "<";
							foreach( byte v in b )
							{
								str += v.ToString("X2");
							}
							str += ">";
							this.Write(str);
						}
						else
						{
							// Backslashes are doubled first, so the backslashes added before
							// parentheses are not doubled again.
							this.Write("(" + obj.Value.Replace("\\","\\\\").Replace("(","\\(").Replace(")","\\)") + ")");
						}
					}
					else
					{
						// Without security, non-ASCII text is written as UTF-16BE hex after the
						// FEFF mark, one code unit per char, so "é" gives <FEFF00E9>; obj.Encoding
						// is not consulted on this path.
						str = "<FEFF";
						foreach ( char v in obj.Value.ToCharArray() )
						{
							str += ((long)v).ToString("X4");
						}
						str += ">";
						this.Write(str);
					}
				}
			}

			#endregion
			#region BuildByPDFObject

			private void BuildByPDFObject(PDFObject obj)
			{
				this.BuildByObject(obj.Value);
			}

			#endregion
		}

		#endregion
		#region WriterStreamObject

		/// <summary>
		/// Writes a stream object: its dictionary, then the data between "stream" and "endstream",
		/// Flate-compressed when that is shorter and encrypted when security is set.
		/// </summary>
		private class WriterStreamObject : StreamObject,IWriter
		{
			private StreamObject m_Object;
			private SecurityObject m_Security;

			#region constructor

			public WriterStreamObject(PDFObject obj,SecurityObject security)
			{
				this.m_Object = (StreamObject)obj;
				this.m_Security = security;
				obj.CloneTo(this);
			}

			#endregion

			#region Write

			void IWriter.Write( Stream strm )
			{
				byte[] beg = Encoding.ASCII.GetBytes(this.m_Number + " 0 obj\r\n");
				strm.Write(beg,0,beg.Length);

				byte[] body = null;
				sbyte[] bodystream = null;


				int bodylen = 0;

				if ( this.GetStream() != null )
				{
					body = this.GetStream();
					bodystream = ConvertToSByte(body,0,body.Length);

					bodylen = this.GetStreamLength();

					// Length starts as the raw length and is replaced below only if the compressed
					// form is kept.
					this.Dictionary["Length"] = bodylen;

					switch ( this.m_FilterType )
					{
						case enum_FilterType.Flate :
						{
							MemoryStream	ms;
							ms = new MemoryStream();
							ZStream zs = new ZStream();
							zs.DeflateInit(JZlib.Z_DEFAULT_COMPRESSION);

							zs.next_in = bodystream;
							zs.next_in_index = 0;
							
							// ms receives every compressed byte, so ms.Length equals total_out.
							// The loop also stops once output reaches the raw length, and the size
							// check after it then keeps the raw data.
							while ( zs.total_in <= bodylen && zs.total_out < bodylen )		
							{
								int err = JZlib.Z_OK;
								sbyte[] outbuff = new sbyte[4096];
								// len counts input not yet consumed; each pass offers at most 4096
								// bytes of it, so 10000 bytes are offered 4096 at a time until
								// none is left.
								int len = bodylen - zs.next_in_index;
					
								zs.next_out = outbuff;
								zs.next_out_index = 0;
					
								// Once all input is consumed, Z_FINISH gets the whole buffer and is
								// repeated until it has handed out the final block and the trailer.
								if( len == 0 )
								{
									zs.avail_out = 4096;
									err = zs.Deflate(JZlib.Z_FINISH);					
									ms.Write(ConvertToByte(outbuff,0,zs.next_out_index),0,zs.next_out_index);
									if ( err == JZlib.Z_STREAM_END )
									{
										break; 
									}
									continue;
								}
					
								zs.avail_in = (len > 4096 ? 4096 : len);
								zs.avail_out = 4096;

								// Z_FULL_FLUSH makes each pass emit all output for the input
								// consumed so far; any result other than Z_OK aborts the write.
								err = zs.Deflate(JZlib.Z_FULL_FLUSH);
								if( err != JZlib.Z_OK )
								{
									throw new PDFException.ErrIncorrectFlateStream(err);
								}

								ms.Write(ConvertToByte(outbuff,0,zs.next_out_index),0,zs.next_out_index);
							}
							ms.Flush();

							// The compressed form is kept only if it is shorter than the raw data;
							// otherwise any Filter entry is removed and the raw bytes are written.
							if ( ms.Length < bodylen )
							{
								this.Dictionary["Length"] = ms.Length;
								this.Dictionary["Filter"] = "/FlateDecode";
								// GetBuffer can return more bytes than the data, which is why
								// bodylen, not body.Length, limits the write.
								body = ms.GetBuffer();
								bodylen = (int)ms.Length;
							}
							else
							{
								this.Dictionary.Remove("Filter");
							}
							ms.Close();
							break;
						}
					}
				}

				// The dictionary goes out through a WriterPDFObject copied from this instance, so
				// the Length and Filter set above are included.
				WriterPDFObject writer = new WriterPDFObject(this,m_Security);

				writer.WriteDictionary(strm);

				if ( body != null )
				{
					beg = Encoding.ASCII.GetBytes("\r\nstream\r\n");
					strm.Write(beg,0,beg.Length);

					if ( this.m_Security != null )
					{
						// Encryption comes after compression and changes body in place.
						this.m_Security.EncryptData(this.m_Number,body);
					}

					strm.Write(body,0,bodylen);

					beg = Encoding.ASCII.GetBytes("\r\nendstream");
					strm.Write(beg,0,beg.Length);
					body = null;
				}

				beg = Encoding.ASCII.GetBytes("\r\nendobj\r\n");
				strm.Write(beg,0,beg.Length);

			}

			/// <summary>
			/// Called only with startIndex 0 here, where it copies the first count elements; the
			/// cast keeps the bit pattern, so 200 becomes -56 and ConvertToByte turns it back into
			/// 200.
			/// </summary>
			private sbyte[] ConvertToSByte(byte[] b,int startIndex,int count)
			{
				sbyte[] result = new sbyte[count];
				for ( int i = startIndex ; i < count ;i++ )
				{
					result[i] = (sbyte)b[i];
				}

				return result;
			}

			private byte[] ConvertToByte(sbyte[] b,int startIndex,int count)
			{
				byte[] result = new byte[count];
				for ( int i = startIndex ; i < count ;i++ )
				{
					result[i] = (byte)b[i];
				}

				return result;
			}
			#endregion
		}

		#endregion
		#region WriterBinaryStreamObject

		/// <summary>
		/// Writes its byte array as an indexed RGB color space, three bytes per palette entry.
		/// </summary>
		private class WriterBinaryStreamObject : BinaryStreamObject,IWriter
		{
			private SecurityObject m_Security;
			#region constructor

			public WriterBinaryStreamObject(PDFObject obj,SecurityObject security)
			{
				this.m_Security = security;
				obj.CloneTo(this);
			}

			#endregion

			#region Write

			void IWriter.Write( Stream strm )
			{
				byte[] beg = Encoding.ASCII.GetBytes(this.m_Number + " 0 obj\r\n");
				strm.Write(beg,0,beg.Length);
				
				// The highest index is the entry count less one: 768 bytes are 256 colors, written
				// as 255.
				string str = "[/Indexed /DeviceRGB " + (((byte[])this.m_Value).Length / 3 - 1) + (this.m_Security != null ? " <" : " (");
				beg = Encoding.ASCII.GetBytes(str);
				strm.Write(beg,0,beg.Length);

				byte[] body = (byte[])this.m_Value;
				if ( this.m_Security != null )
				{
					// Encrypted bytes can be any value, so they are written as hex, as every
					// encrypted string is; the copy leaves the palette itself as it is.
					body = (byte[])body.Clone();
					this.m_Security.EncryptData(this.m_Number,body);
					foreach ( byte v in body )
					{
						beg = Encoding.ASCII.GetBytes(v.ToString("X2"));
						strm.Write(beg,0,beg.Length);
					}
				}
				else
				{
					for ( int i = 0 ; i < body.Length ; i++ )
					{
						// Parentheses and backslash are escaped so the palette bytes stay inside the
						// literal string; a carriage return is written as \r, since readers take a bare
						// one for a line feed.
						if ( body[i] == 0x28 || body[i] == 0x29 || body[i] == 0x5C || body[i] == 0x0D )
						{
							strm.WriteByte((byte)0x5C);
						}
						strm.WriteByte(body[i] == 0x0D ? (byte)0x72 : body[i]);
					}
				}

				beg = Encoding.ASCII.GetBytes((this.m_Security != null ? ">" : ")") + "]\r\nendobj\r\n");
				strm.Write(beg,0,beg.Length);
			}

			#endregion
		}

		#endregion
		#region WriterFontFileObject

		/// <summary>
		/// Regenerates the font file from the font reader, the used characters and their glyph
		/// indices, then writes it as an ordinary stream object.
		/// </summary>
		private class WriterFontFileObject : Objects.FontObject.FontFileObject,IWriter
		{
			private SecurityObject m_Security;
			#region constructor

			public WriterFontFileObject(PDFObject obj,SecurityObject security)
			{
				this.m_Security = security;
				obj.CloneTo(this);
			}

			#endregion

			#region Write

			void IWriter.Write( Stream strm )
			{
				// The memory stream is emptied first, so the new font data does not follow older
				// bytes.
				this.m_MemoryStream.SetLength(0);
				FontWriter fwriter = new FontWriter ( this.m_FontReader );
				fwriter.SetUsedChar ( this.m_useChars,this.m_glyphIdxs,this.m_DontOptimize );
				fwriter.Write ( this.m_MemoryStream );

				WriterStreamObject w = new WriterStreamObject(this,m_Security);
				((IWriter)w).Write(strm);
			}

			#endregion
		}

		#endregion
		#region WriterToUnicodeObject

		/// <summary>
		/// Builds a ToUnicode CMap that maps each glyph index to its character, then writes it as a
		/// stream object.
		/// </summary>
		private class WriterToUnicodeObject : Objects.FontObject.ToUnicodeObject,IWriter
		{
			private SecurityObject m_Security;
			#region constructor

			public WriterToUnicodeObject(PDFObject obj,SecurityObject security)
			{
				this.m_Security = security;
				obj.CloneTo(this);
			}

			#endregion

			#region Write

			void IWriter.Write( Stream strm )
			{
				// ３バイトコード対応、未サポート文字のコード出力
				m_MemoryStream = new MemoryStream();
				TextWriter tw = new StreamWriter(m_MemoryStream);
				tw.Write("/CIDInit /ProcSet findresource begin 12 dict begin begincmap /CMapType 2 def\r\n");
				// Codes are two bytes wide, from <0000> to <FFFF>, and there is one bfchar line
				// per used character.
				tw.Write("1 begincodespacerange <0000> <FFFF> endcodespacerange\r\n");
				tw.Write(this.m_useChars.Length + " beginbfchar\r\n");
				for ( int i = 0 ; i < m_useChars.Length ; i++ )
				{
					if ( this.m_useChars[i] < 0x010000 ) {
						tw.Write(string.Format("<{0:x4}><{1:x4}>\r\n",this.m_glyphIdxs[i],(int)this.m_useChars[i]));
					} else {
						uint tmptocode;
						// Characters above 0xFFFF map to a UTF-16 surrogate pair: U+1F600 leaves
						// 0xF600, giving <d83dde00>.
						tmptocode = this.m_useChars[i] - 0x010000;
						tw.Write(string.Format("<{0:x4}><{1:x4}{2:x4}>\r\n",this.m_glyphIdxs[i],0xD800+(tmptocode >> 10),0xDC00+(tmptocode & 0x3FF)));
					}
				}
				tw.Write("endbfchar\r\nendcmap CMapName currentdict /CMap defineresource pop end end");
				// Flush pushes the buffered text into m_MemoryStream before the stream writer
				// reads it.
				tw.Flush();

				WriterStreamObject w = new WriterStreamObject(this,m_Security);

				((IWriter)w).Write(strm);
			}

			#endregion
		}

		#endregion
		#region WriterImageObject

		private class WriterImageObject : ImageObject,IWriter
		{
			private SecurityObject m_Security;
			#region constructor

			public WriterImageObject(PDFObject obj,SecurityObject security)
			{
				this.m_Security = security;
				obj.CloneTo(this);
			}

			#endregion

			#region Write

			void IWriter.Write( Stream strm )
			{
				new WriterStreamObject(this, m_Security);
			}

			#endregion
		}

		#endregion
		#region IWriter

		/// <summary>
		/// Implemented by each nested writer; Write emits one complete indirect object at the
		/// stream's current position, where Flush and Close record its offset.
		/// </summary>
		internal interface IWriter
		{
			void Write( Stream strm );
		}

		#endregion
	}
}
