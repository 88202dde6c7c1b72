/*
 * Keeps a stack of resource holders, each locked against one software Id through the shared
 * FDExtFace security object. Add locks a new holder and pushes it only on success, Remove unlocks
 * and pops the newest, and ErrorText keeps the reason for the latest failure.
 */
using Common;
using DrateBex.ComWrappers;
using System.Collections.Generic;

namespace DrateBex
{
    public class FDResourceCounter
    {
        private List<Com_SLResourceHolder> List;
        public readonly uint Id;
        public string ErrorText;

        public FDResourceCounter(uint id)
        { List = new List<Com_SLResourceHolder>(); Id = id; }

        public int Count { get { return List.Count; } }

        public bool Add()
        {
            var holder = new Com_SLResourceHolder(); int ok = 0;
            FDExtFace.Instance.Security.LockSoftwareID(Id, holder.ComObject, out ok);
            if (FDExtFace.Instance.Security.LastError)
            { ErrorText = FDExtFace.Instance.Security.ErrorReport(); return false; }
            if (ok == 0) { ErrorText = "Rejected"; return false; }
            List.Add(holder);
            return true;
        }

        public bool Remove()
        {
            // An empty stack has nothing to unlock and counts as success.
            if (List.Count == 0) return true;
            FDExtFace.Instance.Security.UnlockSoftwareID(Id, List[List.Count - 1].ComObject);
            if (FDExtFace.Instance.Security.LastError)
            { ErrorText = FDExtFace.Instance.Security.ErrorReport(); return false; }
            // The holder is popped only after a successful unlock; on error it stays in the list.
            List.RemoveAt(List.Count - 1);
            return true;
        }

        /// <summary>
        /// Calls Remove Count times even when some fail, so holders that failed to unlock remain.
        /// </summary>
        public void RemoveAll()
        { for (int i = Count; i > 0; i--) Remove(); }

        /// <summary>
        /// Locks until the first refusal or error and returns how many are now held.
        /// </summary>
        public int GetAll()
        { while (Add()); return Count; }
    }
}
