/*
 * Single shared movie-creator COM object, initialised once with fixed arguments and the current
 * translation's culture LCID; Close releases it.
 */
using DrateBex.ComWrappers;
using EvveVex;

namespace DrateBex
{
    public class MovieCreator:Com_SLTMMovieCreator
    {
        public static readonly MovieCreator Instance = new MovieCreator();

        public MovieCreator()
        { Init(25.0, 10, 0, 0, (ushort)TranslationManager.CurrentTranslation.Culture.LCID); }

        public void Close()
        { ComClose(); }
    }
}
