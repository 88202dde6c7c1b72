/*
 * Builds throwaway AVI and WAV files with the Media helper in a per-instance temp folder and
 * checks what AVIInfo reports about them. In one case the video and the audio both come from the
 * AVI itself. In the other, a WAV named after the clip sits beside it, and that file is expected
 * to supply the audio instead.
 */
using System;
using System.IO;
using Xunit;

namespace ZenleLor.Common.Tests
{
    /// <summary>AVIInfo reads a clip's video and audio through the movie library and the AVI reader.</summary>
    public class MediaInfoTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder named by a fresh GUID, so both tests can write
        /// clip.avi without clashing; Dispose removes the folder with everything in it.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zl-media-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void AviGivesVideoAndItsOwnAudioStream()
        {
            string f = Path.Combine(dir, "clip.avi");
            Media.WriteAvi(f, 64, 48, 5, 2, 7680);   // 2 x 7680 bytes at 192000 bytes/s = 80 ms

            var info = new AVIInfo(f);

            Assert.Equal(0, info.Error);
            Assert.Equal("AVI", info.FileFormat);
            Assert.True(info.video.Present);
            Assert.Equal(64, info.video.Width);
            Assert.Equal(48, info.video.Height);
            Assert.Equal(25f, info.video.fps);
            Assert.Equal(5, info.video.LengthAsFrame);
            Assert.Equal("RGB", info.video.codec);
            Assert.Equal("PAL", info.video.TVStandart);
            Assert.True(info.audio.Present);
            Assert.False(info.audio.IsExternal);
            Assert.Equal(0, info.audio.Error);
            Assert.Equal(2, info.audio.Channels);
            Assert.Equal(48000, info.audio.Frequency);
            Assert.Equal("Microsoft PCM", info.audio.codec);
            // The 80 ms from the comment above, in microseconds: 80 × 1000 = 80000.
            Assert.Equal(80000L, info.audio.LengthAsMks);
        }

        [Fact]
        public void CompanionWavTakesOverTheAudio()
        {
            string f = Path.Combine(dir, "clip.avi");
            Media.WriteAvi(f, 32, 32, 25, 0, 0);
            Media.WriteWav(Path.Combine(dir, "clip_eng.wav"), 1, 44100, 16, 88200);   // 1 s

            var info = new AVIInfo(f);

            Assert.Equal(0, info.Error);
            Assert.True(info.audio.IsExternal);
            Assert.True(info.audio.Present);
            Assert.Equal(1, info.audio.Channels);
            Assert.Equal(44100, info.audio.Frequency);
            Assert.Equal(16, info.audio.BitPerSample);
            Assert.Equal(1000000L, info.audio.LengthAsMks);
            // 44100 samples/s × 16 bits = 705600 bit/s, so the rate is 705.6 kbit/s, compared to
            // three decimals.
            Assert.Equal(705.6f, info.audio.Rate, 3);
        }
    }
}
