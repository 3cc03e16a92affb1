using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace SWAT4Lib.Query {
  /// <summary>
  /// Base of the UDP server queries: sends the request that the subclass builds, gathers the reply
  /// packets until the wait runs out and hands them to the subclass to parse.
  /// </summary>
  public abstract class AQuery {
    // How long, in milliseconds, the reply packets are waited for.
    private const int Timeout = 1000;

    private readonly IPEndPoint endPoint;

    protected AQuery(string ip, int port) : this(new IPEndPoint(IPAddress.Parse(ip), port)) {
    }

    protected AQuery(IPEndPoint endPoint) {
      this.endPoint = endPoint;
    }

    protected abstract byte[] BuildRequest();

    protected abstract Dictionary<string, string> ParseResponse(byte[][] responsePackets, long elapsedMilliseconds);

    /// <summary>
    /// Returns what ParseResponse makes of the replies; no reply gives it no packets, and a
    /// malformed reply gives null.
    /// </summary>
    public Dictionary<string, string> Query() {
      var packets = new List<byte[]>();
      long elapsed = 0;
      using (var client = new UdpClient(endPoint.AddressFamily)) {
        // Connecting keeps out datagrams from any other sender.
        client.Connect(endPoint);
        byte[] request = BuildRequest();
        var stopwatch = Stopwatch.StartNew();
        client.Send(request, request.Length);
        while (stopwatch.ElapsedMilliseconds < Timeout) {
          client.Client.ReceiveTimeout = (int) Math.Max(1, Timeout - stopwatch.ElapsedMilliseconds);
          try {
            IPEndPoint sender = null;
            packets.Add(client.Receive(ref sender));
          } catch (SocketException) {
            // The wait ran out, or the port is closed: nothing more will come.
            break;
          }

          if (packets.Count == 1) {
            elapsed = stopwatch.ElapsedMilliseconds;
          }
        }
      }

      try {
        return ParseResponse(packets.ToArray(), elapsed);
      } catch (IOException) {
        // EndOfStreamException is an IOException too.
        return null;
      }
    }
  }
}
