// Queries one server with the library: the Unreal PING and RULES answers and Server.Query().
// dotnet run examples/Example.cs -- <host> <unreal port> <gamespy 2 port>
#:project ../src/SWAT4Lib/SWAT4Lib.csproj
using SWAT4Lib.MasterServerData;
using SWAT4Lib.Query;

string host = args.Length > 0 ? args[0] : "127.0.0.1";
int unrealPort = args.Length > 1 ? int.Parse(args[1]) : 10482;
int queryPort = args.Length > 2 ? int.Parse(args[2]) : 10481;

void Print(string title, Dictionary<string, string> answer) {
  Console.WriteLine(title + (answer == null ? ": no answer" : ":"));
  foreach (var pair in answer ?? new Dictionary<string, string>()) {
    Console.WriteLine($"  {pair.Key} = {pair.Value}");
  }
}

Print("Unreal PING", new Unreal(host, unrealPort, Unreal.Command.PING).Query());
Print("Unreal RULES", new Unreal(host, unrealPort, Unreal.Command.RULES).Query());
var server = new Server(0, host, -1, queryPort, null, null, null, null, null, null, 0, 0, 0, null, null);
Print("Server.Query (GameSpy 2)", server.Query());
