/*
 * Builds, once through Instance, the file-type filter lists for movies, images, audio, MPEG-2,
 * alpha movies, and movies together with audio. The first four come from the movie-creator COM
 * object. If its type interface is invalid, the lists are left unfilled and ErrText keeps the
 * report.
 */
using EvveVex;
using DrateBex.ComWrappers;
using Common;
using MovieListLibraryLib;

namespace DrateBex
{
    public class MovieTypes:AutoClass
    {
        static public readonly MovieTypes Instance = new MovieTypes();

        class Strings
        {
            static public TransString SoundFiles = "#Audio files";
            static public TransString AMovieFiles = "#Movie with Alpha files";
            static public TransString MovieAndSoundFiles = "#Movie and audio files";
        }

        [AutoInit]public FilterList Movies;
        [AutoInit]public FilterList Images;
        [AutoInit]public FilterList Sounds;
        [AutoInit]public FilterList Mpegs;
        [AutoInit]public FilterList AMovies;
        [AutoInit]public FilterList MoviesAndSounds;

        public string ErrText;

        public MovieTypes()
        {
            var types = new Com_ISLTMMovieTypes(MovieCreator.Instance.ComObject);
            // The report is stored before the validity check, so a failed query still explains
            // itself.
            ErrText = types.ErrorReport();
            if (!types.Valid) return;

            Movies.DialogFilter = types.GetFilter(SLTMMovieType.eMovieType_AllMovies);
            // Each returned filter string must hold at least one entry, since CorrectAllNames
            // reads index 0; Mpegs keeps the names as returned.
            Movies.CorrectAllNames();
            Images.DialogFilter = types.GetFilter(SLTMMovieType.eMovieType_AllImages);
            Images.CorrectAllNames();
            Mpegs.DialogFilter = types.GetFilter(SLTMMovieType.eMovieType_Mpeg2);
            Sounds.DialogFilter = types.GetFilter(SLTMMovieType.eMovieType_AllAudio);
            Sounds.CorrectAllNames();
            AMovies.AddFilter(Strings.AMovieFiles, "*.avi");

            // Order matters. The combined list first receives every movie entry and then every
            // audio entry. AddFirstFilter then puts in front an entry whose pattern begins with
            // the current first pattern (Movies' first), followed by Movies' and Sounds' first
            // patterns.
            MoviesAndSounds.AddFilterList(Movies);
            MoviesAndSounds.AddFilterList(Sounds);
            MoviesAndSounds.AddFirstFilter(Strings.MovieAndSoundFiles, SM.New + Movies.Filters[0]+ ';' + Sounds.Filters[0]);
        }
    }
}
