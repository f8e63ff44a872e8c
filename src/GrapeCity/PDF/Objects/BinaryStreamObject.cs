using System;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    /// <summary>バイナリオブジェクト（インデックスカラーのパレット）</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class BinaryStreamObject : StreamObject
    {
        internal BinaryStreamObject()
            : base()
        {
        }

        // The palette bytes, R, G, B of each entry, are the value; the object has no dictionary.
        internal BinaryStreamObject(byte[] palette)
            : this()
        {
            Value = palette;
        }

        public override string ToString()
        {
            return base.ToString() + "(Binary)";
        }

        // There is no dictionary, so there is no Length to set.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Commit()
        {
        }
    }
}
