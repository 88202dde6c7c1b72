/*
 * Casts an object to ISLTMMovie and exposes its properties and methods as wrappers. Each wrapper
 * runs the COM call inside the inherited Do, named after the COM accessor, such as get_duration.
 * Every getter starts from a default and returns that default unchanged if the lambda never
 * assigns. Setters forward the value as is. Out and ref results pass through locals, because
 * lambdas cannot capture such parameters.
 */
using Common;
using MovieListLibraryLib;

namespace DrateBex.ComWrappers
{
    public class Com_ISLTMMovie : ErrInfo
    {
        private ISLTMMovie Com;

        public Com_ISLTMMovie(object obj) : base("ISLTMMovie")
        {
            ECast(obj, () => { Com = (ISLTMMovie)obj; });
        }

        public override object ComObject { get { return this.Com; } }

        public int BaseShot
        {
            // This is the pattern for every getter: ret starts at 0 and is overwritten only when
            // the COM read inside Do assigns it.
            get { int ret = 0; Do(() => { ret = Com.BaseShot; }, "get_BaseShot"); return ret; }
        }

        public int CurrentShot
        {
            get { int ret = 0; Do(() => { ret = Com.CurrentShot; }, "get_CurrentShot"); return ret; }
        }

        public int cx
        {
            get { int ret = 0; Do(() => { ret = Com.cx; }, "get_cx"); return ret; }
        }

        public int cy
        {
            get { int ret = 0; Do(() => { ret = Com.cy; }, "get_cy"); return ret; }
        }

        public int defDuration
        {
            get { int ret = 0; Do(() => { ret = Com.defDuration; }, "get_defDuration"); return ret; }
        }

        public int defFadeIn
        {
            get { int ret = 0; Do(() => { ret = Com.defFadeIn; }, "get_defFadeIn"); return ret; }
        }

        public int defFadeOut
        {
            get { int ret = 0; Do(() => { ret = Com.defFadeOut; }, "get_defFadeOut"); return ret; }
        }

        public int duration
        {
            get { int ret = 0; Do(() => { ret = Com.duration; }, "get_duration"); return ret; }
            set { Do(() => { Com.duration = value; }, "set_duration"); }
        }

        public int fadeIn
        {
            get { int ret = 0; Do(() => { ret = Com.fadeIn; }, "get_fadeIn"); return ret; }
            set { Do(() => { Com.fadeIn = value; }, "set_fadeIn"); }
        }

        public int fadeOut
        {
            get { int ret = 0; Do(() => { ret = Com.fadeOut; }, "get_fadeOut"); return ret; }
            set { Do(() => { Com.fadeOut = value; }, "set_fadeOut"); }
        }

        public string fileName
        {
            get { string ret = null; Do(() => { ret = Com.fileName; }, "get_fileName"); return ret; }
        }

        public int Is24Bits
        {
            get { int ret = 0; Do(() => { ret = Com.Is24Bits; }, "get_Is24Bits"); return ret; }
        }

        public SLTMMovieType type
        {
            // The default here is eMovieType_Pause rather than 0, and the raw COM value is cast to
            // SLTMMovieType.
            get { SLTMMovieType ret = SLTMMovieType.eMovieType_Pause; Do(() => { ret = (SLTMMovieType)Com.type; }, "get_type"); return ret; }
        }

        public int useDefDuration
        {
            get { int ret = 0; Do(() => { ret = Com.useDefDuration; }, "get_useDefDuration"); return ret; }
            set { Do(() => { Com.useDefDuration = value; }, "set_useDefDuration"); }
        }

        public int useDefFadeIn
        {
            get { int ret = 0; Do(() => { ret = Com.useDefFadeIn; }, "get_useDefFadeIn"); return ret; }
            set { Do(() => { Com.useDefFadeIn = value; }, "set_useDefFadeIn"); }
        }

        public int useDefFadeOut
        {
            get { int ret = 0; Do(() => { ret = Com.useDefFadeOut; }, "get_useDefFadeOut"); return ret; }
            set { Do(() => { Com.useDefFadeOut = value; }, "set_useDefFadeOut"); }
        }

        public int WithAlpha
        {
            get { int ret = 0; Do(() => { ret = Com.WithAlpha; }, "get_WithAlpha"); return ret; }
        }

        /// <summary>
        /// Returns the pointer from the COM call and copies the pCx and pCy results back through
        /// locals. All three stay zero if the call never assigns them.
        /// </summary>
        public System.IntPtr GetCurrShot(out int pCx, out int pCy)
        {
            int pcx = 0; int pcy = 0; System.IntPtr ret = System.IntPtr.Zero;
            Do(() => { ret = Com.GetCurrShot(out pcx, out pcy); }, "GetCurrShot");
            pCx = pcx; pCy = pcy;
            return ret;
        }

        public void GetInfo(ref SLTMMovieInfo pVal)
        {
            // A fresh library struct is built, and pVal's incoming contents are never read. _cb
            // carries the struct's marshaled size into the call.
            MovieListLibraryLib.SLTMMovieInfo info = new MovieListLibraryLib.SLTMMovieInfo();
            info._cb = System.Runtime.InteropServices.Marshal.SizeOf(info);
            Do(() => { Com.GetInfo(ref info); }, "GetInfo");
            // The copy runs after Do returns, whatever happened inside it. If the call leaves info
            // untouched, pVal receives that _cb size and otherwise default fields. _type is
            // converted by cast.
            pVal._cb = info._cb;
            pVal._durationShots = info._durationShots;
            pVal._fadeIn = info._fadeIn;
            pVal._fadeOut = info._fadeOut;
            pVal._fileName = info._fileName;
            pVal._pictureSize.cx = info._pictureSize.cx;
            pVal._pictureSize.cy = info._pictureSize.cy;
            pVal._type = (SLTMMovieType)info._type;
        }

        public int IncrementShotNumber(int shots)
        {
            int ret = 0; Do(() => { ret = Com.IncrementShotNumber(shots); }, "IncrementShotNumber"); return ret;
        }

        public void Init(SLTMMovieType type, string fileName, int duration, int fadeIn, int fadeOut)
        {
            // The SLTMMovieType argument is cast to the library enum for the call, and fileName is
            // handed to Do as an extra argument after the method name.
            Do(() => { Com.Init((MovieListLibraryLib.SLTMMovieType)type, fileName, duration, fadeIn, fadeOut); }, "Init", fileName);
        }

        public int Prepare(int targetUpperFieldFirst)
        {
            int ret = 0;
            // Prepare likewise hands Do the flag as text. Its COM result is returned, or 0 if it
            // is never assigned.
            Do(() => { ret = Com.Prepare(targetUpperFieldFirst); }, "Prepare", targetUpperFieldFirst.ToString());
            return ret;
        }

        public void Unprepare()
        {
            Do(() => { Com.Unprepare(); }, "Unprepare");

        }
    }
}
