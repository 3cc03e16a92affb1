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

    public int Port => ((IPEndPoint)socket.Client.LocalEndPoint!).Port;

    public LoopbackResponder(Func<byte[], byte[]?> answer)
    {
        Task.Run(async () =>
        {
            try
            {
                while (true)
                {
                    var request = await socket.ReceiveAsync();
                    if (answer(request.Buffer) is byte[] reply)
                        await socket.SendAsync(reply, reply.Length, request.RemoteEndPoint);
                }
            }
            catch (Exception e) when (e is ObjectDisposedException or SocketException) { }
        });
    }

    public void Dispose() => socket.Dispose();
}
