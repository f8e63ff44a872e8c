namespace GrapeCity.PDF.Streams.Flate
{
	#region Usage

	using System.IO;
	using ICSharpCode.SharpZipLib.Zip.Compression;

	#endregion

	/// <summary>
	/// A zlib stream for deflating, with zlib's fields. The deflate data is made by
	/// SharpZipLib's Deflater; the zlib header and the Adler-32 trailer are added here.
	/// </summary>
	sealed class ZStream
	{
		internal sbyte[] next_in;
		internal int next_in_index;
		internal int avail_in;
		internal long total_in;

		internal sbyte[] next_out;
		internal int next_out_index;
		internal int avail_out;
		internal long total_out;

		private Deflater m_Deflater;
		private Adler32 m_Adler32 = new Adler32();
		private long m_Adler;
		// Output made but not yet handed out, kept for the next call.
		private MemoryStream m_Pending = new MemoryStream();
		private int m_PendingIndex;
		private bool m_Finished;

		internal int DeflateInit(int level)
		{
			m_Deflater = new Deflater(level < 0 ? Deflater.DEFAULT_COMPRESSION : level, true);
			m_Adler = m_Adler32.GetAdler32(0, null, 0, 0);

			// CMF: deflate with a 32K window; FLG: the level's bits, padded to a multiple of 31.
			int cmf = 0x78;
			int flevel = (level < 0 || level == 6) ? 2 : (level < 2 ? 0 : (level < 6 ? 1 : 3));
			int flg = flevel << 6;
			flg += 31 - ((cmf << 8) + flg) % 31;
			m_Pending.WriteByte((byte)cmf);
			m_Pending.WriteByte((byte)flg);
			return JZlib.Z_OK;
		}

		internal int Deflate(int flush)
		{
			if (avail_in > 0 && !m_Finished)
			{
				byte[] input = new byte[avail_in];
				for (int i = 0; i < avail_in; i++)
				{
					input[i] = (byte)next_in[next_in_index + i];
				}
				m_Adler = m_Adler32.GetAdler32(m_Adler, next_in, next_in_index, avail_in);
				m_Deflater.SetInput(input, 0, input.Length);

				next_in_index += avail_in;
				total_in += avail_in;
				avail_in = 0;
			}

			if (flush == JZlib.Z_FINISH && !m_Finished)
			{
				m_Deflater.Finish();
			}
			else if (flush == JZlib.Z_FULL_FLUSH)
			{
				m_Deflater.Flush();
			}

			// The deflater is drained each time, so it never holds old input when new comes in.
			byte[] buf = new byte[4096];
			int len;
			while ((len = m_Deflater.Deflate(buf, 0, buf.Length)) > 0)
			{
				m_Pending.Write(buf, 0, len);
			}

			if (flush == JZlib.Z_FINISH && !m_Finished && m_Deflater.IsFinished)
			{
				m_Finished = true;
				m_Pending.WriteByte((byte)(m_Adler >> 24));
				m_Pending.WriteByte((byte)(m_Adler >> 16));
				m_Pending.WriteByte((byte)(m_Adler >> 8));
				m_Pending.WriteByte((byte)m_Adler);
			}

			// Hand out as much as fits; the rest waits for the next call.
			byte[] pending = m_Pending.GetBuffer();
			int count = (int)m_Pending.Length - m_PendingIndex;
			if (count > avail_out)
			{
				count = avail_out;
			}
			for (int i = 0; i < count; i++)
			{
				next_out[next_out_index++] = (sbyte)pending[m_PendingIndex++];
			}
			avail_out -= count;
			total_out += count;

			if (m_PendingIndex == m_Pending.Length)
			{
				m_Pending.SetLength(0);
				m_PendingIndex = 0;
				if (m_Finished)
				{
					return JZlib.Z_STREAM_END;
				}
			}
			return JZlib.Z_OK;
		}
	}
}
