// Stand-in: enums of the native about component's type library that 008's SLAbout.Dialog passes
// (the library is not here). Index values follow eSLAboutInfoType.
namespace SLAbout
{
    public enum EAboutString : ushort
    {
        eAboutString_AboutDlgTitle = eSLAboutInfoType.eSLAInfoAboutDlgTitle,
        eAboutString_ProgramName = eSLAboutInfoType.eSLAInfoProgramName,
        eAboutString_VersionNum = eSLAboutInfoType.eSLAInfoVersionNum,
        eAboutString_ProgramDescr = eSLAboutInfoType.eSLAInfoProgramDescr,
        eAboutString_CopyrightStr = eSLAboutInfoType.eSLAInfoCopyrightStr,
        eAboutString_CopyrightCompany = eSLAboutInfoType.eSLAInfoCopyrightCompany
    }

    public enum EDlgTemplate : short
    {
        eDlgTemplate_Default = 0
    }

    public enum EShowAboutDlgMode : byte
    {
        eShowAboutDlgMode_ShowLicense_NoUserLic = 0,
        eShowAboutDlgMode_ShowLicense = 1
    }
}
