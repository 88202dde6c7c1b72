// Stand-in, for 009 (DalriFen): the media-info objects that ISLMediaInfoCreator.Create hands out. One
// object describes one media file from its real headers (GetMediaInfo); its satellites are the
// sound files beside it with the same name (.wav, .a1, .a2), and its .slini file is the settings
// file beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SLMediaInfoServer
{
    public interface ISLIni
    {
        string Name { get; }
        DateTime LastWriteTime { get; }
        long Length { get; }
    }

    public interface ISLMediaInfo
    {
        string Name { get; }
        SLMediaType MediaType { get; }
        double DurationSec { get; }
        int VideoPresent { get; }
        int AudioPresent { get; }
        int AlphaPresent { get; }
        int GetSatellitesCount();
        ISLMediaInfo GetSatellite(int index);
        ISLIni GetSLIni();
    }

    public partial interface ISLMediaInfoCreator
    {
        ISLMediaInfo Create(string media);
    }

    public partial class MediaInfoCreator
    {
        static readonly string[] SatelliteExtensions = { ".wav", ".a1", ".a2" };

        /// <summary>Throws where the file can't be read, as GetMediaInfo does.</summary>
        public ISLMediaInfo Create(string media)
        {
            return new MediaInfoObject(this, media, GetMediaInfo(media));
        }

        class SLIniFile : ISLIni
        {
            readonly FileInfo Info;
            public SLIniFile(string path) { Info = new FileInfo(path); }
            public string Name => Info.FullName;
            public DateTime LastWriteTime => Info.LastWriteTime;
            public long Length => Info.Length;
        }

        class MediaInfoObject : ISLMediaInfo
        {
            readonly MediaInfoCreator Creator;
            readonly MediaInfo Info;
            readonly List<string> Satellites;

            public MediaInfoObject(MediaInfoCreator creator, string file, MediaInfo info)
            {
                Creator = creator;
                Name = file;
                Info = info;
                Satellites = SatelliteExtensions.Select(e => Path.ChangeExtension(file, e))
                    .Where(f => !string.Equals(f, file, StringComparison.OrdinalIgnoreCase) && File.Exists(f)).ToList();
            }

            public string Name { get; }
            public SLMediaType MediaType => Info._type;
            public double DurationSec => Info._durationSec;
            public int VideoPresent => Info._srcVideoPresent;
            public int AudioPresent => Info._srcAudioPresent;
            public int AlphaPresent => Info._srcAlphaPresent;
            public int GetSatellitesCount() => Satellites.Count;
            public ISLMediaInfo GetSatellite(int index) => Creator.Create(Satellites[index]);

            /// <summary>The .slini file beside the media, or null where there is none.</summary>
            public ISLIni GetSLIni()
            {
                string slini = Path.ChangeExtension(Name, ".slini");
                return File.Exists(slini) ? new SLIniFile(slini) : null;
            }
        }
    }
}
