/*
 * Builds a five-byte request whose last byte is a Command value and parses the reply through the
 * AQuery overrides. Replies are read as little-endian fields and strings. Each string is a
 * compact-index length from ReadCompactIndex followed by a zero-terminated ISO-8859-1 payload.
 * PING replies become a fixed set of named fields, RULES and RULES_PLAYERS become whatever
 * key/value pairs appear, and SMALL_PING yields an empty dictionary. PLAYERS or a malformed reply
 * raises IOException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace SWAT4Lib.Query {
  public class Unreal : AQuery {
    private readonly Command command;

    public enum Command {
      PING,
      RULES,
      PLAYERS,
      RULES_PLAYERS,
      SMALL_PING
    }

    public Unreal(string ip, int port, Command command = Command.PING) : base(ip, port) {
      this.command = command;
    }

    public Unreal(IPEndPoint endPoint, Command command = Command.PING) : base(endPoint) {
      this.command = command;
    }

    protected override byte[] BuildRequest() {
      // The Command's ordinal is sent as the final byte, so reordering the enum members changes
      // what is requested.
      return new byte[] { 0x81, 0x00, 0x00, 0x00, (byte) command };
    }

    /// <summary>
    /// Only the first packet is examined, because every branch returns or throws. An empty packet
    /// array returns null.
    /// </summary>
    protected override Dictionary<string, string> ParseResponse(byte[][] responsePackets, long elapsedMilliseconds) {
      foreach (byte[] packet in responsePackets) {
        using (BinaryReader reader = new BinaryReader(new MemoryStream(packet))) {
          if (reader.ReadUInt32() != 0x00000081) {
            throw new IOException();
          }

          var command = (Command) reader.ReadByte();
          switch (command) {
            case Command.PING: {
              // A PING reply must carry a zero server ID, an empty IP string and a zero query
              // port. Any other value rejects the whole reply.
              uint serverID = reader.ReadUInt32();
              if (serverID != 0) {
                throw new IOException();
              }

              string ip = ReadStringCIZ(reader);
              if (ip != "") {
                throw new IOException();
              }

              uint port = reader.ReadUInt32();
              uint queryPort = reader.ReadUInt32();
              if (queryPort != 0) {
                throw new IOException();
              }

              string serverName = ReadStringCIZ(reader);
              string mapName = ReadStringCIZ(reader);
              string gameType = ReadStringCIZ(reader);
              string gameVersion = ReadStringCIZ(reader);
              string modName = ReadStringCIZ(reader);
              uint currentPlayers = reader.ReadUInt32();
              uint maxPlayers = reader.ReadUInt32();
              uint ping = reader.ReadUInt32();
              // Two zero bytes and then end of data are required, so a longer reply is rejected
              // rather than partly parsed.
              if (reader.ReadUInt16() != 0) {
                throw new IOException();
              }

              if (reader.PeekChar() != -1) {
                throw new IOException();
              }

              // Numbers are stored as decimal strings. A reported ping of 0 falls back to the
              // elapsedMilliseconds passed in.
              return new Dictionary<string, string> {
                { "ServerID", serverID.ToString() },
                { "IP", ip },
                { "Port", port.ToString() },
                { "QueryPort", queryPort.ToString() },
                { "ServerName", serverName },
                { "MapName", mapName },
                { "GameType", gameType },
                { "GameVersion", gameVersion },
                { "ModName", modName },
                { "CurrentPlayers", currentPlayers.ToString() },
                { "MaxPlayers", maxPlayers.ToString() },
                { "Ping", ping != 0 ? ping.ToString() : elapsedMilliseconds.ToString() }
              };
            }

            case Command.RULES:
            case Command.RULES_PLAYERS: {
              Dictionary<string, string> data = new Dictionary<string, string>();
              // Pairs are read until the data runs out, and a repeated key keeps its last value.
              while (reader.PeekChar() != -1) {
                string key = ReadStringCIZ(reader);
                string value = ReadStringCIZ(reader);
                data[key] = value;
              }

              if (reader.PeekChar() != -1) {
                throw new IOException();
              }

              return data;
            }

            case Command.PLAYERS:
              throw new IOException();

            case Command.SMALL_PING: {
              if (reader.ReadByte() != 80) { // 'P'
                throw new IOException();
              }

              if (reader.PeekChar() != -1) {
                throw new IOException();
              }

              return new Dictionary<string, string>();
            }
          }

          reader.ReadAllBytes();
          throw new IOException();
        }
      }

      return null;
    }

    private int ReadCompactIndex(BinaryReader reader) {
      bool neg = false;
      int result = 0;
      int shift = 0;
      for (int i = 0; i < 5; i++) {
        byte b = reader.ReadByte();
        // The first byte gives 6 value bits, with 0x80 as the sign and 0x40 meaning more bytes
        // follow. Later bytes give 7 bits, with 0x80 as continuation. For bytes 0x45 0x02, result
        // is 5 and shift goes to -1 then 6. The second byte then adds 2<<6=128, giving 133.
        result |= (b & (i == 0 ? 0x3F : 0x7F)) << shift;

        if (i == 0) {
          neg = (b & 0x80) != 0;
          shift -= 1;
        }

        if ((b & (i == 0 ? 0x40 : 0x80)) == 0) {
          break;
        }

        // A fifth byte that still signals continuation is rejected.
        if (i == 4) {
          throw new IOException();
        }

        shift += 7;
      }

      return neg ? -result : result;
    }

    private string ReadStringCIZ(BinaryReader reader) {
      // The sign of the length is dropped, and the count includes the terminating zero, so length
      // 1 yields an empty string once the terminator is checked.
      int length = Math.Abs(ReadCompactIndex(reader));
      if (length == 0) {
        return "";
      }

      byte[] data = reader.ReadBytesExact(length);
      if (data[data.Length - 1] != 0) {
        throw new IOException();
      }

      return Encoding.GetEncoding("ISO-8859-1").GetString(data, 0, data.Length - 1);
    }
  }
}
