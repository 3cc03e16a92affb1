/*
 * Tests the SWAT4Lib UDP queries against loopback responders that assemble their replies byte by
 * byte. The cases cover Unreal PING, RULES and SMALL_PING, missing and malformed replies, the
 * GameSpy 2 info request sent by Server.Query, and the filter text of Field and Operator. The
 * helpers build Unreal replies from a header, little-endian integers and strings that carry a
 * one-byte length.
 */
using System.Text;
using SWAT4Lib.MasterServerData;
using SWAT4Lib.Query;

namespace BririRel.Tests;

public class SWAT4LibTests
{
    // An Unreal string whose length fits in one compact-index byte, zero byte included.
    static byte[] Str(string text) => [(byte)(text.Length + 1), .. Encoding.Latin1.GetBytes(text), 0];

    /// <summary>
    /// 0x81 as four little-endian bytes followed by the command byte; the PING test expects this
    /// exact request from Unreal.
    /// </summary>
    static byte[] Header(Unreal.Command command) => [0x81, 0, 0, 0, (byte)command];

    /// <summary>
    /// After the header come the server id, a single zero byte, the game port, the query port and
    /// five strings. Then come the current and maximum players, the ping and two zero bytes.
    /// </summary>
    static byte[] PingReply(uint ping) =>
    [
        .. Header(Unreal.Command.PING), .. BitConverter.GetBytes(0u), 0, .. BitConverter.GetBytes(10480u), .. BitConverter.GetBytes(0u),
        .. Str("Rose's Server"), .. Str("Fairfax Residence"), .. Str("VIP Escort"), .. Str("1.1"), .. Str("SWAT4"),
        .. BitConverter.GetBytes(3u), .. BitConverter.GetBytes(12u), .. BitConverter.GetBytes(ping), 0, 0,
    ];

    [Fact]
    public void UnrealPingReplyIsParsedAndAZeroPingTakesTheElapsedTime()
    {
        byte[] request = null;
        using var server = new LoopbackResponder(received =>
        {
            request = received;
            // Delaying the reply by 60 ms makes the round trip measurable. A zero ping in the
            // reply is replaced by the elapsed time, so Ping must be at least 60; the upper bound
            // of 1000 is AQuery's wait.
            Thread.Sleep(60);
            return PingReply(0);
        });

        var info = new Unreal("127.0.0.1", server.Port).Query();

        Assert.Equal(Header(Unreal.Command.PING), request);
        Assert.Equal("Rose's Server", info["ServerName"]);
        Assert.Equal("Fairfax Residence", info["MapName"]);
        Assert.Equal("VIP Escort", info["GameType"]);
        Assert.Equal("1.1", info["GameVersion"]);
        Assert.Equal("SWAT4", info["ModName"]);
        Assert.Equal("10480", info["Port"]);
        Assert.Equal("3", info["CurrentPlayers"]);
        Assert.Equal("12", info["MaxPlayers"]);
        Assert.InRange(int.Parse(info["Ping"]), 60, 1000);
    }

    [Fact]
    public void UnrealRulesReplyGivesItsPairs()
    {
        using var server = new LoopbackResponder(_ => [.. Header(Unreal.Command.RULES), .. Str("AdminName"), .. Str("Rose"), .. Str("TimeLimit"), .. Str("900")]);

        var rules = new Unreal("127.0.0.1", server.Port, Unreal.Command.RULES).Query();

        Assert.Equal(new Dictionary<string, string> { ["AdminName"] = "Rose", ["TimeLimit"] = "900" }, rules);
    }

    [Fact]
    public void UnrealSmallPingReplyGivesAnEmptyAnswer()
    {
        using var server = new LoopbackResponder(_ => [.. Header(Unreal.Command.SMALL_PING), (byte)'P']);

        // A SMALL_PING reply carries no fields, so the answer is an empty dictionary, not null.
        Assert.Empty(new Unreal("127.0.0.1", server.Port, Unreal.Command.SMALL_PING).Query());
    }

    [Fact]
    public void NoReplyAndAMalformedReplyGiveNull()
    {
        using var silent = new LoopbackResponder(_ => null);
        // Header 5, id 4, zero byte 1 and two ports of 4 each bring the offset to 18, so cutting
        // at 20 stops inside the server name. The read runs past the end, which AQuery turns into
        // null.
        using var truncated = new LoopbackResponder(_ => PingReply(5)[..20]);
        // Only the first byte changes, from 0x81 to 0x80, so the header check must reject the
        // reply.
        using var wrongHeader = new LoopbackResponder(_ => [0x80, .. PingReply(5)[1..]]);

        Assert.Null(new Unreal("127.0.0.1", silent.Port).Query());
        Assert.Null(new Unreal("127.0.0.1", truncated.Port).Query());
        Assert.Null(new Unreal("127.0.0.1", wrongHeader.Port).Query());
    }

    [Fact]
    public void ServerQueryReadsTheGameSpy2InfoAtTheQueryPort()
    {
        byte[] request = null;
        using var gamespy = new LoopbackResponder(received =>
        {
            request = received;
            return [0x00, .. received[3..7], .. Encoding.UTF8.GetBytes("hostname\0Rose's Server\0numplayers\03\0maxplayers\012\0\0")];
        });

        // The game port is one below the responder's port and the query port is -1, so
        // Server.Query must reach the GameSpy port as the game port plus one.
        var server = new Server(1, "127.0.0.1", gamespy.Port - 1, -1, null, null, null, null, null, null, 0, 0, 0, null, null);

        var info = server.Query();
        // Info only: FE FD 00, the request id, FF 00 00.
        Assert.Equal(new byte[] { 0xFE, 0xFD, 0x00, 0xFF, 0x00, 0x00 }, request![..3].Concat(request[7..]));
        Assert.Equal("Rose's Server", info["hostname"]);
        Assert.Equal("3", info["numplayers"]);
        Assert.Equal("12", info["maxplayers"]);
        // With both ports set to -1, the result is null.
        Assert.Null(new Server(1, "127.0.0.1", -1, -1, null, null, null, null, null, null, 0, 0, 0, null, null).Query());
    }

    [Fact]
    public void FilterTextOfFieldsAndOperators()
    {
        Assert.Equal("mapname", Field.MAP_NAME.Value());
        Assert.Equal("statsenabled", Field.STATS_ENABLED.Value());
        Assert.Equal("!=", Operator.NOT_EQUAL.Value());
        // A value outside the enum throws ArgumentException instead of producing text.
        Assert.Throws<ArgumentException>(() => ((Field)99).Value());
        Assert.Throws<ArgumentException>(() => ((Operator)99).Value());
    }
}
