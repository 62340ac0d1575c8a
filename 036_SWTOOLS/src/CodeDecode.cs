/*
 * Encrypts and decrypts text with a repeating XOR key, either as raw bytes or as an uppercase hex
 * string. Code XORs each byte from swtools.StringToByteArray with the key character at the same
 * position, cycling through the key; Decode applies the same XOR again and turns every byte back
 * into one char. The hex helpers wrap these two so a coded value can be stored as text and read
 * back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
            byte[] B = swtools.StringToByteArray(TextToCode);
            List<byte> o = new List<byte>();

            int i = 0;
            byte b;
            foreach (byte x in B)
            {
                // The key must be non-empty and every char must be in 0..255, or the index or
                // Convert.ToByte throws; with key "AB", the bytes use key chars 0, 1, 0, 1.
                b = Convert.ToByte(key[i]);
                o.Add((byte)(x ^ b));
                
                if (i < key.Length - 1)
                    i++;
                else
                    i = 0;
            }

            return o.ToArray();
        }

        public string CodeToHexStr(string TextToCode)
        {   return ConvertToHexString(Code(TextToCode));   }

        public string Decode(byte[] CodedText)
        {
            int i = 0;
            byte b;
            StringBuilder s = new StringBuilder(string.Empty);

            foreach (byte x in CodedText)
            {
                b = Convert.ToByte(key[i]);
                // Each byte yields exactly one char with that code, so every result char is in the
                // range 0..255.
                s.Append(Convert.ToChar(x ^ b));

                if (i < key.Length - 1)
                    i++;
                else
                    i = 0;
            }
            return s.ToString();
        }

        public string DecodeFromHexStr(string HexStrToDecode)
        {
            byte[] B = ConvertToByteArray(HexStrToDecode);
            return Decode(B);
        }
        
        public static string ConvertToHexString(byte[] CodedBytes)
        {
            StringBuilder s = new StringBuilder(string.Empty);
            foreach (byte x in CodedBytes)
                s.Append(x.ToString("X2"));
            return s.ToString();
        }

        public static byte[] ConvertToByteArray(string HexStr)
        {
            byte B;
            List<byte> o = new List<byte>();

            for (int x = 0; x < HexStr.Length; x += 2)
            {
                try
                {
                    // An odd-length string makes the last Substring throw, so it ends like any
                    // non-hex pair: an empty array, never a partial one.
                    string sub = HexStr.Substring(x, 2);
                    B = byte.Parse(sub, NumberStyles.HexNumber);
                    o.Add(B);
                }
                catch (Exception)
                {
                    o.Clear();
                    break;
                }
            }
            return o.ToArray();
        }
    }
}
