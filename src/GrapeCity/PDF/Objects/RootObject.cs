/*
 * Builds the document catalog, a /Catalog dictionary whose Pages entry references the page tree
 * root. The parameterless constructor leaves Dictionary unset.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    /// <summary>ルートオブジェクト</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RootObject : PDFObject
    {
        public RootObject() { }
        public RootObject(PagesObject pages)
        {
            Dictionary = new DictionaryObject();
            Dictionary["Type"] = "/Catalog";
            Dictionary["Pages"] = new ReferenceObject(pages);
        }

        public override string ToString()
        {
            return base.ToString() + "(Root)";
        }
    }
}
