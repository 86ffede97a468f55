/*
 * Moves files to and from a TFTP server over UDP. Get sends a read request, writes each expected
 * data block to the local file, acknowledges it, and stops on the first packet shorter than 516
 * bytes. Put sends a write request, waits with retries for the first reply, then sends the file in
 * 512-byte blocks, each after the previous one is acknowledged. Both switch to the server's reply
 * port after the first answer. Both hold syncLock for the whole transfer, raise Progress along the
 * way, and report server error packets as FileTransferException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    internal class TftpClient
    {
        // internal fields
        private int tftpPort = 0;
        /// <summary>
        /// Must hold a literal IP address, because Get and Put pass it to IPAddress.Parse without
        /// any name lookup.
        /// </summary>
        private string tftpServer = "";
        /// <summary>
        /// Serializes Get and Put on one instance, so one transfer at a time uses this client's
        /// settings and raises its events.
        /// </summary>
        private object syncLock = new object();

        /// <summary>
        /// Uses port 69, the standard TFTP port.
        /// </summary>
        public TftpClient(string server, string localHost)
            : this(server, localHost, 69)
        {
        }

        public TftpClient(string server, string localHost, int port)
        {
            Server = server;
            Port = port;
            LocalHost = localHost;
        }

        /// <summary>
        /// Raised on the thread that runs the transfer. Tag holds an error code and message on
        /// failure, block counters during a transfer, and null on completion.
        /// </summary>
        public event TftpProgressEventHandler Progress;

        // instance properties
        public int Port
        {
            get { return tftpPort; }
            private set { tftpPort = value; }
        }

        public string Server
        {
            get { return tftpServer; }
            private set { tftpServer = value; }
        }

        /// <summary>
        /// Optional local address to send from. When it is empty or cannot be bound, the operating
        /// system chooses the interface.
        /// </summary>
        public string LocalHost { get; private set; }

        /// <summary>
        /// Get a file from a TFTP Server
        /// </summary>
        /// <param name="remoteFile">Remote filename</param>
        /// <param name="localFile">Local filename</param>
        public void Get(string remoteFile, string localFile)
        {
            Get(remoteFile, localFile, Modes.Octet);
        }


        /// <summary>
        /// Get a file from a TFTP Server using the specified Mode
        /// </summary>
        /// <param name="remoteFile">Remote filename</param>
        /// <param name="localFile">Local filename</param>
        /// <param name="tftpMode">TFTP Mode to use when downloading file</param>
        public void Get(string remoteFile, string localFile, Modes tftpMode)
        {
            lock (syncLock)
            {
                int rcv = 0;
                // The first data block of a TFTP read is numbered 1, so the comparison below
                // expects 1 first.
                int lastBlock = 1;
                byte[] packet = CreateRequestPacket(Opcodes.Read, remoteFile, tftpMode);

                // create the local file
                BinaryWriter fileStream = new BinaryWriter(new FileStream(localFile, FileMode.Create, FileAccess.Write, FileShare.Read));


                IPHostEntry hostEntry = new IPHostEntry();
                hostEntry.AddressList = new IPAddress[] { IPAddress.Parse(tftpServer) };
                IPEndPoint endPoint = new IPEndPoint(hostEntry.AddressList[0], tftpPort);
                EndPoint ep = endPoint;

                // get a Socket and have it bind an address

                Socket socket = new Socket(endPoint.Address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);


                // Any failure to parse or bind is swallowed, and the socket stays unbound.
                if (string.IsNullOrEmpty(LocalHost) == false)
                {
                    try
                    {
                        IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Parse(LocalHost), 0);
                        socket.Bind(localEndPoint);
                    }
                    catch
                    {
                    }
                }

                // The finally block closes the socket and the file whether the loop ends normally
                // or by exception.
                try
                {
                // send the request packet to TFTP server
                socket.SendTo(packet, packet.Length, SocketFlags.None, endPoint);

                // set the Timeout value to 2 seconds. If no response is
                // received by then, the connection fails
                socket.ReceiveTimeout = 2000;

                // set the send buffer size to 4 bytes
                socket.SendBufferSize = 4;

                // receive buffer for a full data packet (4 byte header and 512 bytes of data)
                byte[] buffer = new byte[516];

                // receive data from the server. rcv stores the number of bytes received
                rcv = socket.ReceiveFrom(buffer, ref ep);

                // set the target port of the server
                // the server will respond with a new endpoint for every request
                // thus the portnummer must be extracted and set to the client instance
                endPoint.Port = ((IPEndPoint)ep).Port;

        

                    // buffer always holds the packet received last; rcv is its length.
                    while (true)
                    {
                        // Is the packet an error packet ?
                        if (buffer[1] == (byte)Opcodes.Error)
                        {
                            // extract error message and throw exception
                            fileStream.Close();
                            socket.Close();

                            // The error code sits big-endian in bytes 2 and 3, e.g. 0x00 0x01
                            // gives 1.
                            int ErrorCode = ((buffer[2] << 8) & 0xFF00) | buffer[3];
                            // Reads the message from offset 4 to the buffer's second-to-last byte
                            // and trims NUL characters from both ends.
                            string ErrorMessage = Encoding.ASCII.GetString(buffer, 4, (buffer.Length - 5)).Trim('\0');
                            // Subscribers receive this error event first, then the completion
                            // event raised in the finally block, because finally still runs after
                            // the throw.
                            if (Progress != null)
                            {
                                Progress(this, new FileTransferProgressEventArgs
                                {
                                    Operation = FileTransferOperation.Get,
                                    Opcode = Opcodes.Read,
                                    OperationComplete = false,
                                    OperationSuccessful = false,
                                    Tag = new object[] { ErrorCode, ErrorMessage }
                                });
                            }
                            throw new FileTransferException(ErrorCode, ErrorMessage);
                        }

                        // is the blocknumber the one we expected to receive ?
                        if ((((buffer[2] << 8) & 0xFF00) | buffer[3]) == lastBlock)
                        {
                            // Data is written only for the expected block number. A repeated
                            // earlier block is not written, but it is acknowledged again.
                            fileStream.Write(buffer, 4, rcv - 4);

                            // send acknowledge
                            try
                            {
                                // Acknowledges the block just written, then moves on to the next
                                // block number, e.g. after block 1 the ACK carries 1 and lastBlock
                                // becomes 2.
                                packet = CreateAckPacket(lastBlock++);

                                // send the acknowledge packet
                                socket.SendTo(packet, packet.Length, SocketFlags.None, endPoint);
                            }
                            catch (Exception ex)
                            {
                                // A failed ACK send is only logged; the loop goes on to the next
                                // receive.
                                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Exception: {0}", ex.Message);
                                if (ex.InnerException != null)
                                {
                                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Inner Exception: {0}", ex.InnerException.Message);
                                }
                            }
                        }
                        else if ((((buffer[2] << 8) & 0xFF00) | buffer[3]) == lastBlock - 1)
                        {
                            // A repeat of the previous block is acknowledged again without writing
                            // data, so the file gets each block once.
                            packet = CreateAckPacket(lastBlock - 1);
                            socket.SendTo(packet, packet.Length, SocketFlags.None, endPoint);
                        }

                        // when the length of the last packet is less than 516 bytes,
                        // we conclude the transfer is complete and exit the loop
                        if (rcv < (int)516) break; else
                        {

                            // receive next data from server
                            rcv = socket.ReceiveFrom(buffer, ref ep);

                            // Tag carries the next expected block number and the size of the
                            // packet just received.
                            if (Progress != null)
                            {
                                Progress(this, new FileTransferProgressEventArgs
                                {
                                    Operation = FileTransferOperation.Get,
                                    Opcode = Opcodes.Read,
                                    OperationComplete = false,
                                    OperationSuccessful = true,
                                    Tag = new int[] { lastBlock, rcv }
                                });
                            }
                        }
                    }
                }
                finally
                {
                    Thread.Sleep(100);
                    socket.Close();
                    fileStream.Close();

                    // Raised every time the loop is left, even after the error exception above.
                    if (Progress != null)
                    {
                        Progress(this, new FileTransferProgressEventArgs
                        {
                            Operation = FileTransferOperation.Get,
                            Opcode = Opcodes.Read,
                            OperationComplete = true,
                            OperationSuccessful = true,
                            Tag = null
                        });
                    }
                }
            }
        }


        /// <summary>
        /// Put a local file to the destination TFTP Server
        /// </summary>
        /// <param name="remoteFile">Destination filename</param>
        /// <param name="localFile">Local source filename</param>
        public bool Put(string remoteFile, string localFile)
        {
            // Defaults to octet mode, a 6000 ms reply timeout and 3 attempts.
            return Put(remoteFile, localFile, 6000, 3);
        }


        /// <summary>
        /// Put a file to the destination TFTP Server
        /// </summary>
        /// <param name="remoteFile">Destination filename</param>
        /// <param name="localFile">Local source filename</param>
        public bool Put(string remoteFile, string localFile, int responseTimeout, int maxRetransmissions)
        {
            return Put(remoteFile, localFile, Modes.Octet, responseTimeout, maxRetransmissions);
        }

        /// <summary>
        /// Put a file to the destination TFTP Server using a specified transfer mode
        /// </summary>
        /// <param name="remoteFile">Destination filename</param>
        /// <param name="localFile">Local source filename</param>
        /// <param name="tftpMode">TFTP mode to be used</param>
        public bool Put(string remoteFile, string localFile, Modes tftpMode)
        {
            // This overload uses a 3500 ms timeout, not the 6000 ms used by the two-argument Put.
            return Put(remoteFile, localFile, tftpMode, 3500, 3);
        }
        /// <summary>
        /// Put a file to the destination TFTP Server using a specified transfer mode
        /// </summary>
        /// <param name="remoteFile">Destination filename</param>
        /// <param name="localFile">Local source filename</param>
        /// <param name="tftpMode">TFTP mode to be used</param>
        public bool Put(string remoteFile, string localFile, Modes tftpMode, int responseTimeout, int maxRetransmissions)
        {
            // Discards the timeout flag for callers that do not need it.
            bool dummy;
            return Put(remoteFile, localFile, tftpMode, responseTimeout, maxRetransmissions, out dummy);
        }

        /// <summary>
        /// Reports the failure to Progress subscribers and then always throws, so no statement
        /// after a call to it runs.
        /// </summary>
        private void FileTransferFailed(int errCode, string errMessage)
        {
            if (Progress != null)
            {
                Progress(this, new FileTransferProgressEventArgs
                {
                    Operation = FileTransferOperation.Put,
                    Opcode = Opcodes.Write,
                    OperationComplete = false,
                    OperationSuccessful = false,
                    Tag = new object[] { errCode, errMessage }
                });
            }

            throw new FileTransferException(errCode, errMessage);
        }

        /// <summary>
        /// SocketErrorTimeout tells the caller whether the last wait for the server's first reply
        /// ended in a timeout. A failure normally surfaces as FileTransferException rather than a
        /// false result.
        /// </summary>
        public bool Put(string remoteFile, string localFile, Modes tftpMode, int responseTimeout, int maxRetransmissions, out bool SocketErrorTimeout)
        {
            lock (syncLock)
            {
                int rcv = 0;
                // The server's first ACK answers the write request with block 0, so the loop below
                // matches it against 0 before sending block 1.
                int block = 0;
                // Used only for progress reports, as the total number of data blocks.
                int maxBlocks = 0;
                // Shared by the handshake retries and the later resends of one data block.
                int retransmissions = 0;
                byte[] packet = CreateRequestPacket(Opcodes.Write, remoteFile, tftpMode);
                byte[] buffer = new byte[516];
                bool fileTransferFailed = false;
                bool lostConnection = false;
                SocketErrorTimeout = false;

                // FileShare.ReadWrite lets other handles keep the file open for writing during the
                // upload.
                BinaryReader fileStream = new BinaryReader(new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

                IPHostEntry hostEntry = new IPHostEntry();
                hostEntry.AddressList = new IPAddress[] { IPAddress.Parse(tftpServer) };
                IPEndPoint endPoint = new IPEndPoint(hostEntry.AddressList[0], tftpPort);
                EndPoint ep = endPoint;
                Socket socket = new Socket(endPoint.Address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);

                if (string.IsNullOrEmpty(LocalHost) == false)
                {
                    try
                    {
                        IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Parse(LocalHost), 0);
                        socket.Bind(localEndPoint);
                    }
                    catch
                    {
                    }
                }

                byte[] data = null;
                bool receiveFailed = false;

                try
                {
                    // Rounds up to whole blocks, e.g. 1300 bytes gives 1300 / 512 = 2, and 2 * 512
                    // < 1300 makes it 3; 1024 bytes stays 2.
                    maxBlocks = (int)(fileStream.BaseStream.Length / 512);
                    if (maxBlocks * 512 < fileStream.BaseStream.Length) maxBlocks++;

                    // send the request packet to TFTP server
                    socket.SendTo(packet, packet.Length, SocketFlags.None, endPoint);

                    // set the receive timeout; a timeout of zero is replaced by 10 ms
                    socket.ReceiveTimeout = (responseTimeout == 0) ? 10 : responseTimeout;

                    // Each pass only waits again for a reply. The write request itself goes out
                    // once.
                    for (int retry = 0; retry < maxRetransmissions; retry++)
                    {
                        lostConnection = false;
                        SocketErrorTimeout = false;
                        try
                        {
                            rcv = socket.ReceiveFrom(buffer, ref ep);
                            // The server answers from a new port, and all later packets must go
                            // there.
                            endPoint.Port = ((IPEndPoint)ep).Port;
                            break;
                        }
                        catch (SocketException socketEx)
                        {
                            if (socketEx.SocketErrorCode == SocketError.TimedOut)
                            {
                                SocketErrorTimeout = true;
                            }

                            // On little-endian hosts the top byte of the obsolete Address value
                            // holds the last IPv4 octet, so this skips addresses ending in .255,
                            // such as 192.168.100.255. For those, the error cases below do not
                            // count as a lost connection.
                            if ((endPoint.Address.Address >> 24) != 255)
                            {
                                switch (socketEx.SocketErrorCode)
                                {
                                    case SocketError.ConnectionAborted:
                                    case SocketError.ConnectionReset:
                                    case SocketError.Fault:
                                    case SocketError.HostDown:
                                    case SocketError.HostNotFound:
                                    case SocketError.HostUnreachable:
                                    case SocketError.IOPending:
                                    case SocketError.NetworkUnreachable:
                                    case SocketError.NotConnected:
                                    case SocketError.SocketError:
                                    case SocketError.TimedOut://Could not establish a connection to the thorugh-going TFTP-server
                                    case SocketError.TooManyOpenSockets:
                                    case SocketError.TryAgain:
                                        // These errors count as a lost connection and start the
                                        // next wait.
                                        lostConnection = true;
                                        continue;
                                }
                            }

                            //Broadcast connection or other socket error
                            lostConnection = false;
                            // Leaves the retry loop with lostConnection false, so the check after
                            // the loop does not fail the transfer.
                            break;
                        }
                        finally
                        {
                            // Runs on every pass, including a successful first receive, so
                            // retransmissions is 1 after a first-try reply. A good first packet
                            // resets it to 0 at the top of the write loop.
                            retransmissions++;
                        }
                    }
                    // Example: with maxRetransmissions 3, three timed-out waits leave
                    // retransmissions at 3 and SocketErrorTimeout true, so the transfer fails with
                    // code 1.
                    if ((retransmissions >= maxRetransmissions) && (lostConnection || (SocketErrorTimeout == true)))
                    {
                        fileStream.Close();
                        socket.Close();
                        fileTransferFailed = true;
                        FileTransferFailed(1, "The connection could not be established");
                    }

                    while (true)
                    {
                        // On an error packet or a failed receive, block is stepped back so the
                        // same data goes out again. E.g. block 5 times out, block becomes 4, and
                        // ++block below rebuilds block 5 from the unchanged data. This repeats
                        // until maxRetransmissions is reached.
                        if ((buffer[1] == (byte)Opcodes.Error) || (receiveFailed == true))
                        {
                            if (retransmissions >= maxRetransmissions)
                            {
                                fileStream.Close();
                                socket.Close();
                                fileTransferFailed = true;
                                FileTransferFailed(((buffer[2] << 8) & 0xFF00) | buffer[3], Encoding.ASCII.GetString(buffer, 4, (buffer.Length - 5)).Trim('\0'));
                            }
                            else
                            {
                                retransmissions++;
                                block--;
                            }
                        }
                        else retransmissions = 0;


                        // is the received packet an ACK packet ?
                        if ((((buffer[1] == (byte)Opcodes.Ack) && (((buffer[2] << 8) & 0xFF00) | buffer[3]) == block) || (retransmissions > 0)))
                        {
                            // New file data is read only after a real ACK. During a resend, the
                            // previous data is reused.
                            if (retransmissions == 0)
                            {
                                // The last packet sent was shorter than a full 516-byte packet and
                                // has now been acknowledged, so the file is done. The data != null
                                // check keeps the short write request packet from counting as that
                                // last packet.
                                if ((packet.Length < 516) && (data != null))
                                {
                                    #region Transfer completed successfully
                                    fileTransferFailed = receiveFailed;
                                    break;
                                    #endregion
                                }
                                else
                                {
                                    // read the next packet
                                    data = fileStream.ReadBytes(512);
                                }
                            }

                            // Each block first checks the bus state and aborts the upload through
                            // FileTransferFailed when the bus is not online.
                            if (BusManager.Instance.OnlineState != OnlineState.online)
                            {
                                FileTransferFailed(29952, "The fieldbus line isn't connected any more.");
                            }

                            if (data != null)
                            {
                                // create the data packet and send it
                                packet = CreateDataPacket(++block, data);
                                // block is incremented before the packet is built, so the first
                                // data packet carries 1, in reply to ACK 0.
                                socket.SendTo(packet, packet.Length, SocketFlags.None, endPoint);
                                if (Progress != null)
                                {
                                    // Tag carries the block just sent, the total block count and
                                    // the size of the last reply received.
                                    Progress(this, new FileTransferProgressEventArgs
                                    {
                                        Operation = FileTransferOperation.Put,
                                        Opcode = Opcodes.Write,
                                        OperationComplete = false,
                                        OperationSuccessful = true,
                                        Tag = new int[] { block, maxBlocks, rcv }
                                    });
                                }
                            }
                        }

                        try
                        {
                            // receive the response : either ACK or ERROR
                            rcv = socket.ReceiveFrom(buffer, ref ep);
                            receiveFailed = false;
                        }
                        catch (SocketException)
                        {
                            // A timeout or other socket error is not thrown here. The next pass of
                            // the loop sees it through receiveFailed.
                            receiveFailed = true;
                        }

                    }
                }
                finally
                {
                    socket.Close();
                    fileStream.Close();
                    // The completion event is skipped when fileTransferFailed was set before a
                    // failure report.
                    if ((fileTransferFailed == false) && (Progress != null))
                    {
                        Progress(this, new FileTransferProgressEventArgs
                        {
                            Operation = FileTransferOperation.Put,
                            Opcode = Opcodes.Write,
                            OperationComplete = true,
                            OperationSuccessful = true,
                            Tag = null
                        });
                    }
                }

                return !fileTransferFailed;
            }
        }

        /// <summary>
        /// Layout is 0, opcode, file name, 0, mode name, 0. For "a.bin" in octet mode that is 2 + 5
        /// + 1 + 5 + 1 = 14 bytes, matching 5 + 5 + 4. ASCII encoding replaces non-ASCII characters
        /// in the name.
        /// </summary>
        private byte[] CreateRequestPacket(Opcodes opCode, string remoteFile, Modes tftpMode)
        {
            int count = 0;
            // The mode name is the enum member name in lower case, e.g. Octet becomes "octet".
            string mode = tftpMode.ToString().ToLowerInvariant();
            byte[] result = new byte[mode.Length + remoteFile.Length + 4];
            result[count++] = 0;
            result[count++] = (byte)opCode;
            count += Encoding.ASCII.GetBytes(remoteFile, 0, remoteFile.Length, result, count);
            result[count++] = 0;
            count += Encoding.ASCII.GetBytes(mode, 0, mode.Length, result, count);
            result[count] = 0;

            return result;
        }

        /// <summary>
        /// Opcode 3 marks a TFTP DATA packet. Only the low 16 bits of the block number are sent,
        /// big-endian, e.g. 300 gives 0x01 0x2C.
        /// </summary>
        private byte[] CreateDataPacket(int blockNr, byte[] data)
        {
            byte[] result = new byte[4 + data.Length];
            result[0] = 0;
            result[1] = 3;
            result[2] = (byte)((blockNr >> 8) & 0xFF);
            result[3] = (byte)(blockNr & 0xFF);

            Array.Copy(data, 0, result, 4, data.Length);
            return result;
        }

        /// <summary>
        /// Opcode 4 marks a TFTP ACK, with the block number packed big-endian like a data packet's.
        /// </summary>
        private byte[] CreateAckPacket(int blockNr)
        {
            return new byte[4] { 0, 4, (byte)((blockNr >> 8) & 0xFF), (byte)(blockNr & 0xFF) };
        }

        /// <summary>
        /// Defines the Tftp Event hanler
        /// </summary>
        public delegate void TftpProgressEventHandler(object sender, FileTransferProgressEventArgs e);

    }
}
