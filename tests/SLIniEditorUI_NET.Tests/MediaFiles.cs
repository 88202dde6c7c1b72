/*
 * Writes RIFF media files by nesting byte arrays. Chunk emits a four-character id, a little-endian
 * Int32 length and the data, padded to an even size. List and Riff put a four-character type
 * before their chunks. Ints packs strings as ASCII, shorts as two bytes and anything else as four.
 * Avi and Wav build their headers from these and return the full path. Dispose removes the folder
 * and ignores an IOException.
 */
using System;
using System.IO;
using System.Text;

namespace SLIniEditorUI_NET.Tests
{
    /// <summary>A temporary folder with small media files written here: RIFF headers of an AVI and a WAV.</summary>
    public sealed class MediaFiles : IDisposable
    {
        public string Dir { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "slini-tests-" + Guid.NewGuid().ToString("N"));

        public MediaFiles()
        {
            Directory.CreateDirectory(Dir);
        }

        public string Path(string name) => System.IO.Path.Combine(Dir, name);

        static byte[] Chunk(string id, byte[] data)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes(id));
            // The length counts the data without the pad byte.
            w.Write(data.Length);
            w.Write(data);
            if (data.Length % 2 != 0)
                w.Write((byte)0);
            return ms.ToArray();
        }

        static byte[] List(string type, params byte[][] chunks)
        {
            var ms = new MemoryStream();
            // Exactly four bytes of the type are written, so a shorter type throws and a longer
            // one is cut.
            ms.Write(Encoding.ASCII.GetBytes(type), 0, 4);
            foreach (var c in chunks)
                ms.Write(c, 0, c.Length);
            return Chunk("LIST", ms.ToArray());
        }

        static byte[] Ints(params object[] values)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            foreach (var v in values)
            {
                if (v is string s) w.Write(Encoding.ASCII.GetBytes(s));
                else if (v is short h) w.Write(h);
                else w.Write((int)v);
            }
            return ms.ToArray();
        }

        static void Riff(string file, string type, params byte[][] chunks)
        {
            var body = new MemoryStream();
            body.Write(Encoding.ASCII.GetBytes(type), 0, 4);
            foreach (var c in chunks)
                body.Write(c, 0, c.Length);
            File.WriteAllBytes(file, Chunk("RIFF", body.ToArray()));
        }

        /// <summary>An AVI of frames of width x height at 25 fps with a 48 kHz stereo audio stream.</summary>
        public string Avi(string name, int width, int height, int frames)
        {
            var file = Path(name);
            // 40000 microseconds per frame is 25 fps; frame count, stream count 2, width and
            // height follow.
            var avih = Ints(40000, 0, 0, 0x10, frames, 0, 2, 0, width, height, 0, 0, 0, 0);
            // Scale 1 and rate 25 give 25 fps, with a length in frames.
            var strhV = Ints("vids", "DIB ", 0, 0, 0, 1, 25, 0, frames, 0, 0, 0, 0, 0);
            var strfV = Ints(40, width, height, (short)1, (short)24, 0, width * height * 3, 0, 0, 0, 0);
            // The length in samples is 48000 * frames / 25; for example, 50 frames give 96000
            // samples, which is two seconds.
            var strhA = Ints("auds", 0, 0, 0, 0, 1, 48000, 0, 48000 * frames / 25, 0, 0, 4, 0, 0);
            // PCM tag 1, 2 channels, 48000 Hz, 192000 bytes per second (48000 * 4), block align 4,
            // 16 bits.
            var strfA = Ints((short)1, (short)2, 48000, 192000, (short)4, (short)16);
            Riff(file, "AVI ",
                List("hdrl", Chunk("avih", avih),
                    List("strl", Chunk("strh", strhV), Chunk("strf", strfV)),
                    List("strl", Chunk("strh", strhA), Chunk("strf", strfA))),
                List("movi", Chunk("00db", new byte[width * height * 3])));
            return file;
        }

        /// <summary>A 16-bit PCM WAV of the given length.</summary>
        public string Wav(string name, int sampleRate, short channels, double seconds)
        {
            var file = Path(name);
            // 44100 Hz stereo gives 176400 bytes per second, so 0.5 s gives 88200 data bytes.
            var byteRate = sampleRate * channels * 2;
            Riff(file, "WAVE", Chunk("fmt ", Ints((short)1, channels, sampleRate, byteRate, (short)(channels * 2), (short)16)),
                Chunk("data", new byte[(int)(byteRate * seconds)]));
            return file;
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
