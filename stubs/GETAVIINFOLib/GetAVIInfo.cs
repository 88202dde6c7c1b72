// Stand-in for the GETAVIINFOLib COM component: reads the audio streams of an AVI file (or the
// one stream of a WAV file) from the RIFF headers: stream header, format block and the list of
// audio chunks. Buffers are filled the way the callers read them: the stream info in the
// AVISTREAMINFO layout (scale at 20, rate at 24, start at 28, length at 32), the format block as
// stored in the file (WAVEFORMATEX).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GETAVIINFOLib
{
    public class GetAVIInfo
    {
        class AudioStream
        {
            public byte[] Header = new byte[0];
            public byte[] Format = new byte[0];
            public readonly List<int> ChunkOffsets = new List<int>();
            public readonly List<int> ChunkSizes = new List<int>();
        }

        readonly List<AudioStream> _audio = new List<AudioStream>();
        // Audio stream by its number in the file (the digits of the "NNwb" chunk ids).
        readonly Dictionary<int, AudioStream> _byNumber = new Dictionary<int, AudioStream>();

        /// <summary>
        /// Reads the headers and the chunk index of the file.
        /// </summary>
        public void FastLoad(string file)
        {
            _audio.Clear();
            _byNumber.Clear();
            byte[] d = File.ReadAllBytes(file);
            if (d.Length < 12 || Ascii(d, 0) != "RIFF")
                throw new COMException("Not a RIFF file: " + file, unchecked((int)0x8007000D));
            string form = Ascii(d, 8);
            if (form == "WAVE")
                LoadWave(d);
            else
            {
                int number = 0;
                Walk(d, 12, d.Length, ref number);
            }
        }

        static string Ascii(byte[] d, int pos)
        {
            return Encoding.ASCII.GetString(d, pos, 4);
        }

        static int Size(byte[] d, int pos)
        {
            int size = BitConverter.ToInt32(d, pos + 4);
            return size < 0 || pos + 8 + size > d.Length ? d.Length - pos - 8 : size;
        }

        static byte[] Slice(byte[] d, int pos, int len)
        {
            byte[] r = new byte[len];
            Array.Copy(d, pos, r, 0, len);
            return r;
        }

        void Walk(byte[] d, int pos, int end, ref int number)
        {
            AudioStream current = null;
            while (pos + 8 <= end)
            {
                string id = Ascii(d, pos);
                int size = Size(d, pos);
                int body = pos + 8;
                if (id == "LIST" && size >= 4)
                {
                    string list = Ascii(d, body);
                    if (list == "strl")
                    {
                        Walk(d, body + 4, body + size, ref number);
                        number++;
                    }
                    else
                        Walk(d, body + 4, body + size, ref number);
                }
                else if (id == "strh" && size >= 36 && Ascii(d, body) == "auds")
                {
                    current = new AudioStream { Header = Slice(d, body, size) };
                    _audio.Add(current);
                    _byNumber[number] = current;
                }
                else if (id == "strf" && current != null)
                    current.Format = Slice(d, body, size);
                else if (id.EndsWith("wb") && int.TryParse(id.Substring(0, 2), out int n) && _byNumber.TryGetValue(n, out AudioStream s))
                {
                    s.ChunkOffsets.Add(body);
                    s.ChunkSizes.Add(size);
                }
                pos = body + size + (size & 1);
            }
        }

        /// <summary>
        /// A WAV file is one audio stream: its header is made from the format block (scale = block
        /// align, rate = bytes per second, length in blocks) and its data chunk is the one chunk.
        /// </summary>
        void LoadWave(byte[] d)
        {
            AudioStream s = new AudioStream();
            for (int pos = 12; pos + 8 <= d.Length;)
            {
                string id = Ascii(d, pos);
                int size = Size(d, pos);
                if (id == "fmt ")
                    s.Format = Slice(d, pos + 8, size);
                else if (id == "data")
                {
                    s.ChunkOffsets.Add(pos + 8);
                    s.ChunkSizes.Add(size);
                }
                pos += 8 + size + (size & 1);
            }
            if (s.Format.Length < 16)
                throw new COMException("No format in WAV file", unchecked((int)0x8007000D));
            int align = Math.Max((int)BitConverter.ToInt16(s.Format, 12), 1);
            int data = 0;
            foreach (int size in s.ChunkSizes)
                data += size;
            s.Header = new byte[56];
            Encoding.ASCII.GetBytes("auds").CopyTo(s.Header, 0);
            BitConverter.GetBytes(align).CopyTo(s.Header, 20);
            BitConverter.GetBytes(BitConverter.ToInt32(s.Format, 8)).CopyTo(s.Header, 24);
            BitConverter.GetBytes(data / align).CopyTo(s.Header, 32);
            BitConverter.GetBytes(align).CopyTo(s.Header, 44);
            _audio.Add(s);
        }

        AudioStream Stream(int stream)
        {
            if (stream < 0 || stream >= _audio.Count)
                throw new COMException("No audio stream " + stream, unchecked((int)0x80070057));
            return _audio[stream];
        }

        /// <summary>
        /// Copies up to bufLen bytes to the buffer that starts at buf.
        /// </summary>
        static unsafe int Copy(byte[] src, out byte buf, int bufLen)
        {
            buf = 0;
            int n = Math.Min(src.Length, bufLen);
            fixed (byte* p = &buf)
                Marshal.Copy(src, 0, (IntPtr)p, n);
            return n;
        }

        /// <summary>
        /// Stream info of an audio stream; written is the byte count copied, total the size of
        /// the stream's info.
        /// </summary>
        public void GetAudioStreamInfo(int stream, out byte buf, int bufLen, out int written, out int total)
        {
            byte[] h = Stream(stream).Header;
            total = h.Length;
            written = Copy(h, out buf, bufLen);
        }

        public void GetAudioChunkNumber(int stream, out int count)
        {
            count = Stream(stream).ChunkOffsets.Count;
        }

        /// <summary>
        /// The stream's format block; written is the byte count copied.
        /// </summary>
        public void GetAudioFormatInfo(int stream, out byte buf, int bufLen, out int written)
        {
            written = Copy(Stream(stream).Format, out buf, bufLen);
        }

        /// <summary>
        /// One audio chunk: where its data begins in the file, the bytes of audio it holds, and
        /// the samples (blocks of the format's alignment) in those bytes.
        /// </summary>
        public void GetAudioChunkInfo(int stream, int index, out int begin, out uint size, out uint sampleCount)
        {
            AudioStream s = Stream(stream);
            if (index < 0 || index >= s.ChunkOffsets.Count)
                throw new COMException("No audio chunk " + index, unchecked((int)0x80070057));
            begin = s.ChunkOffsets[index];
            size = (uint)s.ChunkSizes[index];
            sampleCount = size / (uint)Math.Max((int)BitConverter.ToInt16(s.Format, 12), 1);
        }
    }
}
