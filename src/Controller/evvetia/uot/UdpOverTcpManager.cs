/*
 * Relays UDP datagrams through a TCP connection to a proxy on this machine. StartUotConnection
 * connects, and the async callbacks HandshakeStep2 and HandshakeStep3 finish a handshake and start
 * a receive loop in RemoteRecvCallback. That loop feeds HandleRemotePackage, which splits the
 * stream into length-prefixed frames that udpovertcp_recv sends as datagrams to local ports. The
 * other way, HandleServerMessage turns a datagram into a frame and writes it to the stream, but
 * only once the handshake has set the connected flag. All state is static, so one relay exists at
 * a time, and a failed receive restarts it unless StopUotConnection has run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace cc.brirazo.evvetia.Controller.evvetia.uot
{
    /// <summary>
    /// Groups an address family, an address and a port held as a signed 16-bit value.
    /// </summary>
    class SockAddrStorage
    {
        public AddressFamily SinFamily { get; set; }

        public IPAddress SinAddr { get; set; }

        public Int16 SinPort { get; set; }

    }

    class UotManager
    {

        /// <summary>
        /// Replaced on every start. HandleServerMessage writes to it under _clientLock, while the
        /// receive loop uses the stream passed as callback state.
        /// </summary>
        private static TcpClient _client;
        private static UdpClient _udpServer;

        private static object _clientLock = new object();
        /// <summary>
        /// True only from HandshakeStep3 until the next start or restart; it is read and written
        /// under _connectedLock.
        /// </summary>
        private static bool _connected;
        private static object _connectedLock = new object();
        /// <summary>
        /// Volatile because it is read on callback and timer threads; StopUotConnection sets it and
        /// StartUotConnection clears it.
        /// </summary>
        private static volatile bool _stopped;

        private const int REMOTE_BUFFER_LENGTH = 8192;
        /// <summary>
        /// One receive buffer serves every read. This works because each callback hands the bytes
        /// to HandleRemotePackage, which copies them out, before the next read is issued.
        /// </summary>
        private static byte[] _remoteBuffer = new byte[REMOTE_BUFFER_LENGTH];
        private const int TRANSFER_BUFFER_LENGTH = 8192 * 10;
        /// <summary>
        /// Bytes received but not yet parsed into whole frames, always starting at index 0;
        /// _transferBufferLength counts them.
        /// </summary>
        private static byte[] _transferBuffer = new byte[TRANSFER_BUFFER_LENGTH];
        private static int _transferBufferLength = 0;

        /// <summary>
        /// The ready flag is cleared first so HandleServerMessage drops datagrams while
        /// reconnecting; any partial frame from the old connection is discarded. When the local
        /// proxy cannot be reached, the start is tried again a second later until it is stopped.
        /// </summary>
        public static void StartUotConnection()
        {
            // Cleared so that the retry timer and receive callbacks will restart this connection
            // even after an earlier StopUotConnection.
            _stopped = false;
            lock (_connectedLock)
            {
                _connected = false;
            }
            _transferBufferLength = 0;
            if (_client != null)
            {
                _client.Close();
            }

            _client = new TcpClient();
            _client.NoDelay = true;
            if (_udpServer != null)
            {
                _udpServer.Close();
            }
            _udpServer = new UdpClient();

            try
            {
                // Connects to the loopback port reported by the main view; a refused connection
                // lands in the catch below and schedules a retry.
                _client.Connect("127.0.0.1", cc.brirazo.evvetia.Views.MainViewController.Instance.GetProxyPort());
                var stream = _client.GetStream();
                // Writes a three-byte greeting; its two-byte reply is read asynchronously, and
                // HandshakeStep2 continues with the same stream as state.
                stream.Write(new byte[] { 0x05, 0x01, 0x00 }, 0, 3);
                byte[] reply = new byte[2];


                stream.BeginRead(reply, 0, 2, HandshakeStep2, stream);
            }
            catch (Exception ex)
            {
                // Retries after one second on a continuation, and only if no stop came in
                // meanwhile. Each failure schedules one more try, so attempts repeat every second
                // until a connection is made or the relay is stopped.
                Task.Delay(1000).ContinueWith(t =>
                {
                    if (!_stopped)
                    {
                        StartUotConnection();
                    }
                });
            }
        }

        public static void StopUotConnection()
        {
            // Set before the sockets are closed, so that the read callbacks failing on the closed
            // sockets see it and do not reconnect.
            _stopped = true;
            if (_client != null)
            {
                _client.Close();
            }
            if (_udpServer != null)
            {
                _udpServer.Close();
            }
        }

        /// <summary>
        /// A handshake whose connection is closed or replaced meanwhile ends here without a
        /// connection.
        /// </summary>
        private static void HandshakeStep2(IAsyncResult ar)
        {
            try
            {
                NetworkStream stream = ar.AsyncState as NetworkStream;
                stream.EndRead(ar);
                // Once the greeting reply has completed, sends a ten-byte request and reads up to
                // ten bytes of reply into a larger scratch buffer; HandshakeStep3 follows.
                var udpPacket = new byte[] { 0x05, 0x01, 0x63, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                stream.Write(udpPacket, 0, udpPacket.Length);

                var bzReadBuff = new byte[32];
                stream.BeginRead(bzReadBuff, 0, 10, HandshakeStep3, stream);
            }
            catch (Exception ex)
            {
            }
        }

        private static void HandshakeStep3(IAsyncResult ar)
        {
            try
            {
                NetworkStream stream = ar.AsyncState as NetworkStream;
                stream.EndRead(ar);
                // The receive loop starts before the connected flag is set; from then on
                // HandleServerMessage forwards datagrams.
                stream.BeginRead(_remoteBuffer, 0, REMOTE_BUFFER_LENGTH, RemoteRecvCallback, stream);
                lock (_connectedLock)
                {
                    _connected = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private static void RemoteRecvCallback(IAsyncResult ar)
        {
            NetworkStream stream = ar.AsyncState as NetworkStream;
            try
            {
                var packetLen = stream.EndRead(ar);
                // A zero-length read means the proxy closed the connection, so the handshake is
                // redone; any exception does the same, unless the relay was stopped.
                if (packetLen > 0)
                {
                    // The bytes are processed before the next BeginRead, because that read reuses
                    // _remoteBuffer.
                    HandleRemotePackage(_remoteBuffer, packetLen);
                    stream.BeginRead(_remoteBuffer, 0, REMOTE_BUFFER_LENGTH, RemoteRecvCallback, stream);
                }
                else if (!_stopped)
                {
                    StartUotConnection();
                }
            }
            catch (System.IO.IOException ex)
            {
                if (!_stopped)
                {
                    StartUotConnection();
                }
            }
            catch (Exception ex)
            {
                if (!_stopped)
                {
                    StartUotConnection();
                }
            }
        }

        private static ushort ReadNetworkInt16(BinaryReader br)
        {
            byte high = br.ReadByte();
            byte low = br.ReadByte();
            // Reads a big-endian 16-bit value; for example, bytes 0x01 0x2C give 300.
            return (ushort)(high << 8 | low);
        }

        private static void HandleRemotePackage(byte[] package, int length)
        {
            // Restarts when the buffered bytes plus the new ones would reach 81,920 or more; the
            // restart clears the buffered bytes and the new bytes are not parsed.
            if (length + _transferBufferLength >= TRANSFER_BUFFER_LENGTH)
            {
                StartUotConnection();
                return;
            }
            Array.Copy(package, 0, _transferBuffer, _transferBufferLength, length);
            _transferBufferLength += length;
            // Counts bytes not yet consumed. The reader advances by the same amounts, so both stay
            // on a frame boundary.
            int remainTransferBuffLen = _transferBufferLength;
            using (MemoryStream msTransferBuf = new MemoryStream(_transferBuffer, 0, _transferBufferLength))
            {
                using (BinaryReader brTransfer = new BinaryReader(msTransferBuf))
                {
                    while (remainTransferBuffLen >= 2)
                    {
                        int packet_len = ReadNetworkInt16(brTransfer);
                        // A frame is a 2-byte length plus that many body bytes. If the body is
                        // incomplete, the loop stops without reducing the count, so the tail kept
                        // below starts at the length prefix. For example, with 35 bytes buffered
                        // and a first prefix of 29, one 31-byte frame is handled and 4 bytes
                        // remain; if their prefix asks for more than 2 body bytes, they wait.
                        if (remainTransferBuffLen >= packet_len + 2)
                        {
                            // udpovertcp_recv must read exactly packet_len bytes so that the next
                            // prefix is read at the right offset.
                            udpovertcp_recv(brTransfer, packet_len);
                            remainTransferBuffLen -= packet_len + 2;
                        }
                        else
                        {
                            break;
                        }
                    }
                    if (remainTransferBuffLen > 0)
                    {
                        // Moves the unparsed tail to the front; in the example, the 4 bytes at
                        // offset 31 move to offset 0.
                        Array.Copy(_transferBuffer, _transferBufferLength - remainTransferBuffLen, _transferBuffer, 0, remainTransferBuffLen);
                    }
                    _transferBufferLength = remainTransferBuffLen;
                }
            }
        }

        /// <summary>
        /// A frame body is a relay header, a 2-byte port and the payload. It becomes a datagram of
        /// three zero bytes, the header and the payload, sent to that port on this machine, where
        /// the local client is.
        /// </summary>
        private static void udpovertcp_recv(BinaryReader brTransfer, int data_len)
        {
            // 128 bytes leaves room for the longest header parse_udprelay_header writes, which is
            // 19 bytes.
            byte[] bzHeader = new byte[128];
            int nProxyHeaderLen = parse_udprelay_header(brTransfer, data_len, bzHeader);
            var dest_port = ReadNetworkInt16(brTransfer);
            // The payload is what remains of the body after the header and the port. For example,
            // a 29-byte body with a 7-byte header gives a 20-byte payload and a 30-byte datagram.
            byte[] realData = brTransfer.ReadBytes(data_len - (nProxyHeaderLen + 2));

            var sendData = new byte[3 + nProxyHeaderLen + realData.Length];
            Array.Copy(bzHeader, 0, sendData, 3, nProxyHeaderLen);
            Array.Copy(realData, 0, sendData, 3 + nProxyHeaderLen, realData.Length);
            // GetMatchPort returns dest_port unchanged, so the datagram goes to the port named in
            // the frame.
            var local_port = GetMatchPort(dest_port, bzHeader);

            _udpServer.Send(sendData, sendData.Length, "127.0.0.1", local_port);
        }

        private static int GetMatchPort(int source_port, byte[] bzHeader)
        {
            return source_port;
        }
        private static void AddMatchPort(int source_port, int local_port)
        { 
        }

        private static int parse_udprelay_header(BinaryReader br, int packet_len, byte[] bzHeader)
        {
            // The low four bits of the first byte choose the header size: 1 adds six bytes, 4 adds
            // eighteen, and any other value leaves a one-byte header; the whole first byte is kept
            // in bzHeader[0].
            int head_len = 0;
            var c = br.ReadByte();
            head_len++;
            int type = c & 0xf;
            bzHeader[0] = c;
            if (type == 1)
            {
                Array.Copy(br.ReadBytes(6), 0, bzHeader, 1, 6);
                head_len += 6;
            }
            else if (type == 4)
            {
                Array.Copy(br.ReadBytes(18), 0, bzHeader, 1, 18);
                head_len += 18;
            }
            return head_len;
        }

        public static void HandleServerMessage(byte[] packet, int length, int sourcePort)
        {
            bool isConnected = false;
            // Datagrams that arrive before the handshake finishes, or during a restart, are
            // dropped.
            lock (_connectedLock)
            {
                isConnected = _connected;
            }
            if (!isConnected)
            {
                return;
            }
            AddMatchPort(sourcePort, sourcePort);
            // The frame is one byte longer than the datagram: 2 length bytes, 7 header bytes, 2
            // port bytes and length - 10 payload bytes. Its prefix is length - 1, the body size;
            // for example, a 30-byte datagram gives a 31-byte frame with prefix 29.
            var realPackage = new byte[length + 1];
            // Bytes 3 to 9 hold the address type, address and port. The source port goes after
            // them, and the payload is copied from byte 10. Only IPv4 datagrams are relayed.
            if (packet[3] == 1)
            {
                realPackage[0] = (byte)((length - 1) >> 8);
                realPackage[1] = (byte)(length - 1);
                Array.Copy(packet, 3, realPackage, 2, 7);
                realPackage[9] = (byte)(sourcePort >> 8);
                realPackage[10] = (byte)(sourcePort & 0xff);
                Array.Copy(packet, 10, realPackage, 11, length - 10);
            }
            else
            {
                return;
            }
            // The lock keeps writes from different callers from interleaving on the stream; a
            // failed write drops that frame.
            lock (_clientLock)
            {
                try
                {
                    _client.GetStream().Write(realPackage, 0, realPackage.Length);
                }
                catch (Exception ex)
                {

                }
            }
        }
    }
}
