using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
	/// <summary>
	/// オブジェクトのメンバー変数のコピーメソッドを定義します。
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ObjectBase
	{
		/// <summary>
		/// クローンを作ります。
		/// </summary>
		/// <param name="obj">クローンオブジェクト</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void CloneTo(ObjectBase obj)
		{
			// Only fields that are not private are copied, and each is matched by name on the
			// target, so the two types may differ. Reference values are shared with the target,
			// not copied deeply.
			foreach(FieldInfo field in this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
			{
				if(field.IsPrivate) continue;

				FieldInfo objField = obj.GetType().GetField(field.Name , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
				if(objField == null) continue;
				object objValue = field.GetValue(this);
				objField.SetValue(obj,objValue);
			}
		}
	}

	/// <summary>
	/// PDFにおけるオブジェクトを定義します。
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PDFObject : ObjectBase , IDisposable
	{
		/// <summary>
		/// オブジェクト番号
		/// </summary>
		internal int m_Number;
		/// <summary>
		/// オブジェクトの値（参照など）
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected object m_Value;
		/// <summary>
		/// オブジェクトの値がディクショナリオブジェクト（辞書オブジェクト）の場合であり、格納するオブジェクトです
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected DictionaryObject m_Dictionary;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PDFObject()
		{}
		
		/// <summary>
		/// オブジェクトを廃棄します。（メモリ開放）
		/// </summary>
		public virtual void Dispose()
		{
                }
		
		/// <summary>
		/// 文字列変換 オブジェクト固有のID + 0 objを返す
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Number 0 means the object has no object number, so it writes no object header.
			if(this.Number == 0)
				return "";
			else
				return this.Number + " 0 obj";
		}

		/// <summary>
		/// 書き込み内容を確定します
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void Commit()
		{}

		/// <summary>
		/// オブジェクト固有のIDを表します
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Number
		{ 
			get
			{ 
				return this.m_Number; 
			}
		}
		
		/// <summary>
		/// オブジェクトの値
		/// </summary>
		internal object Value
		{ 
			get{ return this.m_Value; }
			set
			{
				this.m_Value = value;
				// m_Dictionary always follows Value: it is set only when the value is a
				// DictionaryObject and is cleared otherwise.
				if(value is DictionaryObject)
				{
					this.m_Dictionary = (DictionaryObject)value;
				}
				else this.m_Dictionary = null;
			}
		}

		/// <summary>
		/// ディクショナリオブジェクト（辞書オブジェクト）
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DictionaryObject Dictionary
		{ 
			get
			{ 
				return this.m_Dictionary;
			}
			set
			{
				// The dictionary is stored through Value as well, so both fields stay in step, and
				// setting null clears both.
				this.Value = this.m_Dictionary = value;
			}
		}

		/// <summary>
		/// 参照オブジェクト
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class ReferenceObject : ObjectBase
		{
			/// <summary>
			/// オブジェクトの値（参照の場合は、他への参照）
			/// </summary>
			protected PDFObject m_Object;

			/// <summary>
			/// 参照オブジェクトのコンストラクタ
			/// </summary>
			public ReferenceObject(){}
			
			/// <summary>
			/// 参照オブジェクトのコンストラクタ
			/// </summary>
			/// <param name="obj">値</param>
			public ReferenceObject( PDFObject obj ) 
			{ 
				this.m_Object = obj; 
			}
			
			/// <summary>
			/// オブジェクト
			/// </summary>
			public PDFObject Object
			{ 
				get
				{ 
					return this.m_Object;
				} 
			}
		}

		/// <summary>
		/// 配列オブジェクト
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class ArrayObject : ObjectBase
		{
			/// <summary>
			/// 値
			/// </summary>
			protected ArrayList m_Values = new ArrayList();

			/// <summary>
			/// デフォルトコンストラクタ
			/// </summary>
			public ArrayObject(){}
			
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="vals">値</param>
			public ArrayObject( params object[] vals )
			{
				this.m_Values.AddRange(vals);
			}
			
			/// <summary>
			/// 値
			/// </summary>
			public ArrayList Values
			{ 
				get
				{
					return this.m_Values;
				} 
			}
		}

		/// <summary>
		/// 文字列オブジェクト
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class StringObject : ObjectBase
		{
			/// <summary>
			/// 値
			/// </summary>
			protected string m_Value;
			/// <summary>
			/// エンコーディング
			/// </summary>
			public System.Text.Encoding Encoding;
			
			/// <summary>
			/// デフォルトコンストラクタ
			/// </summary>
			public StringObject(){}
			
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="str">値</param>
			public StringObject( string str ) : this( str , null ){}
			
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="str">値</param>
			/// <param name="enc">エンコーディング</param>
			public StringObject( string str , System.Text.Encoding enc )
			{
				this.m_Value = str;
				this.Encoding = enc;
			}

			/// <summary>
			/// 値
			/// </summary>
			public string Value
			{ 
				get
				{
					return this.m_Value;
				}
				set
				{ 
					this.m_Value = value;
				}
			}
		}

		/// <summary>
		/// 名前付きリソースディクショナリオブジェクト（辞書オブジェクト）
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class DictionaryObject : ObjectBase
		{
			/// <summary>
			/// キーの一覧
			/// </summary>
			internal ArrayList m_Items = new ArrayList();
			/// <summary>
			/// 略
			/// </summary>
			protected string m_String = "";
			/// <summary>
			/// キーと値
			/// </summary>
			protected Hashtable m_Values = new Hashtable();
			
			/// <summary>
			/// デフォルトコンストラクタ
			/// </summary>
			public DictionaryObject(){}
			
			/// <summary>
			/// キーから値を得る（プロパティ）
			/// </summary>
			public object this[string key]
			{ 
				get
				{ 
					return this.m_Values[key];
				}
				set
				{ 
					// m_Items keeps the keys in the order they were first added, which is the
					// order Keys returns. Replacing an existing key keeps its place in that order.
					if(this.m_Values.ContainsKey(key))
					{
						this.m_Values[key] = value;
					}
					else
					{
						this.m_Items.Add(key);
						this.m_Values.Add(key , value);
					}
				}
			}

			/// <summary>
			/// キーの一覧
			/// </summary>
			public ICollection Keys
			{ 
				get
				{ 
					return this.m_Items;
				}
			}
			
			/// <summary>
			/// 指定されたキーの項目を削除
			/// </summary>
			/// <param name="key">削除する項目のキー</param>
			public void Remove(string key)
			{
				// The key list and the table must always be changed together, or Keys and the
				// indexer stop agreeing.
				m_Items.Remove(key);
				m_Values.Remove(key);
			}
			
			/// <summary>
			/// キーが存在するか調べる
			/// </summary>
			/// <param name="key">キー</param>
			/// <returns>結果</returns>
			public bool ContainsKey(string key)
			{
				return m_Values.ContainsKey(key);
			}
			
			/// <summary>
			/// 全て項目を削除
			/// </summary>
			public void Clear()
			{
				this.m_Items.Clear();
				this.m_Values.Clear();
			}
		}
	}

	/// <summary>
	/// ストリームオブジェクト
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class StreamObject : PDFObject
	{
		/// <summary>
		/// データが格納されるメモリストリーム
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected System.IO.MemoryStream m_MemoryStream;
		/// <summary>
		/// StreamObject クラスが扱うストリームのフィルターの種類
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected enum_FilterType m_FilterType = enum_FilterType.Flate;

		/// <summary>
		/// StreamObject クラスが扱うストリームのフィルターの種類を表します
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public enum enum_FilterType 
		{
			/// <summary>
			/// Raw形式 非圧縮形式
			/// </summary>
			Raw,
			/// <summary>
			/// 可逆圧縮方式 1.2 PDF バージョンでサポート
			/// </summary>
			Flate,
			/// <summary>
			/// JPEG 形式の画像データを扱う場合
			/// </summary>
			DCTDecode,
		}
		
		/// <summary>
		/// StreamObject クラスのインスタンスを初期化する
		/// </summary>
		public StreamObject()
		{
			this.m_MemoryStream = new System.IO.MemoryStream();
			this.Dictionary = new PDFObject.DictionaryObject();
		}
		
		/// <summary>
		/// StreamObject クラスが基になるメモリストリームのバイトシーケンスを取得する
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual byte[] GetStream()
		{
			if(this.m_MemoryStream == null) 
                return null;
			
			// GetBuffer returns the whole internal buffer, which can be longer than the data.
			// Callers must limit reads to GetStreamLength.
			return this.m_MemoryStream.GetBuffer();
		}
		
		/// <summary>
		/// StreamObject クラスが基になるデータの格納されているメモリストリームの現在のバイト数を取得する
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual int GetStreamLength()
		{
			if(this.m_MemoryStream == null) 
                return 0;
			
			return (int)this.m_MemoryStream.Length;
		}
		
		/// <summary>
		/// リソース、通常、現在の System.Object によって使用されているアンマネージ リソースを解放するか、またはリセットするアプリケーション定義のタスクを実行する。
		/// </summary>
		public override void Dispose()
		{
			if(this.m_MemoryStream !=
				null)
				this.m_MemoryStream.Close();
			
			this.m_MemoryStream = null;
		}

		/// <summary>
		/// 書き込み内容を確定し、ストリームの長さを設定します
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Commit()
		{
			// Length is the byte count written so far, so Commit must run after all writing is
			// done. After Dispose the stream is null and this line throws.
			this.Dictionary["Length"] = this.m_MemoryStream.Length;
		}
		
		/// <summary>
		/// ストリームオブジェクトのフィルタータイプを表します
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public enum_FilterType FilterType
		{ 
			get{ return this.m_FilterType; }
			set{ this.m_FilterType = value; }
		}
	}

	/// <summary>
	/// コンテンツストリームオブジェクト（ストリームオブジェクト）
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ContentObject : StreamObject
	{
		/// <summary>
		/// テキストライター
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected System.IO.TextWriter m_Writer;
		/// <summary>
		/// ページオブジェクト
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected PageObject m_Page;

		/// <summary>
		/// コンストラクタ（自分でインスタンスを生成しない）
		/// </summary>
		internal ContentObject(){}
		/// <summary>
		/// 指定したページに新しい ContentObject クラスのインスタンスを初期化します
		/// </summary>
		/// <param name="page">このコンテンツストリームが格納されるページ</param>
		internal ContentObject(PageObject page)
		{
			this.m_Page = page;
			this.Dictionary = new PDFObject.DictionaryObject();
			this.m_MemoryStream = new System.IO.MemoryStream();
			// The content text is written as code page 1252, one byte per character, so the
			// written bytes match the stream Length.
			this.m_Writer= new System.IO.StreamWriter(this.m_MemoryStream,System.Text.Encoding.GetEncoding(1252));
		}
		
		/// <summary>
		/// 文字列変換
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return base.ToString() + "(Content)";
		}
		
		/// <summary>
		/// ライターをフラッシュし、書き込み内容を確定します
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Commit()
		{
                  // The writer buffers text, so it is flushed first; otherwise the Length that
                  // base.Commit records would miss the buffered bytes.
                  this.m_Writer.Flush();
                  base.Commit();
		}

		/// <summary>
		/// リソース、通常、現在の System.Object によって使用されているアンマネージ リソースを解放するか、またはリセットするアプリケーション定義のタスクを実行する。
		/// </summary>
		public override void Dispose()
		{
			if(this.m_Writer != null) 
                this.m_Writer.Close();
			
			this.m_Writer = null;
			if(this.Dictionary != null) this.Dictionary.Clear();
			this.Dictionary = null;
			
			base.Dispose();
		}

		/// <summary>
		/// テキストライターを表します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public System.IO.TextWriter Writer
		{ 
			get
			{
				// After Dispose the writer is null, and asking for it throws ErrAlreadyProcess.
				if(this.m_Writer == null) throw new PDFException.ErrAlreadyProcess();
				return this.m_Writer;
			}
		}
	}
}
