/*
 * Checks MovieInfo against a WAV file built on the spot and against a missing file. Wav writes a
 * minimal PCM file of silence at 8000 samples per second, 16-bit mono, into the temporary folder.
 * MovieInfo should then find audio, no video and the written length.
 */
using System;
using System.IO;
using System.Text;
using DrateBex;
using Xunit;

namespace DrateBex.Tests
{
    public class MovieTests
    {
        static string Wav(double seconds)
        {
            string file = Path.Combine(Path.GetTempPath(), "DrateBexTests-" + Guid.NewGuid().ToString("N") + ".wav");
            // 16-bit mono takes 2 bytes per sample, so 2 seconds give 16000 samples and 32000 data
            // bytes.
            int rate = 8000, bytes = (int)(rate * seconds) * 2;
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts everything after itself: "WAVE" (4), the fmt chunk (8 + 16)
                // and the data header (8) make 36, plus the data.
                w.Write(36 + bytes);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16);
                // Format tag 1 is PCM and the next value is 1 channel; the byte rate is rate * 2
                // and each block is 2 bytes of 16 bits.
                w.Write((short)1);
                w.Write((short)1);
                w.Write(rate);
                w.Write(rate * 2);
                w.Write((short)2);
                w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(bytes);
                w.Write(new byte[bytes]);
            }
            return file;
        }

        [Fact]
        public void SoundFileHasAudioOfItsLength()
        {
            var info = new MovieInfo(Wav(2));
            Assert.True(info.Valid, info.ErrorReport());
            Assert.True(info.HasAudio);
            Assert.False(info.HasVideo);
            // Duration is compared to one decimal place.
            Assert.Equal(2.0, info.Duration.TotalSeconds, 1);
        }

        [Fact]
        public void MissingFileIsReportedAsTheCreatorsError()
        {
            var info = new MovieInfo(Path.Combine(Path.GetTempPath(), "no-such-clip.avi"));
            Assert.False(info.Valid);
            // The report for a file that does not exist names the CreateMovie step.
            Assert.Contains("CreateMovie", info.ErrorReport());
        }
    }
}
