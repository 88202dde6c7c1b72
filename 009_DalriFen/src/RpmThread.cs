/*
 * Runs an RpmList's server connection on a DumpConnectionThread at below-normal priority: Connect
 * opens a FragmentStorage connection from the list's settings, and Disconnect closes it. Check
 * queues a job that fetches fragments only when the server reports changes, then refills the list
 * and raises ListChanged. It does nothing while the storage is not registered. StateString turns
 * the connection state into a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrateBex;
using System.Threading;
using EvveVex;

namespace DalriFen
{
    public class RpmThread : DumpConnectionThread
    {
        public RpmList List;
        public FragmentStorage.IConnection Connection;
        public Action ListChanged;

        public RpmThread(RpmList list)
            : base(list.Sets.Name, ThreadPriority.BelowNormal)
        {
            List = list;
        }

        ulong OpCount;
        bool NotReg; 

        protected override DrateBex.ComWrappers.IErrInfo Connect()
        {
            Connection = FragmentStorage.GetConnection(List.Sets.Server.Str, List.Sets.PostPlay2.Val);
            NotReg = Connection.NotReg();
            // Reset on every connect, so the change counter passed to CheckChanges starts over for
            // the new connection.
            OpCount = ulong.MaxValue;
            return Connection;
        }

        protected override void Disconnect()
        {
            Connection.Close();
            Connection = null;
        }

        void OnListChanged()
        {
            if (ListChanged != null)
                ListChanged();
        }

        FragmentStorage.FInfo[] GetChanges()
        {
            if (!Connection.CheckChanges(ref OpCount))
                return null;
            var list = Connection.GetFragments();
            return list == null ? null : list.ToArray();
        }

        void ApplyChanges(FragmentStorage.FInfo[] list)
        {
            // A null list, meaning no change or a failed fetch, leaves the list and its listeners
            // untouched.
            if (list == null) return;
            List.Fill(list);
            OnListChanged();
        }

        /// <summary>
        /// Carries the fetched array from the first delegate passed to Call to the second.
        /// </summary>
        class FListValue { public FragmentStorage.FInfo[] List; }

        public void Check()
        {
            if (NotReg) return;
            FListValue value = new FListValue();
            Call("Check changes", () => value.List = GetChanges(), () => ApplyChanges(value.List),true);
        }

        public static TransString MConnected = "#Connected";
        public static TransString MNotConnected = "#Not connected";
        public static TransString MNotInstalled = "#Not installed";


        public TransString StateString()
        {
            // Connected takes precedence, then the not-installed case; any other state shows the
            // thread's error text untranslated.
            return Connected ? MConnected : NotReg ? MNotInstalled : TransString.Untranslatable(ErrorText);
        }

    }
}
