/*
 * Holds a host name and port and parses them from text.
 */
using GalbeRel.AutomationCore.Logging;
using System;

namespace GalbeRel.JobServer.States.Legacy
{
    [Serializable]
    public class SocketEndPoint
    {
        private String hostname;
        private int port;

        public SocketEndPoint()
            : this(null, 0)
        {
        }

        public SocketEndPoint(String hostname, int port)
        {
            this.hostname = hostname;
            this.port = port;
        }

        public String Hostname { get => hostname; set => hostname = value; }
        public int Port { get => port; set => port = value; }

        public static SocketEndPoint CreateInstance(String uri)
        {
            if (uri == null)
            {
                return null;
            }

            int start = 0;
            int end = uri.Length;

            if (uri.StartsWith("socket://", StringComparison.OrdinalIgnoreCase))
            {
                start = 9;
            }

            if (uri.EndsWith("/"))
            {
                end--;
            }

            String rest = uri.Substring(start, end - start);
            String[] parts = rest.Split(':');
            if (parts.Length != 2)
            {
                return null;
            }

            String host = parts[0];
            int port = 0;
            try
            {
                port = Int32.Parse(parts[1]);
            }
            catch (Exception)
            {
                Logger.Error("Illegal port specifier " + parts[1]);
                return null;
            }

            return new SocketEndPoint(host, port);
        }
    }
}
