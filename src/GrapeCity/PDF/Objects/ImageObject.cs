/*
 * Turns a System.Drawing image into a PDF image XObject stream with 8 bits per component. JPEGs
 * are saved again as DCT data, 8-bit indexed bitmaps keep their indexes with the palette in a
 * separate stream added to the collection, and all other images are written as raw RGB rows. The
 * constructor fills both the dictionary and the stream, and Equals lets an Image be matched to its
 * object.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    /// <summary>イメージオブジェクト</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ImageObject : StreamObject
    {
        /// <summary>
        /// Kept only so Equals can tell whether a given Image is the one this object was built
        /// from.
        /// </summary>
        private Image _image;
        private string _name;
        private int _width;
        private int _height;

        /// <summary>
        /// The resource name that Graphics.DrawImage writes after a slash, before the Do operator.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        internal ImageObject()
            : base()
        {
        }

        internal ImageObject(Image image, PDFObjectCollection objs)
            : this()
        {
            _image = image;
            _width = image.Width;
            _height = image.Height;
            Dictionary["Type"] = "/XObject";
            Dictionary["Subtype"] = "/Image";
            Dictionary["Width"] = _width;
            Dictionary["Height"] = _height;
            Dictionary["BitsPerComponent"] = 8;

            if (image.RawFormat.Equals(ImageFormat.Jpeg))
            {
                // A JPEG is written as JPEG data, which the reader decodes itself.
                image.Save(m_MemoryStream, ImageFormat.Jpeg);
                Dictionary["ColorSpace"] = "/DeviceRGB";
                Dictionary["Filter"] = "/DCTDecode";
                m_FilterType = enum_FilterType.DCTDecode;
            }
            else if (image.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                // The indexes are kept, with the palette as an /Indexed colour space.
                Color[] entries = image.Palette.Entries;
                // Three bytes per entry, so a 256-colour palette gives 768 bytes.
                byte[] palette = new byte[entries.Length * 3];
                for (int i = 0; i < entries.Length; i++)
                {
                    palette[i * 3] = entries[i].R;
                    palette[i * 3 + 1] = entries[i].G;
                    palette[i * 3 + 2] = entries[i].B;
                }
                // The palette goes into its own stream object added to objs, and ColorSpace holds
                // a reference to it rather than the bytes.
                BinaryStreamObject colorSpace = new BinaryStreamObject(palette);
                objs.Add(colorSpace);
                Dictionary["ColorSpace"] = new ReferenceObject(colorSpace);
                WriteSamples((Bitmap)image, PixelFormat.Format8bppIndexed, 1);
            }
            else
            {
                Dictionary["ColorSpace"] = "/DeviceRGB";
                Bitmap bitmap = image as Bitmap;
                if (bitmap == null)
                    bitmap = new Bitmap(image);
                WriteSamples(bitmap, PixelFormat.Format24bppRgb, 3);
                if (!Object.ReferenceEquals(bitmap, image))
                    bitmap.Dispose();
            }
        }

        // Writes the rows top to bottom, without the stride's padding; 24-bit pixels come as
        // B, G, R and are written as R, G, B.
        private void WriteSamples(Bitmap bitmap, PixelFormat format, int bytesPerPixel)
        {
            // Locking in the requested format makes GDI+ convert other pixel formats, so a 32-bit
            // ARGB image comes out as 24-bit RGB without alpha.
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, _width, _height), ImageLockMode.ReadOnly, format);
            try
            {
                // Stride is negative for bottom-up bitmaps and padded to a multiple of four; for
                // example, width 121 at 3 bytes gives 363 pixel bytes in a 364-byte row, and only
                // the 363 are written.
                byte[] row = new byte[Math.Abs(data.Stride)];
                for (int y = 0; y < _height; y++)
                {
                    // Scan0 plus y times Stride is row y counted from the top, whatever the sign
                    // of Stride.
                    System.Runtime.InteropServices.Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, row.Length);
                    if (bytesPerPixel == 3)
                    {
                        for (int x = 0; x < _width * 3; x += 3)
                        {
                            byte b = row[x];
                            row[x] = row[x + 2];
                            row[x + 2] = b;
                        }
                    }
                    m_MemoryStream.Write(row, 0, _width * bytesPerPixel);
                }
            }
            finally
            {
                // In finally so the bits are unlocked even when the copy throws.
                bitmap.UnlockBits(data);
            }
        }

        public override string ToString()
        {
            return base.ToString() + "(Image)";
        }

        // The same Image gives the same image object.
        public override bool Equals(object obj)
        {
            // True only for that very Image instance; any other object is compared by the base.
            if (obj is Image)
                return Object.ReferenceEquals(_image, obj);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
