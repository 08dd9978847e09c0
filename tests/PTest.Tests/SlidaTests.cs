/*
 * Checks the byte layout that Slida.GenerateToken writes: a two-byte length of the whole token,
 * low byte first, then the name byte and a zero, each value followed by a zero, and CR LF at the
 * end.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PTest.Tests
{
    public class SlidaTests
    {
        [Fact]
        public void GenerateTokenWritesLengthNameZeroSeparatedValuesAndCrLf()
        {
            byte[] token = Slida.GenerateToken('A', new List<string> { "AB", "C" });

            // 2 length bytes + name + zero + "AB" and zero + "C" and zero + CR LF gives 11, so the
            // length counts its own two bytes.
            Assert.Equal(new byte[] { 11, 0, (byte) 'A', 0, (byte) 'A', (byte) 'B', 0, (byte) 'C', 0, 13, 10 }, token);

            // 4 + 301 + 2 = 307 = 0x0133, so the high length byte counts.
            byte[] longToken = Slida.GenerateToken('X', new List<string> { new string('x', 300) });

            Assert.Equal(307, longToken.Length);
            // 0x33 comes first, then 0x01.
            Assert.Equal(new byte[] { 0x33, 0x01, (byte) 'X', 0 }, longToken.Take(4));
            Assert.All(longToken.Skip(4).Take(300), b => Assert.Equal((byte) 'x', b));
            Assert.Equal(new byte[] { 0, 13, 10 }, longToken.Skip(304));
        }
    }
}
