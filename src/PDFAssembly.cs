using System;
using System.ComponentModel;
using GrapeCity.PDF.Objects;

internal class PDFAssembly
{
    public const string FullName = "GrapeCity.PDF";
    public const string Title = "GrapeCity.PDF";
    public const string Description = "GrapeCity PDF Class Library";
    public const string Trademark = "";
    public const string Product = "PlusPak for Windows Forms";
    public const string Company = "GrapeCity inc.";
    public const string Copyright = "Copyright (c) 2008-2013 GrapeCity inc.";
    /// <summary>
    /// Version and FileVersion hold the same four-part value.
    /// </summary>
    public const string Version = "7.0.2014.0423";
    public const string FileVersion = "7.0.2014.0423";
}
