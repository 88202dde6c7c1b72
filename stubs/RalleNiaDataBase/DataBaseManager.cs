// Stand-in for the local sports database service, which is not here. It serves FensaZo.IDataBaseManager
// over net.tcp at the address DaltaVik.TimeInfo reads, answering "SELECT * FROM <table>" from a roster
// file (DataSet XML: tables Teams and Players) with the table as DataSet XML.
using System;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.Text.RegularExpressions;
using FensaZo;

namespace RalleNiaDataBase
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DataBaseManager : IDataBaseManager
    {
        public const string Address = "net.tcp://localhost:4765/RalleNiaDataBase/";

        readonly DataSet _data = new DataSet();

        public DataBaseManager(string rosterFile)
        {
            _data.ReadXml(rosterFile);
        }

        /// <summary>
        /// Opens the service on <see cref="Address"/>; closing the host stops it.
        /// </summary>
        public static ServiceHost Start(string rosterFile)
        {
            var host = new ServiceHost(new DataBaseManager(rosterFile), new Uri(Address));
            host.AddServiceEndpoint(typeof(IDataBaseManager), new NetTcpBinding { MaxReceivedMessageSize = 1000000, MaxBufferSize = 1000000 }, "");
            host.Open();
            return host;
        }

        public string executeSelectCommand(string sqlCommandText)
        {
            var match = Regex.Match(sqlCommandText, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*;?\s*$", RegexOptions.IgnoreCase);
            if (!match.Success || !_data.Tables.Contains(match.Groups[1].Value))
            {
                throw new FaultException("Not supported here: " + sqlCommandText);
            }
            var result = new DataSet(_data.DataSetName);
            lock (_data)
            {
                result.Tables.Add(_data.Tables[match.Groups[1].Value].Copy());
            }
            var text = new StringWriter();
            result.WriteXml(text, XmlWriteMode.WriteSchema);
            return text.ToString();
        }

        public string executeSelectCommandResTable(string sqlCommandText)
        {
            throw new FaultException("Not supported here");
        }

        public int executeInsertCommand(string sqlCommandText)
        {
            throw new FaultException("Not supported here");
        }

        static void Main(string[] args)
        {
            string roster = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "roster.xml");
            var host = Start(roster);
            Console.WriteLine("RalleNiaDataBase stand-in on " + Address + " serving " + roster + "; Enter stops it.");
            Console.ReadLine();
            host.Close();
        }
    }
}
