/*
 * Acts as the root of the page tree. It keeps a Kids array of page references, mirrors the array's
 * length in Count, and holds the MediaBox that pages without their own size inherit. CreatePage
 * builds a page, links it back to this node and gives it a fresh ResourcesObject from the shared
 * ResourceManager. It then registers the page in both the object collection and Kids.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    /// <summary>ページグループオブジェクト</summary>
    public class PagesObject : PDFObject
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected new PDFObjectCollection m_Objects;
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected ArrayObject m_Pages;
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected ResourceManager m_ResourceManager;

        internal PagesObject(ResourceManager resources, PDFObjectCollection objs)
            : base()
        {
            m_ResourceManager = resources;
            m_Objects = objs;
            m_Pages = new ArrayObject();
            Dictionary = new DictionaryObject();
            Dictionary["Type"] = "/Pages";
            Dictionary["Count"] = 0;
            Dictionary["Kids"] = m_Pages;
            // Default A4
            Dictionary["MediaBox"] = new ArrayObject(0.0F, 0.0F, 595.0F, 842.0F);
            Dictionary["Rotate"] = 0;
        }
        public override string ToString()
        {
            return base.ToString() + "(Pages)";
        }

        #region property
        // ページ用紙サイズ
        public SizeF PaperSize
        {
            get
            {
                ArrayObject size = (ArrayObject)Dictionary["MediaBox"];
                return new SizeF((float)size.Values[2], (float)size.Values[3]);
            }
            set
            {
                ArrayObject size = (ArrayObject)Dictionary["MediaBox"];
                // Changes the shared array in place, so every page still inheriting this MediaBox
                // picks up the new size.
                size.Values[2] = value.Width;
                size.Values[3] = value.Height;
            }
        }

        // ページ数取得
        public int Count
        {
            get { return m_Pages.Values.Count; }
        }

        public PageObject this[int idx]
        {
            // Kids holds ReferenceObjects, so the page is unwrapped; idx follows creation order.
            get { return (PageObject)((ReferenceObject)m_Pages.Values[idx]).Object; }
        }
        #endregion

        #region method
        // ページオブジェクト追加
        public PageObject CreatePage()
        {
            PageObject page = new PageObject(m_Objects);
            page.Parent = this;
            // Each page gets its own ResourcesObject, but all of them draw from one
            // ResourceManager, so fonts and images are shared while each page lists only what it
            // uses.
            page.Resource = m_ResourceManager.CreateResourcesObject();
            Add(page);
            return page;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void Add(PageObject page)
        {
            m_Objects.Add(page);
            m_Pages.Values.Add(new ReferenceObject(page));
            // Count is rewritten from the Kids length after each add, so the two stay equal; the
            // third page, for example, sets Count to 3.
            Dictionary["Count"] = m_Pages.Values.Count;
        }
        #endregion
    }
}
