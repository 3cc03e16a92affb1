using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace OpenGSQ {

    /// <summary>
    /// GameSpy v2.
    /// Reference:
    /// https://developer.valvesoftware.com/wiki/GameSpy_Query_Protocol
    /// </summary>
    public class GameSpy2 : ProtocolBase {

        // ----------------------------------------------------------

        /// <summary>
        /// Flags for specifying the information requested from the GameSpy 2 query.
        /// </summary>
        [Flags]
        public enum Request : short {
            /// <summary>
            /// Returns information about the ISDSRV game service daemon itself and the game the server supports.
            /// </summary>
            Info = 1,

            /// <summary>
            /// Returns the list of active player names.
            /// </summary>
            Players = 2,

            /// <summary>
            /// Returns the list of active team names.
            /// </summary>
            Teams = 4,
        }

        /// <summary>
        /// Holds any request from the GameSpy 2 query.
        /// </summary>
        public class Status {
            /// <summary>
            /// The information about the ISDSRV game service daemon itself and the game the server supports.
            /// </summary>
            public Dictionary<string, string> Info { get; set; }
            /// <summary>
            /// The active player names.
            /// </summary>
            public List<Dictionary<string, string>> Players { get; set; }
            /// <summary>
            /// The active team names.
            /// </summary>
            public List<Dictionary<string, string>> Teams { get; set; }
        }

        // ----------------------------------------------------------

        public GameSpy2(string address, int port, int timeout = 5000) : base(address, port, timeout) { }

        // ----------------------------------------------------------

        /// <summary>
        /// Retrieve information about the server depending on the Request value.
        /// </summary>
        /// <param name="request">Determines what information will be returned.</param>
        /// <returns>A Status object filled with the requested information.</returns>
        public Status GetStatus(Request request = Request.Info | Request.Players | Request.Teams) {
            // Each call opens and disposes its own socket, so concurrent queries never share a
            // client.
            using (var udpClient = new System.Net.Sockets.UdpClient()) {
                var response = ConnectAndSend(udpClient, request);

                // Sections follow each other in one stream, so they must be parsed in this order.
                // Each check must match the flags that were sent, or a parser would read another
                // section's bytes.
                using (var br = new BinaryReader(new MemoryStream(response), Encoding.UTF8)) {
                    var status = new Status();

                    if (request.HasFlag(Request.Info)) {
                        // Info comes first and has no leading separator byte, unlike the players
                        // and teams sections.
                        status.Info = GetInfo(br);
                    }
                    if (request.HasFlag(Request.Players)) {
                        status.Players = GetPlayers(br);
                    }
                    if (request.HasFlag(Request.Teams)) {
                        status.Teams = GetTeams(br);
                    }

                    return status;
                }
            }
        }

        // ----------------------------------------------------------

        /// <summary>
        /// Connects to the server, sends the request and returns the response.
        /// The response does not contain the header byte 0x00 and the echoed request id (5 bytes in total).
        /// </summary>
        /// <param name="udpClient">An udpClient instance to be used</param>
        /// <param name="request">Determines what information will be returned</param>
        /// <returns>The response to the request</returns>
        private byte[] ConnectAndSend(System.Net.Sockets.UdpClient udpClient, Request request) {
            // Connect fixes the remote endpoint, so Receive only accepts datagrams from that
            // server. Both timeouts are set before the first Send or Receive. A silent server
            // makes Receive throw after _Timeout ms.
            udpClient.Connect(_EndPoint);
            udpClient.Client.SendTimeout = _Timeout;
            udpClient.Client.ReceiveTimeout = _Timeout;

            // Request passed, packet info from https://developer.valvesoftware.com/wiki/GameSpy_Query_Protocol:
            // 0xFE 0xFD 0x00 0x04 0x05 0x06 0x07 RequestBytes
            byte[] payload = new byte[]{ 0xFE, 0xFD, 0x00, 0x04, 0x05, 0x06, 0x07 }.Concat(GetRequestBytes(request)).ToArray();
            udpClient.Send(payload, payload.Length);
            // Receive overwrites _EndPoint with the sender's endpoint. Because of the Connect
            // above, that is the same server.
            return udpClient.Receive(ref _EndPoint).Skip(5).ToArray();                  // Skipping the 5 byte header: '0x00' and the echoed request id '0x04 0x05 0x06 0x07'
        }

        /// <summary>
        /// Converts the Request enum values to bytes.
        /// </summary>
        /// <param name="request">Determines what information will be returned</param>
        /// <returns></returns>
        private byte[] GetRequestBytes(Request request) {
            // One byte per section, in the order Info, Players, Teams: 0xFF when requested, 0x00
            // otherwise. For example, Info | Players gives FF FF 00.
            return new byte[] {
                (byte)(request.HasFlag(Request.Info) ? 0xFF : 0x00),
                (byte)(request.HasFlag(Request.Players) ? 0xFF : 0x00),
                (byte)(request.HasFlag(Request.Teams) ? 0xFF : 0x00),
            };
        }

        /// <summary>
        /// Parses the response and returns a Dictionary with the basic information.
        /// </summary>
        /// <param name="br">A BinaryReader instance to be used</param>
        /// <returns>A Dictionary with the basic information</returns>
        private Dictionary<string, string> GetInfo(BinaryReader br) {
            var status = new Dictionary<string, string>();

            // A duplicate key keeps the value read last.
            while (br.TryReadStringEx(out string key)) {                                // Pairs of -NULL teminated strings follows, the last String is NULL (two consequential zero bytes and terminal 0x0 indicate the end of this section)
                status[key] = br.ReadStringEx().Trim();                                 // -We are also triming trailing spaces
            }

            return status;
        }

        /// <summary>
        /// Parses the response and returns list of Dictionaries with the players info.
        /// </summary>
        /// <param name="br">A BinaryReader instance to be used</param>
        /// <returns>A List of Dictionaries with the players info</returns>
        private List<Dictionary<string, string>> GetPlayers(BinaryReader br) {
            var players = new List<Dictionary<string, string>>();

            br.ReadByte();                                                              // NULL separator
            // A single byte, so at most 255 rows are read.
            var count = br.ReadByte();                                                  // Player count - not the same as "numplayers"

            var playerKeys = new List<string>();
            while (br.TryReadStringEx(out string key)) {                                // Lets read the player attribute names (e.g. player, score, time)
                // For example, "player_" becomes "player".
                playerKeys.Add(key.TrimEnd('_'));
            }

            // Values are read row by row in key order. A missing value shifts every later field. A
            // reply that ends early throws EndOfStreamException.
            for (int i = 0; i < count; i++) {
                players.Add(new Dictionary<string, string>());
                foreach (string playerKey in playerKeys) {                              // Reading the parameters separated by '\x00'
                    players[i][playerKey] = br.ReadStringEx().Trim();                   // -We are also triming trailing spaces (e.g. "rose_78 ")
                }
            }

            return players;
        }

        /// <summary>
        /// Parses the response and returns list of Dictionaries with the teams info.
        /// </summary>
        /// <param name="br">A BinaryReader instance to be used</param>
        /// <returns>A List of Dictionaries with the teams info</returns>
        private List<Dictionary<string, string>> GetTeams(BinaryReader br) {
            var teams = new List<Dictionary<string, string>>();

            br.ReadByte();                                                              // NULL separator
            // A single byte, so at most 255 rows are read.
            var count = br.ReadByte();                                                  // Team count - not the same as "numplayers"

            var teamKeys = new List<string>();
            while (br.TryReadStringEx(out string key)) {                                // Lets read the team attribute names (e.g. team, score, time)
                // Every trailing 't' is removed, then every trailing '_', so "score_t" becomes
                // "score".
                teamKeys.Add(key.TrimEnd('t').TrimEnd('_'));                            // -The one with the undercore may still occure
            }

            for (int i = 0; i < count; i++) {
                teams.Add(new Dictionary<string, string>());
                foreach (string teamKey in teamKeys) {                                  // Reading the parameters separated by '\x00'
                    teams[i][teamKey] = br.ReadStringEx().Trim();                       // -We are also triming trailing spaces
                }
            }

            return teams;
        }
    }

}
