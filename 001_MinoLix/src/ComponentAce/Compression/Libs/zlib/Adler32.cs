/*
 * Computes the Adler-32 checksum used by zlib from two running sums over a byte range, packed into
 * one 32-bit value held in a long. Callers pass the previous checksum back in to continue over
 * more data. A null buffer returns the starting value 1.
 */
namespace ComponentAce.Compression.Libs.zlib
{
	sealed internal class Adler32
	{
		
		// largest prime smaller than 65536
		private const int BASE = 65521;
		// NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1
		private const int NMAX = 5552;
		
		internal long adler32(long adler, byte[] buf, int index, int len)
		{
			if (buf == null)
			{
				return 1L;
			}
			
			// Splitting the previous checksum into its low sum s1 and high sum s2 lets a run
			// continue where an earlier call stopped.
			long s1 = adler & 0xffff;
			long s2 = (adler >> 16) & 0xffff;
			int k;
			
			while (len > 0)
			{
				// The sums are reduced modulo BASE once per block of at most NMAX bytes, not once
				// per byte.
				k = len < NMAX?len:NMAX;
				len-=k;
				while (k >= 16)
				{
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					s1 += (buf[index++]&0xff); s2+=s1;
					k-=16;
				}
				if (k != 0)
				{
					do 
					{
						s1 += (buf[index++]&0xff); s2+=s1;
					}
					while (--k != 0);
				}
				s1 %= BASE;
				s2 %= BASE;
			}
			// s2 goes in the high 16 bits and s1 in the low 16 bits. For example, the single byte
			// 0x61 starting from 1 gives s1 = 0x62 and s2 = 0x62, so the result is 0x00620062.
			return ((s2 << 16) | s1) & 0xffffffff;
		}
	}
}
