/*
 * Builds minimal RIFF files byte by byte. Chunk writes a four-letter id, the body length as
 * BitConverter gives it, and the body padded to even length. List wraps items in a LIST with a
 * type, and Riff puts everything under the RIFF header with its form type. WriteAvi assembles a
 * header list, with the main header and one stream list per stream, and then a movi list of
 * interleaved zero-filled frame and audio chunks. WriteWav writes a fmt chunk and a zero-filled
 * data chunk.
 */
using System;
using System.IO;
using System.Text;

namespace ZenleLor.Common.Tests
{
    /// <summary>
    /// Writes small RIFF files (AVI with an RGB video stream and an optional PCM audio stream,
    /// WAV) for the media tests.
    /// </summary>
    static class Media
    {
        static byte[] Chunk(string id, byte[] body)
        {
            var ms = new MemoryStream();
            // The id must have exactly four characters, since four bytes are written from it.
            ms.Write(Encoding.ASCII.GetBytes(id), 0, 4);
            ms.Write(BitConverter.GetBytes(body.Length), 0, 4);
            ms.Write(body, 0, body.Length);
            // The size field holds the unpadded length; an odd body gets one pad byte, so a 5-byte
            // body makes a 4+4+5+1 = 14-byte chunk.
            if (body.Length % 2 == 1) ms.WriteByte(0);
            return ms.ToArray();
        }

        static byte[] List(string type, params byte[][] items)
        {
            var ms = new MemoryStream();
            ms.Write(Encoding.ASCII.GetBytes(type), 0, 4);
            foreach (var i in items) ms.Write(i, 0, i.Length);
            // The LIST size covers the four-letter type plus all items.
            return Chunk("LIST", ms.ToArray());
        }

        static byte[] Ints(params int[] v)
        {
            var b = new byte[v.Length * 4];
            for (int i = 0; i < v.Length; i++) BitConverter.GetBytes(v[i]).CopyTo(b, i * 4);
            return b;
        }

        static byte[] StreamHeader(string type, int scale, int rate, int length, int sampleSize)
        {
            // 56 bytes is the AVI stream header size; type sits at offset 0, scale at 20, rate at
            // 24, length at 32 and sample size at 44, and every other field stays zero.
            var b = new byte[56];
            Encoding.ASCII.GetBytes(type).CopyTo(b, 0);
            BitConverter.GetBytes(scale).CopyTo(b, 20);
            BitConverter.GetBytes(rate).CopyTo(b, 24);
            BitConverter.GetBytes(length).CopyTo(b, 32);
            BitConverter.GetBytes(sampleSize).CopyTo(b, 44);
            return b;
        }

        public static byte[] WaveFormat(short channels, int rate, short bits)
        {
            // Block align is the bytes in one sample frame, e.g. 2 channels × 16 bits / 8 = 4, and
            // the byte rate is rate × align, e.g. 48000 × 4 = 192000. The 18 bytes end with a zero
            // extra-size field, and format tag 1 marks PCM.
            short align = (short)(channels * bits / 8);
            var b = new byte[18];
            BitConverter.GetBytes((short)1).CopyTo(b, 0);
            BitConverter.GetBytes(channels).CopyTo(b, 2);
            BitConverter.GetBytes(rate).CopyTo(b, 4);
            BitConverter.GetBytes(rate * align).CopyTo(b, 8);
            BitConverter.GetBytes(align).CopyTo(b, 12);
            BitConverter.GetBytes(bits).CopyTo(b, 14);
            return b;
        }

        static byte[] Riff(string form, params byte[][] items)
        {
            var ms = new MemoryStream();
            foreach (var i in items) ms.Write(i, 0, i.Length);
            var body = ms.ToArray();
            var r = new byte[12 + body.Length];
            Encoding.ASCII.GetBytes("RIFF").CopyTo(r, 0);
            // The RIFF size counts the form type and the body but not the first eight bytes.
            BitConverter.GetBytes(body.Length + 4).CopyTo(r, 4);
            Encoding.ASCII.GetBytes(form).CopyTo(r, 8);
            body.CopyTo(r, 12);
            return r;
        }

        /// <summary>
        /// frames of width x height RGB24 at 25 fps; with audio, 48 kHz stereo 16-bit PCM split
        /// into audioChunks chunks of audioBytes each.
        /// </summary>
        public static void WriteAvi(string path, int width, int height, int frames, int audioChunks, int audioBytes)
        {
            // A 40-byte bitmap info header: its size, width, height, one plane and 24 bits per
            // pixel, with compression left zero for uncompressed RGB.
            var bih = new byte[40];
            BitConverter.GetBytes(40).CopyTo(bih, 0);
            BitConverter.GetBytes(width).CopyTo(bih, 4);
            BitConverter.GetBytes(height).CopyTo(bih, 8);
            BitConverter.GetBytes((short)1).CopyTo(bih, 12);
            BitConverter.GetBytes((short)24).CopyTo(bih, 14);
            var streams = audioChunks > 0 ? 2 : 1;
            // The main header starts with 40000 µs per frame, i.e. 25 fps, matching scale 1 and
            // rate 25 in the video stream header. For audio, scale 4 and rate 192000 give 48000
            // four-byte stereo frames per second, and the length in frames is total bytes / 4,
            // e.g. 10 chunks of 1920 bytes give 4800. With no audio, an empty array adds nothing.
            var hdrl = List("hdrl",
                Chunk("avih", Ints(40000, 0, 0, 0, frames, 0, streams, 0, width, height, 0, 0, 0, 0)),
                List("strl", Chunk("strh", StreamHeader("vids", 1, 25, frames, 0)), Chunk("strf", bih)),
                audioChunks > 0
                    ? List("strl", Chunk("strh", StreamHeader("auds", 4, 192000, audioChunks * audioBytes / 4, 4)), Chunk("strf", WaveFormat(2, 48000, 16)))
                    : new byte[0]);
            var movi = new MemoryStream();
            var m = Encoding.ASCII.GetBytes("movi");
            movi.Write(m, 0, 4);
            // For each index a 00dc frame of width × height × 3 bytes comes before a 01wb audio
            // chunk, until the longer of the two runs out.
            for (int i = 0; i < Math.Max(frames, audioChunks); i++)
            {
                if (i < frames) { var c = Chunk("00dc", new byte[width * height * 3]); movi.Write(c, 0, c.Length); }
                if (i < audioChunks) { var c = Chunk("01wb", new byte[audioBytes]); movi.Write(c, 0, c.Length); }
            }
            // The movi buffer already begins with its type, so Chunk("LIST") wraps it directly
            // instead of List.
            File.WriteAllBytes(path, Riff("AVI ", hdrl, Chunk("LIST", movi.ToArray())));
        }

        public static void WriteWav(string path, short channels, int rate, short bits, int dataBytes)
        {
            // Unlike the AVI audio, the WAV format follows the given channels, rate and bits, and
            // the data is all zero bytes.
            File.WriteAllBytes(path, Riff("WAVE", Chunk("fmt ", WaveFormat(channels, rate, bits)), Chunk("data", new byte[dataBytes])));
        }
    }
}
