using System;
using System.Collections.Generic;
using System.Linq;

namespace SWTOOLS
{
    /// <summary>
    /// helper class for stuffing and unstuffing stx/etx telegrams
    /// </summary>
    public static class StxEtx
    {
        // control codes
        public static byte dle=0x10;
        public static byte stx=0x02;
        public static byte etx=0x03;

        public static byte[] dle_stx =new byte[] { dle, stx }; // dle_stx byte array
        public static byte[] dle_etx = new byte[] { dle, etx }; // dle_etx byte array

        // returns true when the given byte array starts with a <dle><stx >header
        public static bool IsBlockStart(byte[] data)
        {
            // Arrays shorter than two bytes cannot hold the two-byte marker, and this check keeps
            // the index reads in range.
            if (data.Length < 2) return false; // <dle><stx> fit not even in the buffer
            return data[0] == dle && data[1] == stx; // check frame header
        }

        // returns true when the given byte array ends with a <dle><etx>footer
        public static bool IsBlockEnd(byte[] data)
        {
            if (data.Length < 2) return false; // <dle><etx> fit not even in the buffer
            // Only the last two bytes are checked, so trailing bytes after the footer make this
            // false.
            return data[data.Length - 2] == dle && data[data.Length - 1] == etx; // check frame footer
        }

        // stuffs a stxetx telegram from table data and returns byte array
        public static byte[] AddFrame(byte[] data)
        {

            // Work on a copy so that inserting stuffing bytes never changes the caller's array.
            List<byte> together = new List<byte>(data); // make a list of bytes, the memory behind <data> will not be touched

            // go through data and see if there are <dle>'s in the stream that need to be stuffed
            for (int i = 0; i < together.Count; i++) // for all bytes in the data stream
            {
                if (together[i] == dle) // if this is a <dle>code
                {
                    // Each data <dle> is doubled so that the receiver never reads it as the start
                    // of a marker. For example, data 10 05 becomes 10 02 10 10 05 10 03.
                    together.Insert(i, dle); // then there is apparently also a <dle> in the stream that needs to be stuffed
                    // Step past the doubled byte, or the inserted <dle> would be found again and
                    // doubled forever.
                    i++; // skip the byte just inserted
                }
            }

            // 1. insert <dle><stx> at the front
            together.InsertRange(0, dle_stx); // this inserts into the list of bytes
            // then append <dle><etx> at the end
            together.AddRange(dle_etx); // this appends to the same list of bytes

            return together.ToArray(); // convert list of bytes to array of bytes
        }

        // in the stx/etx block given, take out the frame data
        // and return the unstuffed content or null if none found
        public static byte[] GetFrameContent(byte[] data)
        {
            // go through the telegram byte-by-byte, create one byte array,
            // starting after the first <dle><stx> was found
            // and stopping before the first <dle><etx> is found
            List<byte> unstuffed = new List<byte>(); // create a list of bytes
            byte c = 0;
            int start = -1; // index for <dle><stx> found
            int stop = -1; // index for <dle><etx> found

            // go through data and look for the <dle><stx> and <dle><etx> markers
            for (int i = 0; i < data.Length; i++) // for all bytes in the data stream
            {
                // A doubled data <dle> never pairs with the byte after it. Later markers overwrite
                // earlier ones, so the last <dle><stx> and <dle><etx> in the buffer decide the
                // block.
                if (c == dle && data[i] == stx) // detect <dle><stx>
                {
                    // The content starts right after the stx byte.
                    start = i + 1; // remember index after <dle><stx>
                }
                if (c == dle && data[i] == etx) // detect <dle><etx> combination
                {
                    // The content ends before this <dle>. For example, in 10 02 41 10 03, start is
                    // 2 and stop is 3, which gives one content byte.
                    stop = i - 1; // set index of the <dle> of <dle><etx>
                }
                c = (c == dle && data[i] == dle) ? (byte)0 : data[i]; // remember this byte as the previous one in the stream, a stuffed <dle> pair starts no marker
            }

            // Both markers are required; a partial telegram gives null, not an empty array.
            if (start < 0 || stop < 0) // if there was no start found or no stop found
                return null; // then return null

            // process the block that was found
            byte[] bytes = new byte[stop - start]; // allocate space for the byte array
            // The copied bytes are still stuffed; the loop below removes the doubling.
            Array.Copy(data, start, bytes, 0, bytes.Length); // copy stuffed bytes from the stream

            // now de-stuff even if the <dle><stx> or <dle><etx> messes up the extraction
            for (int i = 0; i < bytes.Length; i++) // for all bytes in the stxetx block
            {
                // The second <dle> of a pair is dropped, so each 10 10 yields one 10.
                if (c == dle && bytes[i] == dle) // stuffed <dle>
                {
                    // The reset makes 10 10 10 10 give two bytes, not one, because the third <dle>
                    // does not pair with the dropped second one.
                    c = 0; // reset last pack character, especially very important for back-to-back <dle> pairs
                }
                else // not stuffed
                {
                    unstuffed.Add(bytes[i]); // add the byte to the result, effectively de-stuffing the stream
                    c = bytes[i]; // remember this byte as the previous one in the stream
                }
            }

            // return list object as bytes
            return unstuffed.ToArray();
        }

    }
}
