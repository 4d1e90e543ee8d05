// Stand-in for the DaveyM69 SNTP client component used by the game's scripts: a plain SNTP (RFC 4330) client; not its code.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DaveyM69.Components.SNTP;

namespace DaveyM69.Components.SNTP
{
    /// <summary>The times of a server reply (UTC).</summary>
    public class SNTPData
    {
        public DateTime ReceiveDateTime;
        public DateTime TransmitDateTime;

        public SNTPData(byte[] reply)
        {
            ReceiveDateTime = ReadTimestamp(reply, 32);
            TransmitDateTime = ReadTimestamp(reply, 40);
        }

        static readonly DateTime Era0 = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        const ulong TicksPerSecond = 10000000UL;

        // Seconds and fraction since 1900, big-endian; seconds with the top bit clear count from 2036 (RFC 4330, 3).
        internal static DateTime ReadTimestamp(byte[] b, int at)
        {
            ulong seconds = (ulong)b[at] << 24 | (ulong)b[at + 1] << 16 | (ulong)b[at + 2] << 8 | b[at + 3];
            ulong fraction = (ulong)b[at + 4] << 24 | (ulong)b[at + 5] << 16 | (ulong)b[at + 6] << 8 | b[at + 7];
            if ((seconds & 0x80000000UL) == 0) seconds += 0x100000000UL;
            return Era0.AddTicks((long)(seconds * TicksPerSecond + (fraction * TicksPerSecond >> 32)));
        }

        internal static void WriteTimestamp(byte[] b, int at, DateTime utc)
        {
            ulong ticks = (ulong)(utc - Era0).Ticks;
            ulong seconds = ticks / TicksPerSecond & 0xFFFFFFFFUL;
            ulong fraction = (ticks % TicksPerSecond << 32) / TicksPerSecond;
            for (int i = 0; i < 4; i++)
            {
                b[at + i] = (byte)(seconds >> (24 - 8 * i));
                b[at + 4 + i] = (byte)(fraction >> (24 - 8 * i));
            }
        }
    }

    public class QueryServerCompletedEventArgs : EventArgs
    {
        public bool Succeeded;
        public SNTPData Data;
    }
}

namespace DaveyM69.Components
{
    /// <summary>
    /// Asks DefaultServer:DefaultPort for the time over UDP on a background task; QueryServerCompleted
    /// is raised on the main thread (the next frame after the answer), so a MonoBehaviour may handle it.
    /// </summary>
    public class SNTPClient
    {
        public static string DefaultServer = "127.0.0.1";
        /// <summary>123, or the SNTP_PORT environment variable.</summary>
        public static int DefaultPort = ReadPort();
        public const int TimeoutMilliseconds = 3000;

        public event EventHandler<QueryServerCompletedEventArgs> QueryServerCompleted;

        static int ReadPort()
        {
            int port;
            return int.TryParse(Environment.GetEnvironmentVariable("SNTP_PORT"), out port) ? port : 123;
        }

        public bool QueryServerAsync()
        {
            string server = DefaultServer;
            int port = DefaultPort;
            PluginCallbacks.Ensure();
            Task.Run(() =>
            {
                QueryServerCompletedEventArgs e = new QueryServerCompletedEventArgs();
                try
                {
                    using (UdpClient udp = new UdpClient())
                    {
                        udp.Client.ReceiveTimeout = TimeoutMilliseconds;
                        udp.Connect(server, port);
                        byte[] request = new byte[48];
                        request[0] = 0x23; // leap 0, version 4, mode 3 (client)
                        SNTPData.WriteTimestamp(request, 40, DateTime.UtcNow);
                        udp.Send(request, request.Length);
                        IPEndPoint from = null;
                        byte[] reply = udp.Receive(ref from);
                        if (reply.Length >= 48)
                        {
                            e.Data = new SNTPData(reply);
                            e.Succeeded = true;
                        }
                    }
                }
                catch (SocketException)
                {
                    e.Succeeded = false;
                }
                PluginCallbacks.Enqueue(() =>
                {
                    EventHandler<QueryServerCompletedEventArgs> handler = QueryServerCompleted;
                    if (handler != null) handler(this, e);
                });
            });
            return true;
        }
    }
}
