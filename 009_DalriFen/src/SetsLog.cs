/*
 * Holds the log and report settings as child items, switching the log book, the playback report
 * and DebugInfo messages on by default. GetLogFolder and GetReportFolder give the folder to use,
 * taking the stored path when there is one and otherwise a "Logs" subfolder of
 * DrateBex.CommonWork.DefaultDirectory.
 */
using EvveVex;
using Common;

namespace DalriFen
{
    public class SetsLog : Item
    {
        [AutoInit] public Item<bool>        EnLog;
        [AutoInit] public Item<bool>        EnReport;
        [AutoInit] public Item<bool>        EnDebugInfo;
        [AutoInit] public Item<bool>        ReportComments;
        [AutoInit] public Item              LogFolder;
        [AutoInit] public Item              ReportFolder;
        [AutoInit] public Item              ActualLogFolder;
        [AutoInit] public Item              ActualReportFolder;
        [AutoInit] public Item              ActualSLLogFolder;

        public SetsLog ()
        {
            EnLog.Val = true;
            EnReport.Val = true;
            EnDebugInfo.Val = true;

            Comment = "Log settings";
            EnLog.Comment = "Enable log-book";
            EnReport.Comment = "Enable playback report";
            EnDebugInfo.Comment = "Enable DebugInfo messages";
            ReportComments.Comment = "Write comments to playback report";
            LogFolder.Comment = "Logs folder";
            ReportFolder.Comment = "Reports folder";
            ActualLogFolder.Comment = "Last actual logs folder";
            ActualReportFolder.Comment = "Last actual reports folder";
            ActualSLLogFolder.Comment = "Last actual SLLog folder";
        }

        /// <summary>
        /// Only a null Str falls back. For example, with DefaultDirectory "D:\Data" and no
        /// LogFolder set, the result is "D:\Data\Logs".
        /// </summary>
        public string GetLogFolder()
        => LogFolder.Str ?? DrateBex.CommonWork.DefaultDirectory+"\\Logs";
        public string GetReportFolder()
        => ReportFolder.Str ?? DrateBex.CommonWork.DefaultDirectory+"\\Logs";
    }
}
