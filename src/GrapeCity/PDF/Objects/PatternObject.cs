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
            ArrayObject matrix = new ArrayObject(
                brush.Transform.Elements[0],
                brush.Transform.Elements[1],
                brush.Transform.Elements[2],
                brush.Transform.Elements[3],
                brush.Transform.Elements[4],
                brush.Transform.Elements[5]
                );
            DictionaryObject resources = new DictionaryObject();
            DictionaryObject xobject = new DictionaryObject();
            ArrayObject boundingBox = new ArrayObject(0, 0, brushImage.Width, brushImage.Height);
            Dictionary["Type"] = "/Pattern";
            Dictionary["PatternType"] = (object)1;
            Dictionary["PaintType"] = (object)1;
            Dictionary["TilingType"] = (object)2;
            Dictionary["Matrix"] = matrix;

            xobject[brushImage.Name] = new ReferenceObject(brushImage);
            resources["ProcSet"] = new ArrayObject("/PDF", "/Text", "/ImageC", "/ImageB", "/ImageI");
            resources["XObject"] = xobject;
            Dictionary["Resources"] = resources;

            Dictionary["XStep"] = (object)brushImage.Width;
            Dictionary["YStep"] = (object)brushImage.Height;
            Dictionary["BBox"] = boundingBox;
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
