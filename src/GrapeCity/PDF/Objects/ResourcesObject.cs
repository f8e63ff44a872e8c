/*
 * Builds one page's resource dictionary on top of the document-wide ResourceManager. Fonts, images
 * and patterns are fetched or created through the manager, and a reference is added under the
 * Font, XObject or Pattern sub-dictionary. Each sub-dictionary is made on first use, so kinds the
 * page never uses are absent. Using a font here also tells the manager to move that font into the
 * document's objects.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    using Font = System.Drawing.Font;

    /// <summary>リソースオブジェクト</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ResourcesObject : PDFObject
    {
        public ResourceManager ResourceManager;
        protected Hashtable m_UseFont;
        protected DictionaryObject m_FontDic;
        protected DictionaryObject m_ImageDic;
        protected DictionaryObject m_PatternDic;
        internal ResourcesObject(ResourceManager resman)
            : base()
        {
            m_UseFont = new Hashtable();
            ResourceManager = resman;
            Dictionary = new DictionaryObject();
            Dictionary["ProcSet"] = new ArrayObject("/PDF", "/Text", "/ImageC", "/ImageB", "/ImageI");
        }
        public override string ToString()
        {
            return base.ToString() + "(Resources)";
        }

        internal FontObject GetFontObject(Font font)
        {
            // Passes IsEmbed's answer, so the font comes back with the EmbedFonts rule applied.
            return ResourceManager.GetFontObject(font.Name, ResourceManager.IsEmbed(font.Name));
        }

        internal void UseFontObject(FontObject font)
        {
            // m_UseFont is keyed by font number, so the manager call and the reference happen once
            // per font on each page.
            if (!m_UseFont.Contains(font.Number))
            {
                ResourceManager.UseFontObject(font);
                m_UseFont.Add(font.Number, font);
                // Created lazily, so a page that never uses a font has no Font entry.
                if (m_FontDic == null)
                {
                    m_FontDic = new DictionaryObject();
                    Dictionary["Font"] = m_FontDic;
                }
                m_FontDic[font.Name] = new ReferenceObject(font);
            }
        }

        internal ImageObject UseImageObject(Image image)
        {
            if (m_ImageDic == null)
            {
                m_ImageDic = new DictionaryObject();
                Dictionary["XObject"] = m_ImageDic;
            }
            ImageObject ret = ResourceManager.GetImageObject(image);
            // The key is the image's name, so repeated calls for the same cached image overwrite
            // one entry.
            m_ImageDic[ret.Name] = new ReferenceObject(ret);
            return ret;
        }

        internal PatternObject UsePatternObject(TextureBrush brush)
        {
            if (m_PatternDic == null)
            {
                m_PatternDic = new DictionaryObject();
                Dictionary["Pattern"] = m_PatternDic;
            }
            PatternObject pattern = ResourceManager.GetPatternObject(brush);
            // Unlike images, an existing entry is kept. The pattern's image is reached through the
            // pattern's own resources, not through this page's XObject dictionary.
            if (!m_PatternDic.ContainsKey(pattern.Name))
            {
                m_PatternDic[pattern.Name] = new ReferenceObject(pattern);
            }
            return pattern;
        }
    }
}
