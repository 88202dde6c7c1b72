/*
 * Wraps the audio side of a movie-list COM object and turns its stream description into a managed
 * struct. Each wrapper method makes one native call through the inherited Do helper and passes it
 * an operation name. AudioStreamGetInfoEx fills a library struct whose size it sets first. It then
 * hands that struct and the returned file name to SLTMAudioStreamInfoEx.From, which copies the
 * numbers and rebuilds the language text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using MovieListLibraryLib;

namespace DrateBex.ComWrappers
{
    /// <summary>
    /// Managed copy of one audio stream description; its numeric fields mirror the library struct
    /// one to one and are filled by From.
    /// </summary>
    public struct SLTMAudioStreamInfoEx
    {
        public System.Int32 _cb;
        public System.Int32 _index;

        public System.Int32 _id;

        public double _durationSec;
        public System.Int32 _channels;
        public System.UInt32 _sampleRate;

        public string language;
        public string filename;
        public void From(ref MovieListLibraryLib.SLTMAudioStreamInfoEx info, string fname)
        {
            _cb = info._cb;
            _index = info._index;
            _id = info._id;
            _durationSec = info._durationSec;
            _channels = info._channels;
            _sampleRate = info._sampleRate;
            StringBuilder b = new StringBuilder();
            // Every zero element is dropped, not only trailing ones, so a padded buffer such as
            // {'e','n',0,0} becomes "en".
            foreach(var c in info.language)
            {
                if (c != 0)
                    b.Append((char)c);
            }
            language = b.ToString();
            filename = fname;
        }
        /// <summary>
        /// Количество семплов
        /// </summary>
        public int SampleCount()
        {
            // Total samples over all channels is duration times channels times rate, truncated
            // toward zero: 2.5 s × 2 × 48000 = 240000. Above about 22369 s at 2 channels and 48000
            // Hz, the product exceeds int.MaxValue.
            return (int)(_durationSec * _channels * _sampleRate);
        }
    }
    public class Com_ISLTMMovieAudioNEx : ErrInfo
    {
        private MovieListLibraryLib.ISLTMMovieAudioNEx Com;
        public Com_ISLTMMovieAudioNEx(object obj) : base("ISLTMMovieAudioNEx")
        {
            ECast(obj, () => { Com = (MovieListLibraryLib.ISLTMMovieAudioNEx)obj; });
        }
        public override object ComObject { get { return Com; } }
        public int get_AudioCurrShot(int index)
        {
            int ret = 0;
            // The native interface exposes this value as an indexer keyed by stream index; 0 is
            // returned if the lambda does not reach the assignment.
            Do(() => { ret = Com[index]; }, "get_AudioCurrShot");
            return ret;
        }
        /*Устанавливает позицию шота воспроизведения аудиодорожки movie*/
        public void set_AudioCurrShot(int index, int value)
        {
            Do(() => { Com[index] = value; }, "set_AudioCurrShot");
        }


        public void PrepareMulti(ref MovieListLibraryLib.PrepareInfoMulti pPrepareInfo)
        {
            MovieListLibraryLib.PrepareInfoMulti pinfo = pPrepareInfo;
            // Changes the native call makes to the struct land in the local copy and are then
            // copied back to the caller.
            Do(() => { Com.PrepareMulti(ref pinfo); }, "PrepareMulti");
            pPrepareInfo = pinfo;
        }

        public void AudioStreamGetInfoEx(int index, ref SLTMAudioStreamInfoEx pInfo)
        {
            MovieListLibraryLib.SLTMAudioStreamInfoEx info = new MovieListLibraryLib.SLTMAudioStreamInfoEx(); ;
            string fname = null;
            // The struct's marshaled size is stored in _cb before the call, so the native method
            // receives it along with the otherwise zeroed struct.
            info._cb = Marshal.SizeOf(info);
            Do(() => { Com.AudioStreamGetInfoEx(index, ref info, out fname); }, "AudioStreamGetInfo");
            // From runs after Do whatever the outcome; if the call did not complete and Do
            // returns, info holds only _cb and fname is still null.
            pInfo.From(ref info, fname);
        }

        public void AudioStreamSetPosition(int index, int shot)
        {
            Do(() => { Com.AudioStreamSetPosition(index, shot); }, "AudioStreamSetPosition");
        }
        public int AudioStreamGetNextShot(int index, IntPtr ppBuff)
        {
            int ret = 0;
            Do(() => { ret = Com.AudioStreamGetNextShot(index, ppBuff); }, "AudioStreamGetNextShot");
            return ret;
        }
        public void AudioSkipShots(int index, int shots)
        {
            Do(() => { Com.AudioSkipShots(index, shots); }, "AudioSkipShots");
        }
        public void AudioUseRemapping(int use)
        {
            Do(() => { Com.AudioUseRemapping(use); }, "AudioUseRemapping");
        }
    }
}
