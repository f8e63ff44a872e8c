/*
 * Holds the document information dictionary. Text entries such as Title and Author are stored in
 * the dictionary as Unicode-encoded StringObjects. CreationDate is kept both as a DateTime field
 * and as a PDF date string. The text getters read back through Get and GetString, and every setter
 * goes through Set, which removes the entry when given null.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    /// <summary>インフォメーションオブジェクト</summary>
    public class InfoObject : PDFObject
    {
        /// <summary>
        /// Keeps the DateTime exactly as the caller set it, because the dictionary holds only the
        /// formatted string and the getter returns this field.
        /// </summary>
        private DateTime m_CreationDate = DateTime.MinValue;
        internal InfoObject()
        {
            Dictionary = new DictionaryObject();
            // Runs the CreationDate setter, so every new info dictionary starts with a
            // CreationDate entry for the current local time.
            CreationDate = DateTime.Now;
        }
        public override string ToString()
        {
            return base.ToString() + "(Info)";
        }

        #region property
        public string Title
        {
            get { return GetString("Title"); }
            set { Set("Title", value, Encoding.Unicode); }
        }

        public string Author
        {
            get { return GetString("Author"); }
            set { Set("Author", value, Encoding.Unicode); }
        }

        public string Subject
        {
            get { return GetString("Subject"); }
            set { Set("Subject", value, Encoding.Unicode); }
        }

        public string Creator
        {
            get { return GetString("Creator"); }
            set { Set("Creator", value, Encoding.Unicode); }
        }

        public string Producer
        {
            get { return GetString("Producer"); }
            set { Set("Producer", value, Encoding.Unicode); }
        }

        public DateTime CreationDate
        {
            get { return m_CreationDate; }
            set
            {
                m_CreationDate = value;
                // The offset is taken for the given value, so it follows that date's own offset.
                // An offset of +09:00 gives the suffix +09'00', and -05:30 gives -05'30', because
                // the sign is written separately and both parts use Math.Abs. A zero offset gives
                // +00'00'.
                TimeSpan span = TimeZone.CurrentTimeZone.GetUtcOffset(value);
                Set("CreationDate", "D:" + value.ToString("yyyyMMddHHmmss")
                    + (span.Ticks < 0 ? "-" : "+")
                    + Math.Abs(span.Hours).ToString("00") + "'"
                    + Math.Abs(span.Minutes).ToString("00") + "'");
            }
        }
        #endregion

        #region method
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected object Get(string item)
        {
            object val = m_Dictionary[item];
            if (val != null) return val;
            // A missing key yields an empty string rather than null, and GetString then turns that
            // into null because it is not a StringObject.
            return "";
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected string GetString(string item)
        {
            object val = Get(item);
            if (!(val is StringObject)) return null;
            return ((StringObject)val).Value;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void Set(string item, object val)
        {
            Set(item, val, null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void Set(string item, object val, Encoding enc)
        {
            // Null deletes the entry instead of storing an empty string, so a property set to null
            // reads back as null.
            if (val == null)
            {
                m_Dictionary.Remove(item);
                return;
            }
            m_Dictionary[item] = new StringObject(val.ToString(), enc);
        }
        #endregion
    }
}
