using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// The SQL Server stand-in on a free port, serving a temporary copy of its shipped data, so a
/// test's writes reach no other test; Dispose stops it and deletes the copy.
/// </summary>
sealed class SqlServerOnCopy : IDisposable
{
    readonly string _data = Path.Combine(Path.GetTempPath(), "zl-sql-" + Guid.NewGuid().ToString("N"));
    readonly SqlServer.SqlServer _server;

    public readonly string ConnectionString;

    public SqlServerOnCopy()
    {
        string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(_data, file.Substring(shipped.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _server = SqlServer.SqlServer.Start(_data, port);
        ConnectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=ZenleLor;User ID=zenlelor;Password=archive";
    }

    public void Dispose()
    {
        _server.Stop();
        Directory.Delete(_data, true);
    }
}
