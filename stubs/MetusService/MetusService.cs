// Stand-in for the Metus MAM web service, which is not here. It serves the operations SylaFen calls
// (GetProjects, Connect, GetChildObjects, GetMetadata, GetPlaylist) over BasicHttp at
// http://127.0.0.1:<port>/MetusService from a catalogue file: projects with their users, and bins,
// videos (metadata fields) and playlists, each object with an ID unique in its project (0 is the root).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using MetusLibraryAPI.MetusAPI;

namespace MetusService
{
    /// <summary>
    /// The operations of IMetusService that SylaFen calls, under the same contract name and actions.
    /// </summary>
    [ServiceContract(Name = "IMetusService", Namespace = "http://www.metus.com/api/", SessionMode = SessionMode.NotAllowed)]
    public interface IMetusCalls
    {
        [OperationContract]
        Project[] GetProjects();

        [OperationContract]
        [FaultContract(typeof(GeneralFault), Name = "GeneralFault", Namespace = "http://schemas.datacontract.org/2004/07/Metus.WebService")]
        string Connect(string projectGUID, string userName, string password);

        [OperationContract]
        [FaultContract(typeof(GeneralFault), Name = "GeneralFault", Namespace = "http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MLObject[] GetChildObjects(string sessionID, int parentID);

        [OperationContract]
        [FaultContract(typeof(GeneralFault), Name = "GeneralFault", Namespace = "http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MLMetadata[] GetMetadata(string sessionID, int objectID, int languageIndex);

        [OperationContract]
        [FaultContract(typeof(GeneralFault), Name = "GeneralFault", Namespace = "http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MLPlaylistItem[] GetPlaylist(string sessionID, int objectID);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class MetusService : IMetusCalls
    {
        public const int DefaultPort = 8191;

        readonly XElement _catalogue;
        readonly Dictionary<string, XElement> _sessions = new Dictionary<string, XElement>();

        public MetusService(string catalogueFile)
        {
            _catalogue = XElement.Load(catalogueFile);
        }

        /// <summary>
        /// Opens the service on http://127.0.0.1:port/MetusService; closing the host stops it.
        /// </summary>
        public static ServiceHost Start(string catalogueFile, int port)
        {
            var host = new ServiceHost(new MetusService(catalogueFile), new Uri("http://127.0.0.1:" + port + "/MetusService"));
            host.AddServiceEndpoint(typeof(IMetusCalls), new BasicHttpBinding { MaxReceivedMessageSize = 6553500 }, "");
            host.Open();
            return host;
        }

        static FaultException<GeneralFault> Fault(string reason)
        {
            return new FaultException<GeneralFault>(new GeneralFault(), reason);
        }

        static ObjectType TypeOf(XElement obj)
        {
            ObjectType type;
            return Enum.TryParse(obj.Name.LocalName, out type) ? type : ObjectType.None;
        }

        XElement Object(string sessionID, int objectID)
        {
            XElement project;
            if (sessionID == null || !_sessions.TryGetValue(sessionID, out project))
                throw Fault("Invalid session");
            if (objectID == 0)
                return project;
            var obj = project.Descendants().FirstOrDefault(e => (int?)e.Attribute("ID") == objectID);
            if (obj == null)
                throw Fault("No object " + objectID);
            return obj;
        }

        public Project[] GetProjects()
        {
            return _catalogue.Elements("Project").Select(p => new Project { GUID = (string)p.Attribute("GUID") }).ToArray();
        }

        public string Connect(string projectGUID, string userName, string password)
        {
            var project = _catalogue.Elements("Project").FirstOrDefault(p => string.Equals((string)p.Attribute("GUID"), projectGUID, StringComparison.OrdinalIgnoreCase));
            if (project == null)
                throw Fault("No project " + projectGUID);
            if (!project.Elements("User").Any(u => (string)u.Attribute("Name") == userName && (string)u.Attribute("Password") == password))
                throw Fault("Wrong user name or password");
            string session = Guid.NewGuid().ToString();
            _sessions[session] = project;
            return session;
        }

        public MLObject[] GetChildObjects(string sessionID, int parentID)
        {
            return Object(sessionID, parentID).Elements().Where(e => e.Attribute("ID") != null)
                .Select(e => new MLObject { ObjectID = (int)e.Attribute("ID"), Name = (string)e.Attribute("Name"), Type = TypeOf(e) }).ToArray();
        }

        /// <summary>
        /// The object's name as field "Name", then its Field elements.
        /// </summary>
        public MLMetadata[] GetMetadata(string sessionID, int objectID, int languageIndex)
        {
            var obj = Object(sessionID, objectID);
            return new[] { new MLMetadata { FieldName = "Name", Value = (string)obj.Attribute("Name") } }
                .Concat(obj.Elements("Field").Select(f => new MLMetadata { FieldName = (string)f.Attribute("Name"), Value = f.Value })).ToArray();
        }

        public MLPlaylistItem[] GetPlaylist(string sessionID, int objectID)
        {
            var playlist = Object(sessionID, objectID);
            if (TypeOf(playlist) != ObjectType.Playlist)
                throw Fault("Object " + objectID + " is not a playlist");
            return playlist.Elements("Item").Select(i => new MLPlaylistItem
            {
                ObjectID = (int)i.Attribute("ObjectID"),
                ObjectType = TypeOf(Object(sessionID, (int)i.Attribute("ObjectID"))),
                In = (string)i.Attribute("In"),
                Out = (string)i.Attribute("Out"),
            }).ToArray();
        }

        static void Main(string[] args)
        {
            string catalogue = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.xml");
            int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;
            var host = Start(catalogue, port);
            Console.WriteLine("Metus stand-in on " + host.BaseAddresses[0] + " serving " + catalogue + "; Enter stops it.");
            Console.ReadLine();
            host.Close();
        }
    }
}
