namespace GrapeCity.PDF.Streams.Flate
{
	/// <summary>
	/// zlib's constants, with zlib's values.
	/// </summary>
	sealed class JZlib
	{
		internal const int Z_DEFAULT_COMPRESSION = -1;

		internal const int Z_FULL_FLUSH = 3;
		internal const int Z_FINISH = 4;

		internal const int Z_OK = 0;
		internal const int Z_STREAM_END = 1;
	}
}
