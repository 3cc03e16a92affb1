// Stand-in for a SWAT 4 game server, so that the query library can run without the game.
// It is no game server: on 127.0.0.1 it answers Unreal PING and RULES queries on one UDP port and
// GameSpy 2 info queries on another, with the values given on its command line.
//
// dotnet run stubs/Swat4ServerStandIn.cs -- --unreal-port 10482 --gamespy-port 10481
//     --name "My Server" --map "A-Bomb Nightclub" --type "Barricaded Suspects" --version 1.1
//     --mod SWAT4 --port 10480 --players 3 --max 10 --password 0 --rule AdminName=Rose ...
#:property Nullable=disable
using System.Net;
using System.Net.Sockets;
using System.Text;

var options = new Dictionary<string, string>();
var rules = new List<KeyValuePair<string, string>>();
for (int i = 0; i + 1 < args.Length; i += 2) {
  string name = args[i].TrimStart('-');
  if (name == "rule") {
    string[] rule = args[i + 1].Split('=', 2);
    rules.Add(new(rule[0], rule.Length == 2 ? rule[1] : ""));
  } else {
    options[name] = args[i + 1];
  }
}
string Option(string name, string fallback) => options.TryGetValue(name, out string value) ? value : fallback;

int unrealPort = int.Parse(Option("unreal-port", "10482"));
int gamespyPort = int.Parse(Option("gamespy-port", "10481"));
string serverName = Option("name", "SWAT 4 Server"), map = Option("map", "A-Bomb Nightclub");
string type = Option("type", "Barricaded Suspects"), version = Option("version", "1.1"), mod = Option("mod", "SWAT4");
int port = int.Parse(Option("port", "10480")), players = int.Parse(Option("players", "0")), max = int.Parse(Option("max", "10"));

// Unreal strings: a compact-index length that counts the closing zero byte, then Latin-1 bytes.
void WriteCompactIndex(BinaryWriter writer, int value) {
  int rest = Math.Abs(value);
  writer.Write((byte) ((value < 0 ? 0x80 : 0) | (rest > 0x3F ? 0x40 : 0) | (rest & 0x3F)));
  for (rest >>= 6; rest > 0; rest >>= 7) {
    writer.Write((byte) ((rest > 0x7F ? 0x80 : 0) | (rest & 0x7F)));
  }
}
void WriteString(BinaryWriter writer, string text) {
  byte[] bytes = Encoding.Latin1.GetBytes(text + "\0");
  WriteCompactIndex(writer, bytes.Length);
  writer.Write(bytes);
}

byte[] UnrealReply(byte[] request) {
  // A request is 0x81 as four little-endian bytes, then the command: 0 PING, 1 RULES.
  if (request.Length != 5 || BitConverter.ToUInt32(request, 0) != 0x81 || request[4] > 1) {
    return null;
  }
  var stream = new MemoryStream();
  var writer = new BinaryWriter(stream);
  writer.Write(0x81u);
  writer.Write(request[4]);
  if (request[4] == 0) {
    writer.Write(0u);                      // server id
    WriteString(writer, "");               // ip
    writer.Write((uint) port);
    writer.Write(0u);                      // query port
    foreach (string text in new[] { serverName, map, type, version, mod }) {
      WriteString(writer, text);
    }
    writer.Write((uint) players);
    writer.Write((uint) max);
    writer.Write(0u);                      // ping: 0 lets the client measure it
    writer.Write((ushort) 0);
  } else {
    foreach (var rule in rules) {
      WriteString(writer, rule.Key);
      WriteString(writer, rule.Value);
    }
  }
  return stream.ToArray();
}

byte[] GameSpyReply(byte[] request) {
  // FE FD 00, a four-byte id that the reply echoes, then FF when the info section is asked for.
  if (request.Length < 8 || request[0] != 0xFE || request[1] != 0xFD || request[7] != 0xFF) {
    return null;
  }
  var info = new Dictionary<string, string> {
    ["hostname"] = serverName, ["gamename"] = mod, ["gamever"] = version, ["hostport"] = port.ToString(),
    ["mapname"] = map, ["gametype"] = type, ["numplayers"] = players.ToString(), ["maxplayers"] = max.ToString(),
    ["password"] = Option("password", "0"),
  };
  var reply = new List<byte> { 0x00 };
  reply.AddRange(request[3..7]);
  foreach (var pair in info) {
    reply.AddRange(Encoding.UTF8.GetBytes(pair.Key + "\0" + pair.Value + "\0"));
  }
  reply.Add(0x00);
  return reply.ToArray();
}

async Task Serve(int listenPort, Func<byte[], byte[]> answer) {
  using var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, listenPort));
  while (true) {
    var received = await socket.ReceiveAsync();
    byte[] reply = answer(received.Buffer);
    if (reply != null) {
      await socket.SendAsync(reply, reply.Length, received.RemoteEndPoint);
    }
  }
}

Console.WriteLine($"Unreal queries on 127.0.0.1:{unrealPort}, GameSpy 2 queries on 127.0.0.1:{gamespyPort}");
await Task.WhenAll(Serve(unrealPort, UnrealReply), Serve(gamespyPort, GameSpyReply));
