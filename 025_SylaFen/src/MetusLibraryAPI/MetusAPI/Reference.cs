namespace MetusLibraryAPI.MetusAPI {
    using System.Runtime.Serialization;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MLPermission", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    [System.FlagsAttribute()]
    public enum MLPermission : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Add = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Admin = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Delete = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Edit = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Read = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Request = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Retrieve = 64,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ObjectType", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    [System.FlagsAttribute()]
    public enum ObjectType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Bin = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Video = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Audio = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Image = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Document = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Data = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Playlist = 64,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sequence = 128,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        All = 255,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MLCriteriaType", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public enum MLCriteriaType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Less = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Greater = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Between = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Exact = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contains = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotContain = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ContainsAll = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StartWith = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EndWith = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Not = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EmptyOrNull = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Today = 11,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MLFieldType", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public enum MLFieldType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Uknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Boolean = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TimeCode = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        List = 6,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RetrieveState", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public enum RetrieveState : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InProgress = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Succeeded = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.metus.com/api/", ConfigurationName="MetusAPI.IMetusService", SessionMode=System.ServiceModel.SessionMode.NotAllowed)]
    public interface IMetusService {

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetProjects", ReplyAction="http://www.metus.com/api/IMetusService/GetProjectsResponse")]
        MetusLibraryAPI.MetusAPI.Project[] GetProjects();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/Connect", ReplyAction="http://www.metus.com/api/IMetusService/ConnectResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/ConnectGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        string Connect(string projectGUID, string userName, string password);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetChildObjects", ReplyAction="http://www.metus.com/api/IMetusService/GetChildObjectsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/GetChildObjectsGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLObject[] GetChildObjects(string sessionID, int parentID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetParent", ReplyAction="http://www.metus.com/api/IMetusService/GetParentResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/GetParentGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLObject GetParent(string sessionID, int objectID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/SearchByName", ReplyAction="http://www.metus.com/api/IMetusService/SearchByNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/SearchByNameGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLObject[] SearchByName(string sessionID, string name, MetusLibraryAPI.MetusAPI.ObjectType objectType, int maxResultCount, int[] categories);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/SimpleSearch", ReplyAction="http://www.metus.com/api/IMetusService/SimpleSearchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/SimpleSearchGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLObject[] SimpleSearch(string sessionID, string text, MetusLibraryAPI.MetusAPI.ObjectType objectType, int maxResultCount, int[] categories);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/FullTextSearch", ReplyAction="http://www.metus.com/api/IMetusService/FullTextSearchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/FullTextSearchGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLObject[] FullTextSearch(string sessionID, string text, MetusLibraryAPI.MetusAPI.ObjectType objectType, int maxResultCount, int[] categories);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/AdvancedSearch", ReplyAction="http://www.metus.com/api/IMetusService/AdvancedSearchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/AdvancedSearchGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLObject[] AdvancedSearch(string sessionID, MetusLibraryAPI.MetusAPI.MLCriteria[] criteriaList, bool useFullText, bool matchAll, MetusLibraryAPI.MetusAPI.ObjectType objectType, int maxResultCount, int[] categories);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetThumbnail", ReplyAction="http://www.metus.com/api/IMetusService/GetThumbnailResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/GetThumbnailGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        System.IO.Stream GetThumbnail(string sessionID, int objectID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetMetadata", ReplyAction="http://www.metus.com/api/IMetusService/GetMetadataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/GetMetadataGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLMetadata[] GetMetadata(string sessionID, int objectID, int languageIndex);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/Transmit", ReplyAction="http://www.metus.com/api/IMetusService/TransmitResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/TransmitGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        System.IO.Stream Transmit(string sessionID, int objectID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetAttachments", ReplyAction="http://www.metus.com/api/IMetusService/GetAttachmentsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/GetAttachmentsGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLAttachment[] GetAttachments(string sessionID, int objectID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetAttachmentThumbnail", ReplyAction="http://www.metus.com/api/IMetusService/GetAttachmentThumbnailResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/GetAttachmentThumbnailGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        System.IO.Stream GetAttachmentThumbnail(string sessionID, int objectID, int attachmentID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetPermissions", ReplyAction="http://www.metus.com/api/IMetusService/GetPermissionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/GetPermissionsGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLPermission GetPermissions(string sessionID, int objectID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetPlaylist", ReplyAction="http://www.metus.com/api/IMetusService/GetPlaylistResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/GetPlaylistGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLPlaylistItem[] GetPlaylist(string sessionID, int objectID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/GetCategories", ReplyAction="http://www.metus.com/api/IMetusService/GetCategoriesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/GetCategoriesGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLCategory[] GetCategories(string sessionID, int objectID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/UpdateMetadata", ReplyAction="http://www.metus.com/api/IMetusService/UpdateMetadataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/UpdateMetadataGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MetadataUpdateResult[] UpdateMetadata(string sessionID, int objectID, MetusLibraryAPI.MetusAPI.MLMetadata[] metadata);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/CreateAsset", ReplyAction="http://www.metus.com/api/IMetusService/CreateAssetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/CreateAssetGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLObject CreateAsset(string sessionID, int parentBinID, string filePath, MetusLibraryAPI.MetusAPI.MLMetadata[] metadata);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/CreateBin", ReplyAction="http://www.metus.com/api/IMetusService/CreateBinResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/CreateBinGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.MLObject CreateBin(string sessionID, int parentBinID, string name, MetusLibraryAPI.MetusAPI.MLMetadata[] metadata);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/Retrieve", ReplyAction="http://www.metus.com/api/IMetusService/RetrieveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/RetrieveGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        void Retrieve(string sessionID, int objectID, string destination);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/RetrieveProxy", ReplyAction="http://www.metus.com/api/IMetusService/RetrieveProxyResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/RetrieveProxyGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        void RetrieveProxy(string sessionID, int objectID, string destination);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/RetrieveWithMetadata", ReplyAction="http://www.metus.com/api/IMetusService/RetrieveWithMetadataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/RetrieveWithMetadataGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        void RetrieveWithMetadata(string sessionID, int objectID, string destination, string destinationMetadata);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/RetrieveStatus", ReplyAction="http://www.metus.com/api/IMetusService/RetrieveStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/RetrieveStatusGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.RetrieveStatus RetrieveStatus(string sessionID, int objectID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.metus.com/api/IMetusService/RetrieveProxyStatus", ReplyAction="http://www.metus.com/api/IMetusService/RetrieveProxyStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MetusLibraryAPI.MetusAPI.GeneralFault), Action="http://www.metus.com/api/IMetusService/RetrieveProxyStatusGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
        MetusLibraryAPI.MetusAPI.RetrieveStatus RetrieveProxyStatus(string sessionID, int objectID);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Project", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class Project : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GUID { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MLObject", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class MLObject : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ObjectID { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MetusLibraryAPI.MetusAPI.ObjectType Type { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MLMetadata", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class MLMetadata : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FieldName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value { get; set; }
    }
    
    /// <summary>
    /// In and Out are timecodes (hh:mm:ss:ff), as the metadata fields Mark In and Mark Out.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MLPlaylistItem", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class MLPlaylistItem : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string In { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Out { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ObjectID { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MetusLibraryAPI.MetusAPI.ObjectType ObjectType { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class GeneralFault : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MLCriteria", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class MLCriteria : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MLAttachment", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class MLAttachment : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MLCategory", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class MLCategory : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MetadataUpdateResult", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class MetadataUpdateResult : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RetrieveStatus", Namespace="http://schemas.datacontract.org/2004/07/Metus.WebService")]
    public partial class RetrieveStatus : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class MetusServiceClient : System.ServiceModel.ClientBase<MetusLibraryAPI.MetusAPI.IMetusService> {
        
        public MetusServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public MetusLibraryAPI.MetusAPI.Project[] GetProjects() {
            return base.Channel.GetProjects();
        }
        
        public string Connect(string projectGUID, string userName, string password) {
            return base.Channel.Connect(projectGUID, userName, password);
        }
        
        public MetusLibraryAPI.MetusAPI.MLObject[] GetChildObjects(string sessionID, int parentID) {
            return base.Channel.GetChildObjects(sessionID, parentID);
        }
        
        public MetusLibraryAPI.MetusAPI.MLMetadata[] GetMetadata(string sessionID, int objectID, int languageIndex) {
            return base.Channel.GetMetadata(sessionID, objectID, languageIndex);
        }
        
        public MetusLibraryAPI.MetusAPI.MLPlaylistItem[] GetPlaylist(string sessionID, int objectID) {
            return base.Channel.GetPlaylist(sessionID, objectID);
        }
    }
}
