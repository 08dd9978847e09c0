using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using PTest.Properties;

namespace PTest
{
    /// <summary>
    /// Representation of Sidexis SLIDA token protocol
    /// </summary>
    internal class Slida
    {

        /// <summary>
        /// generates a byte array from slida token name and list of strings
        /// </summary>
        /// <param name="TokenName"></param>
        /// <param name="tokenValues"></param>
        /// <returns></returns>
        public static byte[] GenerateToken(char TokenName, List<string> tokenValues)
        {
            
            // byte counting for construction of the byte array
            
            int slidaTokenLength = 4;

            // token text
            foreach (string tokt in tokenValues)
            {
                // Each value takes its ASCII byte count plus one for the zero written after it;
                // the starting 4 covers the header.
                slidaTokenLength += new ASCIIEncoding().GetByteCount(tokt) + 1;
            }

            // crlf
            slidaTokenLength += 2;

            // initialize the byte array
            var tokenBytes = new byte[slidaTokenLength];

            int tokenPos = 0;
            
            // byte encoded length
            short length = (short) slidaTokenLength;
            // The length is written low byte first and covers the whole token, header and CR LF
            // included. Values "AB" and "C" give 4 + 3 + 2 + 2 = 11, so the header starts 0x0B
            // 0x00. Only the low 16 bits of the length are kept.
            tokenBytes[tokenPos++] = (byte) (length & 0xff);
            tokenBytes[tokenPos++] = (byte) ((length >> 8) & 0xff);
            tokenBytes[tokenPos++] = (byte) TokenName;
            tokenBytes[tokenPos++] = 0;

            // token content
            foreach (string tokt in tokenValues)
            {
                // GetBytes yields the same count that GetByteCount reported above, so the writes
                // stay inside the array.
                byte[] tokenText = new ASCIIEncoding().GetBytes(tokt);
                tokenText.CopyTo(tokenBytes, tokenPos);
                tokenPos += tokenText.Count();
                tokenBytes[tokenPos++] = 0;
            }
            
            // crlf
            tokenBytes[tokenPos++] = 13;
            // This is the last byte, so the array is exactly full and no increment is needed.
            tokenBytes[tokenPos] = 10; 

            return tokenBytes;
        }

        /// <summary>
        /// writes the byte array to slida mailslot
        /// </summary>
        /// <param name="tokenData"></param>
        public static void WriteToSlida(string filename, byte[] tokenData)
        {
          
            try
            {
                // OpenOrCreate followed by a seek to the end appends the token to the exchange
                // file instead of overwriting it. ReadWrite sharing lets another process keep the
                // file open meanwhile.
                using (FileStream fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                {
                    fs.Seek(0, SeekOrigin.End);
                    fs.Write(tokenData, 0, tokenData.Length);
                    fs.Close();
                }
            }
            catch (Exception e)
            {
                // Errors are only shown and not rethrown, so the caller cannot tell whether the
                // token reached the file.
                MessageBoxEx.Show(Resources.ApplicationName, Resources.ErrorSlidaWrite + "\n" + e.Message,
                    MessageBoxButton.OK, MessageBoxExImage.Error);
            }
        }


    }
}
