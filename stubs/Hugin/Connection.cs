// Stand-in for the connection classes of the register vendor's SDK (Hugin.Common), with only what
// 002's Providers/Hugin/Hugin.cs uses. No socket is opened: the register behind an address is the
// in-memory Register of this process (CompactPrinter.cs), so "opening" needs a valid IP address and port.
using System.Net;

namespace Hugin.Common
{
    public interface IConnection
    {
        void Open();
        void Close();
        bool IsOpen { get; }
        int BufferSize { get; set; }
        object ToObject();
    }

    public class TCPConnection : IConnection
    {
        private readonly string ip;
        private readonly int port;

        public TCPConnection(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        public bool IsOpen { get; private set; }
        public int BufferSize { get; set; }
        internal string Address { get { return ip + ":" + port; } }

        public void Open()
        {
            IsOpen = IPAddress.TryParse(ip, out _) && port > 0 && port < 65536;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public object ToObject()
        {
            return this;
        }
    }
}
