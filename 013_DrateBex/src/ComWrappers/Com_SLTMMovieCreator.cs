/*
 * Creates a movie creator COM object and forwards to it the creation of movies and movie lists and
 * its own initialization, each call going through Do.
 */
using System;
using System.Runtime.InteropServices;
using MovieListLibraryLib;

namespace DrateBex.ComWrappers
{
    public class Com_SLTMMovieCreator : ErrInfo
    {
        private MovieListLibraryLib.SLTMMovieCreator Com;
        public Com_SLTMMovieCreator() : base("SLTMMovieCreator")
        {
            ECreate(() => { Com = new MovieListLibraryLib.SLTMMovieCreator(); });
        }

        public override object ComObject { get { return Com; } }

        public MovieListLibraryLib.ISLTMMovie CreateMovie(SLTMMovieType type, string fileName, int duration, int fadeIn, int fadeOut)
        {
            MovieListLibraryLib.ISLTMMovie ret = null;
            // The new movie is returned as the raw library interface, not wrapped, and is null if
            // the call does not complete.
            Do(() => { ret = Com.CreateMovie((MovieListLibraryLib.SLTMMovieType)type, fileName, duration, fadeIn, fadeOut); }, "CreateMovie", fileName);
            return ret;
        }
        public MovieListLibraryLib.ISLTMMovies CreateMovieList()
        {
            MovieListLibraryLib.ISLTMMovies ret = null;
            Do(() => { ret = Com.CreateMovieList(); }, "CreateMovieList");
            return ret;
        }
        public void Init(double frameRate, int defDuration, int defFadeIn, int defFadeOut, UInt16 langId = 0)
        {
            // Init is reached by casting the created object to ISLTMMovieCreator; langId defaults
            // to 0 when omitted.
            Do(() => { ((MovieListLibraryLib.ISLTMMovieCreator)Com).Init(frameRate, defDuration, defFadeIn, defFadeOut, langId); }, "Init");
        }
    }
}
