/*
 * Permissions as a 64-bit flags enum: each of the 47 members holds one distinct bit, bits 0
 * through 46 in order, so any mix of rights fits in one long and is tested with a bitwise AND or
 * HasFlag.
 */
using System;

namespace ZenleLor.Common
{
    /// <summary>
    /// With [Flags], ToString of a combination lists the names, so 0x3 prints as "CanStartMovie,
    /// CanStartList".
    /// </summary>
    [Flags]
    public enum UserRights : long
    {
        /// <summary>
        /// Bits 0 to 17 cover starting, clips, licenses, demands, reports, references, channels and
        /// users; each value doubles the one above.
        /// </summary>
        CanStartMovie =                         0x0000000000000001,
        CanStartList =                          0x0000000000000002,
        CanStartTemplates =                     0x0000000000000004,
        CanAddClips =                           0x0000000000000008,
        CanDelClips =                           0x0000000000000010,
        CanChangeClips =                        0x0000000000000020,
        CanViewLicense =                        0x0000000000000040,
        CanAddLicense =                         0x0000000000000080,
        CanRemoveLicense =                      0x0000000000000100,
        CanChangeLicense =                      0x0000000000000200,
        CanViewDemands =                        0x0000000000000400,
        CanAddDemands =                         0x0000000000000800,
        CanRemoveDemands =                      0x0000000000001000,
        CanChangeDemands =                      0x0000000000002000,
        CanGetReports =                         0x0000000000004000,
        CanEditReferenses =                     0x0000000000008000,
        CanEditChannels =                       0x0000000000010000,
        CanManagementUsers =                    0x0000000000020000,

        /// <summary>
        /// Bits 18 to 22 follow a create, delete, edit, signed, unsigned pattern for reclames
        /// blocks, repeated at bits 23 to 27 for program blocks.
        /// </summary>
        CanCreateReclamesBlocks =               0x0000000000040000,
        CanDeleteReclamesBlocks =               0x0000000000080000,
        CanEditReclamesBlocks =                 0x0000000000100000,
        CanSignedReclamesBlocks =               0x0000000000200000,
        CanUnsignedReclamesBlocks =             0x0000000000400000,

        CanCreateProgramBlocks =                0x0000000000800000,
        CanDeleteProgramBlocks =                0x0000000001000000,
        CanEditProgramBlocks =                  0x0000000002000000,
        CanSignedProgramBlocks =                0x0000000004000000,
        CanUnsignedProgramBlocks =              0x0000000008000000,

        /// <summary>
        /// General blocks get only the signed and unsigned pair, bits 28 and 29.
        /// </summary>
        CanSignedGeneralBlocks =                0x0000000010000000,
        CanUnsignedGeneralBlocks =              0x0000000020000000,
        
        CanCreateReclamesTemplates =            0x0000000040000000,
        CanDeleteReclamesTemplates =            0x0000000080000000,
        /// <summary>
        /// 0x100000000 is bit 32, past the range of a 32-bit integer, which is why the base type is
        /// long; casting a rights value to int drops this and every higher bit.
        /// </summary>
        CanEditReclamesTemplates =              0x0000000100000000,

        CanCreateProgramTemplates =             0x0000000200000000,
        CanDeleteProgramTemplates =             0x0000000400000000,
        CanEditProgramTemplates =               0x0000000800000000,

        CanCreateScheduleByTemplate =           0x0000001000000000,
        CanClearScheduleBeforeCreate =          0x0000002000000000,

        /// <summary>
        /// CanEditMakets at 0x400000000000 is bit 46, the highest used, so bits 47 to 63 are clear
        /// in every member.
        /// </summary>
        CanExportPlayList =                     0x0000004000000000,
        CanImportLogFiles =                     0x0000008000000000,
        CanVideo =                              0x0000010000000000,
        CanAudio =                              0x0000020000000000,
        CanReclamesClip =                       0x0000040000000000,
        CanProgramesClip =                      0x0000080000000000,
        CanAddMakets =                          0x0000100000000000,
        CanDeleteMakets =                       0x0000200000000000,
        CanEditMakets =                         0x0000400000000000,
}
}
