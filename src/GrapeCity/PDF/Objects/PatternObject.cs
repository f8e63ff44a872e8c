/*
 * Turns a TextureBrush into a tiling pattern stream whose content draws the brush's image once per
 * tile. The constructor copies the brush transform into Matrix. It points the pattern's own
 * resources at the image XObject that ResourceManager already registered, and writes a short
 * drawing command into the stream. Equals lets the resource manager's cache match a pattern
 * against the brush it came from.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    /// <summary>ブラシオブジェクト</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PatternObject : StreamObject
    {
        private TextureBrush _brush;
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        internal PatternObject()
            : base()
        {
        }

        internal PatternObject(TextureBrush brush, ImageObject brushImage)
            : this()
        {
            _brush = brush;
            // Each read of Transform makes a new matrix, so it is read once and disposed.
            System.Drawing.Drawing2D.Matrix transform = brush.Transform;
            // The six elements follow the PDF a b c d e f matrix order, so the brush's scaling,
            // rotation and offset carry over into pattern space.
            ArrayObject matrix = new ArrayObject(
                transform.Elements[0],
                transform.Elements[1],
                transform.Elements[2],
                transform.Elements[3],
                transform.Elements[4],
                transform.Elements[5]
                );
            transform.Dispose();
            DictionaryObject resources = new DictionaryObject();
            DictionaryObject xobject = new DictionaryObject();
            ArrayObject boundingBox = new ArrayObject(0, 0, brushImage.Width, brushImage.Height);
            Dictionary["Type"] = "/Pattern";
            // PatternType 1 is a tiling pattern, and PaintType 1 means the pattern supplies its
            // own colours. TilingType 2 keeps the tile shape exact and lets the spacing vary
            // slightly.
            Dictionary["PatternType"] = 1;
            Dictionary["PaintType"] = 1;
            Dictionary["TilingType"] = 2;
            Dictionary["Matrix"] = matrix;

            xobject[brushImage.Name] = new ReferenceObject(brushImage);
            resources["ProcSet"] = new ArrayObject("/PDF", "/Text", "/ImageC", "/ImageB", "/ImageI");
            resources["XObject"] = xobject;
            Dictionary["Resources"] = resources;

            // Each step equals the image size and BBox covers exactly one image, so tiles meet
            // without gaps or overlap.
            Dictionary["XStep"] = brushImage.Width;
            Dictionary["YStep"] = brushImage.Height;
            Dictionary["BBox"] = boundingBox;
            // An image XObject is a unit square, so cm scales it to the image size. A 16 by 8
            // image named Img12 gives q 16 0 0 8 0 0 cm /Img12 Do Q, and q and Q keep that scale
            // local.
            string draw = string.Format("q {0} {1} {2} {3} {4} {5} cm /{6} Do Q",
                brushImage.Width, 0,
                0, brushImage.Height,
                0, 0,
                brushImage.Name);
            byte[] paintImage = Encoding.ASCII.GetBytes(draw);
            m_MemoryStream.Write(paintImage, 0, paintImage.Length);
        }

        public override bool Equals(object obj)
        {
            // When compared with a TextureBrush, the stored brush answers, which is how
            // GetPatternObject finds an existing pattern; any other argument uses the base
            // comparison.
            if (obj is TextureBrush)
                return _brush.Equals(obj);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
