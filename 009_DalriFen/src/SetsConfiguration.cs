/*
 * Holds one video configuration's settings as a tree of named items: identity and device
 * selection, memory and buffer sizes in megabytes, role switches and the last device parameters.
 * The constructor sets defaults first and then gives each item its descriptive text.
 */
using EvveVex;

namespace DalriFen
{
    public class SetsConfiguration : Item
    {
        [AutoInit] public Item Name;
        [AutoInit] public Item Picture;
        [AutoInit] public Item TaskbarIcon;
        [AutoInit] public Item Category;
        [AutoInit] public Item Device;
        [AutoInit] public Item DeviceName;
        [AutoInit] public Item<int> BackMemory;
        [AutoInit] public Item<int> ReadBuffer;
        [AutoInit] public Item<int> ForeMemory;
        [AutoInit] public Item<bool> UseAsBack;
        [AutoInit] public Item<bool> UseAsFore;
        [AutoInit] public Item<bool> Reconnect;
        [AutoInit] public Item<bool> SeparateProcess;
        [AutoInit] public ItemFields<TargetParams> LastParams;

        /// <summary>
        /// Both steps dereference the fields directly, so every [AutoInit] field must already exist
        /// when this body runs.
        /// </summary>
        public SetsConfiguration()
        {
            // 40 and 30 match the SD recommendations in the BackMemory and ForeMemory texts below;
            // for HD the BackMemory text recommends 200 instead.
            BackMemory.Val = 40;
            ForeMemory.Val = 30;
            ReadBuffer.Val = 6;
            // Both roles start on, so a fresh configuration is set to serve as background video
            // server and foreground title server at once.
            UseAsBack.Val = true;
            UseAsFore.Val = true;
            Reconnect.Val = true;
            // The default picture is 720 by 576 at 25 frames per second, with a 4:3 aspect given
            // as AspectX 4 and AspectY 3.
            LastParams.Val = new TargetParams { Width = 720, Height = 576, FrameRate = 25, AspectX = 4, AspectY = 3 };

            Comment = "Configuration settings";
            Name.Comment = "Configuration name";
            Picture.Comment = "Picture in main window";
            TaskbarIcon.Comment = "Taskbar icon";
            Category.Comment = "Video device category";
            Device.Comment = "Video device";
            DeviceName.Comment = "Video device username";
            BackMemory.Comment = "Server memory, Recommended 40 MB (SD) / 200 MB (HD)";
            ReadBuffer.Comment = "Reading buffer, MB";
            ForeMemory.Comment = "Fullscreen object memory, Recommended 30 MB";
            UseAsBack.Comment = "Use as background (video) server";
            UseAsFore.Comment = "Use as foreground (title) server";
            Reconnect.Comment = "Reconnect at failure";
            LastParams.Comment = "Last device parameters";
            SeparateProcess.Comment = "Run player in separate process";
        }
    }
}
