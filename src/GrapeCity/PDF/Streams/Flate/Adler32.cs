/*
 * Computes the Adler-32 checksum of a run of signed bytes, carrying on from an earlier checksum so
 * data can be summed in pieces.
 */
namespace GrapeCity.PDF.Streams.Flate
{
	#region Usage


	#endregion

	sealed class Adler32
	{
		// largest prime smaller than 65536
		private const int BASE = 65521;
		// NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1
		private const int NMAX = 5552;

		/// <summary>
		/// Splits the packed value into s1 (low 16 bits, the running byte sum) and s2 (high 16
		/// bits, the sum of the s1 values). It adds len bytes starting at index, then packs the two
		/// sums back into one value.
		/// </summary>
		internal long GetAdler32(long adler, sbyte[] buf, int index, int len)
		{
			if (buf == null)
			{
				// A null buffer yields 1, the starting value with s1 = 1 and s2 = 0.
				return 1L;
			}

			long s1 = (adler & 65535L);
			long s2 = ((adler >> 16) & 65535L);
			int k;

			while (len > 0)
			{
				k = len < NMAX ? len : NMAX;
				len -= k;
				while (k >= 16)
				{
					// Masking with 255 turns a negative sbyte into its unsigned byte value, so -1
					// adds 255.
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					s1 = s1 + (buf[index++] & 255);
					s2 = s2 + s1;
					k -= 16;
				}
				if (k != 0)
				{
					do 
					{
						s1 = s1 + (buf[index++] & 255);
						s2 = s2 + s1;
					}
					while (--k != 0);
				}
				s1 %= BASE;
				s2 %= BASE;
			}
			return (s2 << 16) | s1;
		}
	}
}
