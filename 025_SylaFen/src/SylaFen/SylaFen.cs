/*
 * GetMamList builds a ServerList freshly loaded from the registry on each call, and CreateFolder
 * wraps a profile in SylaFenFolder.
 */
namespace SylaFen
{
    public class SylaFen : ISylaFen
    {
        public ServerList GetMamList()
        {
            ServerList srv = new ServerList();
            srv.Load();
            return srv;
        }

        public ISylaFenFolder CreateFolder(MamInfo mi)
        {
            return new SylaFenFolder(mi);
        }

    }
}
