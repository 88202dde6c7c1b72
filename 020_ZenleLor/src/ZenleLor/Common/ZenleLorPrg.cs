/*
 * Plugin contract: each plugin names its product and category, and Execute runs it with an owner
 * window and a database connection string, returning an int.
 */
using System.Windows.Forms;
using System.Data.SqlClient;

namespace ZenleLor.Common
{
    public enum FDPrg { ZenleLor = 0x00, ZenleLorList = 0x05, ZenleLorMovie = 0x06, ZenleLorTemplate = 0x07, ZenleLorUpdater = 0x08 };

    public enum FDPrgCategory { Report = 0x01, Utilite = 0x02 };


    public interface IPlugin
    {
        string Name { get; }
        string Description { get; }
        FDPrg Product { get; }
        FDPrgCategory Category { get; }

        int Execute(IWin32Window Win,string ConnectionString); 
    }
}
