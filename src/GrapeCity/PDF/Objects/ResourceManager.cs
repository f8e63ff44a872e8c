/*
 * Keeps document-wide caches of fonts, images and tiling patterns, so each is created once and
 * shared by every page's ResourcesObject. Images and patterns go straight into the shared object
 * collection. A new font is first held in its own collection under m_FontsUnuse and moves into the
 * shared one only when UseFontObject is called. EmbedFonts, read through IsEmbed, decides which
 * fonts are requested as embedded.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    /// <summary>リソース管理</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ResourceManager : IDisposable
    {
        // Embed font name.
        protected Hashtable m_EmbedFonts;

        // FontObject list.
        protected Hashtable m_Fonts;
        /// <summary>
        /// Uses the same name:embed key as m_Fonts and maps it to the separate collection that
        /// holds a font's objects until their first use; the entry is removed once they have been
        /// moved.
        /// </summary>
        protected Hashtable m_FontsUnuse;

        // ImageName list.
        protected Hashtable m_Images;

        // TextureBrushList List.
        protected Hashtable m_PatternBrushes;

        protected PDFObjectCollection m_Objects;

        /// <summary>
        /// Prefix of image XObject names; the object number follows it.
        /// </summary>
        const string IMAGE_NAME_STR = "Img";

        #region Constructor & Destructor
        internal ResourceManager(PDFObjectCollection objs)
            : base()
        {
            m_Objects = objs;
            m_Fonts = new Hashtable();
            m_FontsUnuse = new Hashtable();
            m_Images = new Hashtable();
            m_PatternBrushes = new Hashtable();
        }

        public void Dispose()
        {
            // Disposes every font created, whether or not it was ever used.
            foreach (FontObject font in m_Fonts.Values)
            {
				font.Dispose();
            }
        }
        #endregion

        #region method
        // 埋め込みフォント名の指定の有無
        internal bool IsEmbed(string fontName)
        {
            // Null means embed nothing, an empty table means embed every font (the * setting), and
            // otherwise only listed names embed. With just Arial listed, Arial gives true and
            // every other name gives false.
            bool ret = (m_EmbedFonts != null);
            if (ret)
            {
                ret = (m_EmbedFonts.Count == 0) || (m_EmbedFonts.Contains(fontName));
            }
            return ret;
        }

        internal FontObject GetFontObject(string fontName, bool embed, FontObject parentFont)
        {
            if (!embed)
            {
                // A caller can force embedding with true, but false is replaced by the EmbedFonts
                // rule, so a caller cannot turn embedding off.
                embed = IsEmbed(fontName);
            }

			// Keys join name and flag, for example Arial:True, so the embedded and plain forms of
			// one font are cached separately.
			FontObject font = (FontObject)m_Fonts[fontName + ":" + embed];
          
            // 無ければ新規に登録
            if (font == null)
            {
				PDFObjectCollection objs = new PDFObjectCollection();
				objs.Version = this.m_Objects.Version;
				// The font number is one more than the cached count, so the first font gets 1. The
				// private collection takes the main collection's Version.
				font = new FontObject(m_Fonts.Count + 1, fontName, objs, embed, parentFont);
                objs.Add(font);
                m_Fonts.Add(fontName + ":" + embed, font);
                m_FontsUnuse.Add(fontName + ":" + embed, objs);
            }
            return font;
        }

        internal FontObject GetFontObject(string fontName, bool embed)
        {
			return this.GetFontObject(fontName, embed, null);
        }

        // イメージは同じものが見つかればリソースを再利用
        public ImageObject GetImageObject(Image image)
        {
            IDictionaryEnumerator ime = m_Images.GetEnumerator();
            while (ime.MoveNext())
            {
                // Linear scan: the first cached ImageObject whose Equals accepts the image is
                // reused, otherwise a new resource is added.
                if (((ImageObject)ime.Value).Equals(image))
                {
                    return (ImageObject)(ime.Value);
                }
            }
            return AddImageResource(image);
        }

        internal ImageObject AddImageResource(Image image)
        {
            ImageObject newImage = new ImageObject(image,m_Objects);
            m_Objects.Add(newImage);
            // XObject name setting
            newImage.Name = IMAGE_NAME_STR + newImage.Number;
            newImage.Dictionary["Name"] = "/" + newImage.Name;

            m_Images[newImage.Number] = newImage;
            return newImage;
        }

        internal PatternObject GetPatternObject(TextureBrush brush)
        {
            IDictionaryEnumerator ime = m_PatternBrushes.GetEnumerator();
            while (ime.MoveNext())
            {
                if (((PatternObject)ime.Value).Equals(brush))
                {
                    return (PatternObject)(ime.Value);
                }
            }
            return AddPatternBrush(brush);
        }

        internal PatternObject AddPatternBrush(TextureBrush brush)
        {
            // The brush image goes through the image cache, so a picture already used directly or
            // by another brush shares one XObject.
            ImageObject brushImage = GetImageObject(brush.Image);
            PatternObject pattern = new PatternObject(brush, brushImage);
            m_Objects.Add(pattern);
            // Named after adding, like images: Number 20 gives PTN20, which is both the cache key
            // and the key used in page resources.
            pattern.Name = "PTN" + pattern.Number;

            m_PatternBrushes[pattern.Name] = pattern;
            return pattern;
        }

        internal void UseFontObject(FontObject font)
        {
            // Only the first use finds the pending collection, and removing the key afterwards
            // makes later calls do nothing, so the font's objects are added once.
            PDFObjectCollection objs =
                (PDFObjectCollection)m_FontsUnuse[font.FontName + ":" + font.Embed];
            if (objs != null)
            {
                foreach (PDFObject obj in objs)
                {
                    m_Objects.Add(obj);
                }
                m_FontsUnuse.Remove(font.FontName + ":" + font.Embed);
            }
        }

        internal void AddFontObject(PDFObjectCollection objs)
        {
            foreach (PDFObject obj in objs)
            {
                m_Objects.Add(obj);
            }
        }

        internal ResourcesObject CreateResourcesObject()
        {
            return new ResourcesObject(this);
        }
        #endregion

        public string[] EmbedFonts
        {
            get
            {
                // Reverses the setter: null means none, a single * means all, and otherwise the
                // stored names come back in no fixed order.
                if (m_EmbedFonts == null) return null;
                if (m_EmbedFonts.Count == 0)
                    return new string[] { "*" };
                return (string[])(new ArrayList(m_EmbedFonts.Values)).ToArray(typeof(string));
            }
            set
            {
                // Null or empty clears the list. A * anywhere empties the table and stops, so A
                // followed by * means all fonts, and repeated names are stored once.
                if (value == null || value.Length == 0)
                {
                    m_EmbedFonts = null;
                    return;
                }
                m_EmbedFonts = new Hashtable();
                foreach (string font in value)
                {
                    if (font == "*")
                    {
                        m_EmbedFonts.Clear();
                        return;
                    }
                    if (!m_EmbedFonts.Contains(font))
                    {
                        m_EmbedFonts.Add(font, font);
                    }
                }
            }
        }
    }
}
