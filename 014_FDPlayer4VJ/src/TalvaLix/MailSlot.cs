using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace TalvaLix
{
    /// <summary>
    /// One-way message slot between processes of this machine, over a named pipe that only one
    /// server of a name can hold. Exist tells that another process holds the name already; then
    /// this server does not listen. Messages are raised on the thread that made the server.
    /// </summary>
    public class MailSlotServer
    {
        readonly string SlotName;
        readonly int MaxMessageSize;
        readonly SynchronizationContext Context;
        NamedPipeServerStream Pipe;
        volatile bool Closed;

        public event VoidStringDelegate Message;

        public bool Exist { get; private set; }

        public MailSlotServer(string Name, int MaxMessageSize)
        {
            SlotName = Name;
            this.MaxMessageSize = MaxMessageSize;
            Context = SynchronizationContext.Current;
            try
            {
                Pipe = new NamedPipeServerStream(Name, PipeDirection.In, 1);
            }
            catch (IOException)
            {
                Exist = true;
                return;
            }
            catch (UnauthorizedAccessException)
            {
                Exist = true;
                return;
            }
            new Thread(Listen) { IsBackground = true, Name = "MailSlot " + Name }.Start();
        }

        void Listen()
        {
            byte[] buf = new byte[MaxMessageSize];
            while (!Closed)
            {
                try
                {
                    Pipe.WaitForConnection();
                    int n = Pipe.Read(buf, 0, buf.Length);
                    string text = System.Text.Encoding.UTF8.GetString(buf, 0, n);
                    Pipe.Disconnect();
                    VoidStringDelegate handler = Message;
                    if (handler == null)
                        continue;
                    if (Context != null)
                        Context.Post(delegate { handler(text); }, null);
                    else
                        handler(text);
                }
                catch (Exception)
                {
                    if (Closed)
                        return;
                }
            }
        }

        public void Close()
        {
            Closed = true;
            if (Pipe != null)
                Pipe.Dispose();
            Pipe = null;
        }
    }

    /// <summary>Writes a message to the slot of that name; Server "" (or ".") is this machine.</summary>
    public class MailSlotClient
    {
        readonly string ServerName;
        readonly string SlotName;

        public MailSlotClient(string Server, string Name)
        {
            ServerName = string.IsNullOrEmpty(Server) ? "." : Server;
            SlotName = Name;
        }

        public void Write(string Text)
        {
            using (var pipe = new NamedPipeClientStream(ServerName, SlotName, PipeDirection.Out))
            {
                pipe.Connect(1000);
                byte[] data = System.Text.Encoding.UTF8.GetBytes(Text);
                pipe.Write(data, 0, data.Length);
            }
        }
    }
}
