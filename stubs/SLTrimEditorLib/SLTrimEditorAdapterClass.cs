// Stand-in, for 014 (FDPlayer4VJ): the coclass name that 014 creates, and the first form of the
// trim editor call (no position, no caption), handed on to ShowTrimEditor5 of the stand-in.
namespace SLTrimEditorLib
{
    public class SLTrimEditorAdapterClass : SLTrimEditorAdapter
    {
        public bool ShowTrimEditor(SLTEFileType nType, int hParentHwnd, string sFileName, ref double pfMarkIn, ref double pfMarkOut)
        {
            double pos = pfMarkIn;
            return ShowTrimEditor5(nType, hParentHwnd, sFileName, ref pfMarkIn, ref pfMarkOut, ref pos, "", 0);
        }
    }
}
