using System.Net;
using System.Net.Sockets;

namespace BririRel.Tests;

/// <summary>
/// A UDP server on 127.0.0.1 that answers each datagram with what the test's function makes of it
/// (nothing for null).
/// </summary>
sealed class LoopbackResponder : IDisposable
{
    private readonly UdpClient socket = new(new IPEndPoint(IPAddress.Loopback, 0));
    private volatile bool closed;

    public int Port => ((IPEndPoint)socket.Client.LocalEndPoint).Port;

    public LoopbackResponder(Func<byte[], byte[]> answer)
    {
        // A thread of its own, so that a busy thread pool can't delay the replies past a timeout.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    IPEndPoint sender = null;
                    byte[] request = socket.Receive(ref sender);
                    // Closing the socket ends a waiting Receive with an empty datagram on Linux.
                    if (closed)
                        return;
                    if (answer(request) is byte[] reply)
                        socket.Send(reply, reply.Length, sender);
                }
            }
            catch (Exception e) when (e is ObjectDisposedException or SocketException) { }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        closed = true;
        socket.Dispose();
    }
}
