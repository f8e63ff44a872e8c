namespace GrapeCity.PDF.Font
{
    public partial class AdobeCmap
	{
        internal partial class AdobeCmapKorea1 : AdobeCmapBase
	    {
	        /// <summary>
	        /// The CMap data.
	        /// </summary>
	        public const string c_MapData = "";
	    }
	}
}
