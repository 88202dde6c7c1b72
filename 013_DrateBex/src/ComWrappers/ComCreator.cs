/*
 * Creates a COM object from a class ID on a named server and keeps it as the inherited ComObject.
 * The generic form takes the class ID from the type argument's GUID.
 */
using System;
using System.Runtime.InteropServices;
using Common;

namespace DrateBex.ComWrappers
{
    public class ComCreator : ErrInfo
    {
        public string Server;
        private Guid Guid;
        private object Com;

        public ComCreator(string server, Guid guid, string name) : base($"ComCreator.{name}")
        {
            this.Server = server;
            this.Guid = guid;
            ESetText("Create instance", this.Server);
            // Create runs through the inherited Try, and its result is stored in _Valid. Com stays
            // null unless CreateInstance returns.
            _Valid = Try(this.Create);
        }
        
        private void Create()
        {
            Type t = Type.GetTypeFromCLSID(this.Guid, this.Server);
            this.Com = Activator.CreateInstance(t);
        }
        public override object ComObject { get { return this.Com; } }
    }
    public class ComCreator<T> : ComCreator
    {
        public ComCreator(string server) : base(server, ComType.GUID, ComType.TypeName(true, true)) { }

        static private Type ComType = typeof(T);
    }
}
