/*
 * Enumerations for folder traversal depth and current processing activity.
 */
namespace BelleNex
{
    public enum FolderProcessingMode
    {
        Flat = 0,
        Deep = 1,
    }

    public enum FolderProcessingStatus
    {
        Idle = 0,
        Scanning = 1,
        ProcessingFile = 2,
        Waiting = 3,
    }
}
