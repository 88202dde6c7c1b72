/*
 * Wraps the movie-type lookup interface: file type detection, filter strings, type descriptions
 * and the number of known types, each through one Do call. Library enums and structs are converted
 * by numeric value to the wrapper's own SLTMMovieType and SLTMMovieTypeDescr.
 */
using System.Runtime.InteropServices;
using MovieListLibraryLib;

namespace DrateBex.ComWrappers
{
    public class Com_ISLTMMovieTypes : ErrInfo
    {
        private MovieListLibraryLib.ISLTMMovieTypes Com;
        public Com_ISLTMMovieTypes(object obj) : base("ISLTMMovieTypes")
        {
            ECast(obj, () => { Com = (MovieListLibraryLib.ISLTMMovieTypes)obj; });
        }
        public override object ComObject { get { return Com; } }
        public SLTMMovieType GetFileType(string bstrFile)
        {
            // eMovieType_All is returned when the native call does not assign a result.
            SLTMMovieType ret = SLTMMovieType.eMovieType_All;
            Do(() => { ret = (SLTMMovieType)Com.GetFileType(bstrFile); }, "GetFileType", bstrFile);
            return ret;
        }
        public string GetFilter(SLTMMovieType type)
        {
            string ret = null;
            Do(() => { ret = (string)Com.GetFilter((MovieListLibraryLib.SLTMMovieType)type); }, "GetFilter");
            return ret;
        }
        public SLTMMovieTypeDescr GetTypeDescr(SLTMMovieType type)
        {
            MovieListLibraryLib.SLTMMovieTypeDescr info = new MovieListLibraryLib.SLTMMovieTypeDescr();
            info._cb = Marshal.SizeOf(info);
            Do(() => { info = Com.GetTypeDescr((MovieListLibraryLib.SLTMMovieType)type); }, "GetTypeDescr");
            // Each field is copied into the wrapper struct, with type and subtype cast to the
            // wrapper enum by value.
            return new SLTMMovieTypeDescr()
            {
                _cb = info._cb,
                _subtype = (SLTMMovieType)info._subtype,
                _subtypeDescr = info._subtypeDescr,
                _type = (SLTMMovieType)info._type,
                _typeDescr = info._typeDescr,
            };
        }
        public int GetTypesCount()
        {
            int ret = 0;
            Do(() => { ret = Com.GetTypesCount(); }, "GetTypesCount");
            return ret;
        }
    }
}
