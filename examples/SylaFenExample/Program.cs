// SylaFen example: lists the MAM profiles; given a profile name, the clips and playlists of that
// profile, as DalriFen's file pages ask for them; "add" saves a new profile.
using System;
using SylaFen;

static class Program
{
    static int Main(string[] args)
    {
        var sylaFen = new SylaFen.SylaFen();
        ServerList servers = sylaFen.GetMamList();
        // Adding needs exactly eight arguments: add, name, type, server, database, storage path,
        // user and password. The type is matched to MamTypes ignoring case, and an unknown name
        // throws.
        if (args.Length == 8 && args[0] == "add")
        {
            MamInfo mi = servers.GetNewMamInfo();
            mi.MamType = (MamTypes)Enum.Parse(typeof(MamTypes), args[2], true);
            mi.MamName = args[1];
            mi.Server = args[3];
            mi.Database = args[4];
            mi.PathToStorage = args[5];
            mi.User = args[6];
            mi.Password = args[7];
            servers.Add(mi);
            servers.Save();
            // The list is read again after saving, so the printout comes from the stored profiles
            // rather than the in-memory list.
            servers = sylaFen.GetMamList();
        }
        foreach (MamInfo mi in servers)
            Console.WriteLine("{0}\t{1}\t{2}\t{3}", mi.ID, mi.MamType, mi.MamName, mi.Server);
        // With no arguments, or after adding, only the list is printed. Any other first argument
        // is taken as a profile name.
        if (args.Length == 0 || args[0] == "add")
            return 0;

        foreach (MamInfo mi in servers)
        {
            // Only the first profile whose name matches exactly, with case counting, is used,
            // since the loop returns 0 or 2 from inside.
            if (mi.MamName != args[0])
                continue;
            ISylaFenFolder folder = sylaFen.CreateFolder(mi);
            // The optional second argument becomes that profile's filter text, and is empty when
            // absent.
            folder.Filter = args.Length > 1 ? args[1] : "";
            try
            {
                Console.WriteLine("Clips:");
                foreach (Clip c in folder.GetClips())
                    Console.WriteLine("  {0}\t{1}\t{2} fps\tin {3}s\tout {4}s\t{5}s", c.Name, c.PathToFile, c.FrameRate, c.MarkIn, c.MarkOut, c.Duration);
                Console.WriteLine("Playlists:");
                foreach (PlayList p in folder.GetPlayLists())
                    Console.Write("  {0}\n{1}", p.Name, p.Commands);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.GetType().Name + ": " + e.Message);
                return 2;
            }
            finally
            {
                // This runs after the return 2 in the catch as well, so the folder is closed on
                // both outcomes.
                folder.Close();
            }
            return 0;
        }
        Console.Error.WriteLine("No profile " + args[0]);
        return 1;
    }
}
