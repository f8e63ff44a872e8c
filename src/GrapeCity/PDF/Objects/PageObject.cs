/*
 * Wraps one /Page dictionary, made by PagesObject.CreatePage with the document's shared object
 * collection. The page's size, content, resources and parent are all dictionary entries, with
 * content and parent held as references. GetGraphics creates the page's drawing surface on its
 * first call, stores it as Contents and adds it to the shared collection, so later calls return
 * that same surface.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    /// <summary>ページオブジェクト</summary>
    public class PageObject : PDFObject
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected new PDFObjectCollection m_Objects;
        internal PageObject(PDFObjectCollection objs)
        {
            // This is the same collection the owning PagesObject adds pages to, so the content
            // created in GetGraphics lands beside the pages.
            m_Objects = objs;
            Dictionary = new DictionaryObject();
            Dictionary["Type"] = "/Page";
        }
        public override string ToString()
        {
            return base.ToString() + "(Page)";
        }

        public override void Dispose()
        {
            // After Dispose the dictionary is gone, and every property reads Dictionary, so the
            // page must not be used afterwards.
            if (Dictionary != null) Dictionary.Clear();
            Dictionary = null;
        }

        #region property
        // サイズを指定しなければ親ページオブジェクトからサイズ情報取得
        public SizeF PaperSize
        {
            get
            {
                ArrayObject size = (ArrayObject)Dictionary["MediaBox"];
                // A page without its own MediaBox inherits the parent's, so reading the size then
                // needs Parent to be set.
                if (size == null)
                {
                    size = (ArrayObject)Parent.Dictionary["MediaBox"];
                }
                // Elements 2 and 3 are the upper-right corner. With the 0,0 origin used here they
                // equal width and height, for example 595 and 842 from the parent default.
                return new SizeF((float)size.Values[2], (float)size.Values[3]);
            }
            set
            {
                ArrayObject size = (ArrayObject)Dictionary["MediaBox"];
                if (size == null)
                {
                    // Setting a size gives the page its own MediaBox, and from then on it no
                    // longer follows the parent. The parent's array is left untouched.
                    Dictionary["MediaBox"] = size = new ArrayObject(0.0F, 0.0F, 0.0F, 0.0F);
                }
                size.Values[2] = value.Width;
                size.Values[3] = value.Height;
            }
        }

        // ページコンテント
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ContentObject Content
        {
            get
            {
                if (Dictionary["Contents"] == null) return null;
                // Contents holds a ReferenceObject, so the stored object is unwrapped before the
                // cast.
                return (ContentObject)((ReferenceObject)Dictionary["Contents"]).Object;
            }
            set
            {
                Dictionary["Contents"] = new ReferenceObject(value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ResourcesObject Resource
        {
            get { return (ResourcesObject)Dictionary["Resources"]; }
            set { Dictionary["Resources"] = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PagesObject Parent
        {
            // Parent must be set before it is read; CreatePage sets it right after constructing
            // the page.
            get { return (PagesObject)((ReferenceObject)Dictionary["Parent"]).Object; }
            set { Dictionary["Parent"] = new ReferenceObject(value); }
        }
        #endregion

        #region method
        public GrapeCity.PDF.Drawing.Graphics GetGraphics()
        {
            return GetGraphics(null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GrapeCity.PDF.Drawing.Graphics GetGraphics(System.Drawing.Graphics g)
        {
            // On the first call this builds the Graphics for the page, stores it in Contents and
            // registers it in the shared collection. Later calls return the stored object and
            // ignore g.
            if (Content == null)
            {
                Content = new GrapeCity.PDF.Drawing.Graphics(this, g);
                m_Objects.Add(Content);
            }
            return (GrapeCity.PDF.Drawing.Graphics)Content;
        }
        #endregion
    }
}
