using System;
using System.Threading;
using ElbeRex;

namespace ElbeRexExample
{
    // Feeds the rows of a query through ReaderFromSql and prints each record as GetXML gives it.
    // Usage: mono ElbeRexExample.exe "<ODBC connection string>" "<query>" [minimum rows]
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ElbeRexExample \"<ODBC connection string>\" \"<query>\" [minimum rows]");
                return 2;
            }
            var reader = new ReaderFromSql(args[0], args[1], args.Length > 2 ? int.Parse(args[2]) : 1);
            reader.Start();
            var errors = ReaderFromSqlState.DBConnectError | ReaderFromSqlState.DBReadError | ReaderFromSqlState.DBReadEmpty;
            for (int i = 0; i < 100 && reader.Count == 0 && (reader.State & errors) == 0; i++)
                Thread.Sleep(100);
            // Stop resets the state: it is read first.
            var state = reader.State;
            reader.Stop();
            Console.Error.WriteLine("State: " + state);
            while (reader.Read())
                Console.WriteLine(reader.GetXML());
            return (state & errors) == 0 ? 0 : 1;
        }
    }
}
