// Stand-in for the native media-info COM server (not here): SLMediaInfo.Create() gives a
// MediaInfoCreator that reads the real headers of AVI and WAV files and the size of still images,
// and the settings of the .slini file beside the media.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SLMediaInfoServer
{
    public static partial class SLMediaInfo
    {
        public static object Create()
        {
            return new MediaInfoCreator();
        }
    }

    public partial class MediaInfoCreator : ISLMediaInfoCreator, ISLPrimaryInit
    {
        static readonly string[] ImageExtensions = { ".bmp", ".png", ".jpg", ".jpeg", ".gif", ".tif", ".tiff" };

        public int Lcid { get; private set; }

        public void PrimaryInit(int lcid, string guardEventName)
        {
            Lcid = lcid;
        }

        public string GetFilter(SLMediaType type)
        {
            var all = type == SLMediaType.SLM_TYPE_ALL;
            var parts = new List<string>();
            if (all)
                parts.Add("Media files|*.avi;*.wav;*" + string.Join(";*", ImageExtensions));
            if (all || type == SLMediaType.SLM_TYPE_AVI)
                parts.Add("AVI (*.avi)|*.avi");
            if (all || type == SLMediaType.SLM_TYPE_WAV)
                parts.Add("WAV (*.wav)|*.wav");
            if (all || type == SLMediaType.SLM_TYPE_IMAGE)
                parts.Add("Images|*" + string.Join(";*", ImageExtensions));
            return string.Join("|", parts) + "|";
        }

        public SLMediaTypeDescr GetTypeDescr(SLMediaType type)
        {
            string descr;
            switch (type)
            {
                case SLMediaType.SLM_TYPE_AVI: descr = "AVI"; break;
                case SLMediaType.SLM_TYPE_WAV: descr = "WAV"; break;
                case SLMediaType.SLM_TYPE_IMAGE: descr = "Image"; break;
                case SLMediaType.SLM_TYPE_VIDEO_FRAME_SEQUENCE: descr = "Frame sequence"; break;
                default: descr = "Unknown"; break;
            }
            return new SLMediaTypeDescr { _type = type, _typeDescr = descr };
        }

        /// <summary>Throws when the file can't be read; an unknown format gives SLM_TYPE_UNKNOWN.</summary>
        public MediaInfo GetMediaInfo(string file)
        {
            var info = new MediaInfo();
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                var head = reader.BaseStream.Length >= 12 ? Encoding.ASCII.GetString(reader.ReadBytes(12)) : string.Empty;
                if (head.StartsWith("RIFF") && head.EndsWith("AVI "))
                    ReadRiff(reader, ref info, SLMediaType.SLM_TYPE_AVI);
                else if (head.StartsWith("RIFF") && head.EndsWith("WAVE"))
                    ReadRiff(reader, ref info, SLMediaType.SLM_TYPE_WAV);
            }
            if (info._type == SLMediaType.SLM_TYPE_UNKNOWN && Array.IndexOf(ImageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
            {
                using (var image = System.Drawing.Image.FromFile(file))
                {
                    info._type = SLMediaType.SLM_TYPE_IMAGE;
                    info._srcCX = image.Width;
                    info._srcCY = image.Height;
                    info._srcVideoPresent = 1;
                    info._srcAlphaPresent = System.Drawing.Image.IsAlphaPixelFormat(image.PixelFormat) ? 1 : 0;
                }
            }
            ReadSlIni(Path.ChangeExtension(file, ".slini"), ref info);
            return info;
        }

        /// <summary>Walks the RIFF chunks: avih/strh/strf of AVI streams, fmt/data of a WAV.</summary>
        static void ReadRiff(BinaryReader reader, ref MediaInfo info, SLMediaType type)
        {
            info._type = type;
            var stream = reader.BaseStream;
            string streamType = null;
            int byteRate = 0, usPerFrame = 0, frames = 0;
            while (stream.Position + 8 <= stream.Length)
            {
                var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                var size = reader.ReadUInt32();
                var next = stream.Position + size + (size & 1);
                if (id == "LIST")
                {
                    // hdrl and strl hold the header chunks, read on; movi holds only the frames
                    if (Encoding.ASCII.GetString(reader.ReadBytes(4)) == "movi")
                        break;
                    continue;
                }
                switch (id)
                {
                    case "avih":
                        usPerFrame = reader.ReadInt32();
                        reader.ReadBytes(12);
                        frames = reader.ReadInt32();
                        reader.ReadBytes(12);
                        info._srcCX = reader.ReadInt32();
                        info._srcCY = reader.ReadInt32();
                        break;
                    case "strh":
                        streamType = Encoding.ASCII.GetString(reader.ReadBytes(4));
                        var handler = reader.ReadUInt32();
                        reader.ReadBytes(12);
                        var scale = reader.ReadInt32();
                        var rate = reader.ReadInt32();
                        reader.ReadInt32();
                        var length = reader.ReadInt32();
                        if (streamType == "vids")
                        {
                            info._srcVideoPresent = 1;
                            info._srcFOURCC = handler;
                            if (scale > 0 && rate > 0)
                            {
                                info._srcFrameRate = (double)rate / scale;
                                info._durationSec = length / info._srcFrameRate;
                            }
                        }
                        break;
                    case "strf":
                        if (streamType == "vids" && size >= 20)
                        {
                            reader.ReadBytes(14); // size, width, height, planes
                            var bitCount = reader.ReadInt16();
                            var compression = reader.ReadUInt32();
                            if (compression != 0)
                                info._srcFOURCC = compression;
                            info._srcAlphaPresent = bitCount == 32 ? 1 : 0;
                        }
                        else if (streamType == "auds" && size >= 16)
                        {
                            ReadWaveFormat(reader, ref info);
                        }
                        break;
                    case "fmt ":
                        byteRate = ReadWaveFormat(reader, ref info);
                        break;
                    case "data":
                        if (byteRate > 0)
                            info._durationSec = (double)size / byteRate;
                        break;
                }
                if (next > stream.Length)
                    break;
                stream.Position = next;
            }
            if (type == SLMediaType.SLM_TYPE_AVI && info._srcFrameRate == 0 && usPerFrame > 0)
            {
                info._srcFrameRate = 1000000.0 / usPerFrame;
                info._durationSec = frames / info._srcFrameRate;
            }
        }

        static int ReadWaveFormat(BinaryReader reader, ref MediaInfo info)
        {
            reader.ReadInt16(); // format tag
            info._srcAudioPresent = 1;
            info._srcAudioChannels = reader.ReadInt16();
            info._srcAudioSampleRate = reader.ReadInt32();
            return reader.ReadInt32();
        }

        /// <summary>FieldOrder, AspectRatio ("x:y") and Crop of the media's .slini file.</summary>
        static void ReadSlIni(string slIni, ref MediaInfo info)
        {
            if (!File.Exists(slIni))
                return;
            foreach (var line in File.ReadAllLines(slIni))
            {
                var pos = line.IndexOf('=');
                if (pos <= 0)
                    continue;
                var key = line.Substring(0, pos).Trim();
                var value = line.Substring(pos + 1).Trim();
                if (string.Equals(key, "FieldOrder", StringComparison.OrdinalIgnoreCase))
                    int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out info._sliniFieldOrder);
                else if (string.Equals(key, "Crop", StringComparison.OrdinalIgnoreCase))
                    int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out info._sliniCrop);
                else if (string.Equals(key, "AspectRatio", StringComparison.OrdinalIgnoreCase))
                {
                    var xy = value.Split(':');
                    if (xy.Length == 2)
                    {
                        int.TryParse(xy[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out info._sliniAspectRatioX);
                        int.TryParse(xy[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out info._sliniAspectRatioY);
                    }
                }
            }
        }
    }
}
