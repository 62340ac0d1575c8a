/*
 * Applies a repeating-key XOR to text: Code turns the text into bytes and XORs each with the next
 * key character, and Decode undoes it by XORing again with the same key and mapping each byte to a
 * char. The hex helpers wrap both directions so coded bytes can travel as a string, so
 * DecodeFromHexStr expects output of CodeToHexStr made with the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SWTOOLS
{
    public class CodeDecode
    {
        private string key;

        public CodeDecode(string key)
        {
            this.key = key;
        }

        public byte[] Code(string TextToCode)
        {
            byte[] CodedBytes;
            
            byte[] bytesToCode = swtools.StringToByteArray(TextToCode);

            List<byte> codedBytesList = new List<byte>();


            // i walks the key and wraps to 0 after the last character, so with key length 3 it
            // runs 0,1,2,0,1 and so on. A key character above 255 makes Convert.ToByte throw, and
            // an empty key throws on the first byte.
            int i = 0;
            foreach(byte val in bytesToCode)
            {
                byte keyVal = Convert.ToByte(key[i]);
                codedBytesList.Add((byte)(val ^ keyVal));

                if (i < key.Length - 1)
                    i++;
                else
                    i = 0;
            }

            CodedBytes = codedBytesList.ToArray();

            return CodedBytes;
        }

        public string CodeToHexStr(string TextToCode)
        {
            byte[] CodedBytes = Code(TextToCode);

            string hexStr = ConvertToHexString(CodedBytes);
            
            return hexStr;
        }

        public string Decode(byte[] CodedText)
        {
            int i = 0;
            byte keyVal;
            StringBuilder decodedStr = new StringBuilder(string.Empty);

            foreach(byte val in CodedText)
            {
                keyVal = Convert.ToByte(key[i]);
                // Each XOR result fits in a byte, so decoded characters stay in the range 0 to
                // 255.
                decodedStr.Append(Convert.ToChar(val ^ keyVal));

                if (i < key.Length - 1)
                    i++;
                else
                    i = 0;
            }

            return decodedStr.ToString();
        }
        
        public string DecodeFromHexStr(string HexStrToDecode)
        {
            byte[] bytesToDecode = ConvertToByteArray(HexStrToDecode);

            string decodedString = Decode(bytesToDecode);

            return decodedString;
        }

        public static string ConvertToHexString(byte[] CodedBytes)
        {
            StringBuilder CodedStr = new StringBuilder(string.Empty);

            foreach(byte b in CodedBytes)
            {
                // X2 gives two uppercase hex digits per byte, so 10 becomes 0A and the string is
                // twice the byte count long.
                CodedStr.Append(b.ToString("X2"));
            }

            return CodedStr.ToString();
        }

        public static byte[] ConvertToByteArray(string HexStr)
        {
            List<byte> bytesList = new List<byte>();

            for(int i = 0; i < HexStr.Length; i += 2)
            {
                try
                {
                    string hexVal = HexStr.Substring(i, 2);
                    byte value = byte.Parse(hexVal, System.Globalization.NumberStyles.HexNumber);
                    bytesList.Add(value);
                }
                catch (Exception)
                {
                    // Any bad pair, including a lone trailing digit from an odd-length string,
                    // discards everything parsed so far, so the result is an empty array rather
                    // than a partial one.
                    bytesList.Clear();
                    break;
                }
            }

            return bytesList.ToArray();
        }

        
    }
}
