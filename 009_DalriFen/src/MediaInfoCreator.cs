/*
 * Keeps one shared connection to a media info COM server. Init creates the server object, primes
 * it with the current translation's LCID and the GuardEvent name, and then obtains the creator
 * interface, logging and showing an error when either step is not valid. Valid holds only while
 * that creator exists and is valid. Invalidate drops it after a failure, and repeated Check calls
 * retry Init at most once per fifty calls, announcing a restored connection.
 */
using DalriFen.ComWrappers;
using EvveVex;
using DrateBex;

namespace DalriFen
{
    public class MediaInfoCreator
    {
        public static readonly MediaInfoCreator Instance = new MediaInfoCreator();


        public Com_SLMediaInfo Info;
        public Com_ISLMediaInfoCreator Creator;
        /// <summary>
        /// Counts Check calls since the last Init or Invalidate. Calls 1 to 49 return false without
        /// trying; the 50th runs Init, which resets the count to 0, so a failed attempt waits
        /// another fifty calls.
        /// </summary>
        int CheckCount;

        public MediaInfoCreator()
        {
        }


        static TransString mServerLost = "#Media info server failure";
        static TransString mServerConnected = "#Media info server connected";

       public bool Init()
        {
            CheckCount = 0;
            Info = new Com_SLMediaInfo();

            if (!Info.Valid)
            {
                TSM mess = TSM.New + mServerLost + TSM.NL + Info.ErrorReport(false);
                Log.MessTimeCurrent(mess.Default);
                NotifyWindow.Error(mess);
                return false;
            }

            Com_ISLPrimaryInit primary = new Com_ISLPrimaryInit(Info.ComObject);
            // PrimaryInit runs on the server object before the creator interface is requested from
            // it.
            primary.PrimaryInit((ushort)TranslationManager.CurrentTranslation.Culture.LCID, GuardEvent.Name);

            Creator = new Com_ISLMediaInfoCreator(Info.ComObject);
            Creator.TraceErrors = false;
            if (!Creator.Valid)
            {
                TSM mess = TSM.New + mServerLost + TSM.NL+Creator.ErrorReport(false);
                Log.MessTimeCurrent(mess.Default);
                NotifyWindow.Error(mess);
                return false;
            }

            return Creator.Valid;
        }

        public void Close()
        {
            // Clearing Creator makes Valid false.
            Info.ComClose();
            Creator = null;
        }

        public bool Valid
        {
            get { return Creator != null && Creator.Valid; }
        }


        public void Invalidate()
        {
            // Reads the error report from Creator before clearing it, so this must be called while
            // Creator is still set.
            TSM mess = TSM.New + mServerLost + TSM.NL+Creator.ErrorReport(false);
            Log.MessTimeCurrent(mess.Default);
            NotifyWindow.Message(mess);
            Creator = null;
            CheckCount = 0;
        }

        public bool Check()
        {
            CheckCount++;
            if ((CheckCount<50) || !Init())
                return false;
            TransString mess = mServerConnected;
            Log.MessTimeCurrent(mess.Default);
            NotifyWindow.Message(mess);
            return true;
        }


    }
}
