/*
 * Groups the mirror options: sending commands to the machines in SendList, and receiving and
 * running commands. Sending and receiving each have their own switch, plus a separate flag that
 * disables them for a while. There are also flags for restoring schedules and settings from a
 * slave program. The constructor assigns no values, only the descriptive comments.
 */
using Common;
using EvveVex;

namespace DalriFen
{
    public class SetsMirror : Item
    {
        [AutoInit] public Item<bool>        Send;
        [AutoInit] public Item<bool>        Listen;
        [AutoInit] public Item<bool>        SendDisable;
        [AutoInit] public Item<bool>        ListenDisable;
        [AutoInit] public Item<bool>        SyncSchedules;
        [AutoInit] public Item<bool>        SyncSettings;
        [AutoInit] public Item              SyncName;
        /// <summary>
        /// Each machine is one plain Item in this list.
        /// </summary>
        [AutoInit] public ItemList<Item>    SendList;

        public SetsMirror ()
        {
            Comment = "Mirror options";
            Send.Comment = "Send commands to machines in SendList";
            Listen.Comment = "Receive and execute commands";
            SendDisable.Comment = "Send temporary disabled";
            ListenDisable.Comment = "Receive temporary disabled";
            SyncSchedules.Comment = "Restore schedules from slave program";
            SyncSettings.Comment = "Restore settings from slave program";
            SyncName.Comment = "Last slave program";
            SendList.Comment = "Machines to send commands";
        }
    }
}
