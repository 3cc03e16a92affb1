/*
 * Maps Field and Operator enum values to text tokens and comparison symbols, and defines Player
 * and Server as get-only records that are filled entirely through their constructors. A Server can
 * also fetch live key/value info on demand. It does this by sending a GameSpy2 info request from
 * the OpenGSQ library to its IP and query port.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OpenGSQ;
using SWAT4Lib.Query;

namespace SWAT4Lib.MasterServerData {
  public enum Field {
    GAME_NAME,
    GAME_TYPE,
    GAME_VARIANT,
    GAME_VER,
    HOST_NAME,
    HOST_PORT,
    MAP_NAME,
    NUM_PLAYERS,
    MAX_PLAYERS,
    PASSWORD,
    STATS_ENABLED
  }

  public enum Operator {
    EQUAL,
    NOT_EQUAL,
    LESS_THAN,
    GREATER_THAN
  }

  public static class EnumExtensions {
    /// <summary>
    /// Each Field maps to its lowercase name without underscores, so GAME_VER yields "gamever". An
    /// integer cast to Field that is outside the declared members reaches default and throws
    /// ArgumentException.
    /// </summary>
    public static string Value(this Field field) {
      switch (field) {
        case Field.GAME_NAME:
          return "gamename";
        case Field.GAME_TYPE:
          return "gametype";
        case Field.GAME_VARIANT:
          return "gamevariant";
        case Field.GAME_VER:
          return "gamever";
        case Field.HOST_NAME:
          return "hostname";
        case Field.HOST_PORT:
          return "hostport";
        case Field.MAP_NAME:
          return "mapname";
        case Field.NUM_PLAYERS:
          return "numplayers";
        case Field.MAX_PLAYERS:
          return "maxplayers";
        case Field.PASSWORD:
          return "password";
        case Field.STATS_ENABLED:
          return "statsenabled";
        default:
          throw new ArgumentException();
      }
    }

    /// <summary>
    /// Same rule as the Field overload: the four operators map to symbol strings, and any
    /// undeclared value throws ArgumentException.
    /// </summary>
    public static string Value(this Operator op) {
      switch (op) {
        case Operator.EQUAL:
          return "=";
        case Operator.NOT_EQUAL:
          return "!=";
        case Operator.LESS_THAN:
          return "<";
        case Operator.GREATER_THAN:
          return ">";
        default:
          throw new ArgumentException();
      }
    }
  }

  public class Player {
    public int Num { get; }
    public int ID { get; }
    public string Name { get; }
    public int Ping { get; }
    public int Score { get; }
    public int StatsID { get; }
    public ReadOnlyDictionary<string, string> Info { get; }

    public Player(int num, int id, string name, int ping, int score, int statsID, Dictionary<string, string> info) {
      Num = num;
      ID = id;
      Name = name;
      Ping = ping;
      Score = score;
      StatsID = statsID;
      // Info is exposed read-only, so callers cannot add or remove entries through Player.
      // Server.Info, by contrast, is the dictionary that was passed in.
      Info = new ReadOnlyDictionary<string, string>(info);
    }
  }

  public class Server {
    public int ID { get; }
    public string IP { get; }
    public int Port { get; }
    public int QueryPort { get; }
    public string Name { get; }
    public string Map { get; }
    public string Variant { get; }
    public string Type { get; }
    public string Version { get; }
    public string Mod { get; }
    public int CurrentPlayers { get; }
    public int MaxPlayers { get; }
    public int Ping { get; }
    public Dictionary<string, string> Info { get; }
    public Player[] Players { get; }

    public Server(int id, string ip, int port, int queryPort, string name, string map, string variant, string type,
                  string version, string mod, int currentPlayers, int maxPlayers, int ping, Dictionary<string, string> info, Player[] players) {
      ID = id;
      IP = ip;
      Port = port;
      // -1 marks an unknown port. When only the query port is unknown, it is taken as the game
      // port plus one, so port 10480 with queryPort -1 gives 10481. Port -1 leaves QueryPort at
      // -1.
      QueryPort = queryPort == -1 && port != -1 ? port + 1 : queryPort;
      Name = name;
      Map = map;
      Variant = variant;
      Type = type;
      Version = version;
      Mod = mod;
      CurrentPlayers = currentPlayers;
      MaxPlayers = maxPlayers;
      Ping = ping;
      Info = info;
      Players = players;
    }

    public override string ToString() {
      return $"Server(ID={ID}, IP={IP}, Port={Port}, QueryPort={QueryPort}, Name={Name}, Map={Map}, Variant={Variant}, Type={Type}, Version={Version}, Mod={Mod}, CurrentPlayers={CurrentPlayers}, MaxPlayers={MaxPlayers}, Ping={Ping}, Info={Info}, Players={Players})";
    }

    /// <summary>
    /// Returns null without any network request when no query port could be derived. Otherwise each
    /// call makes a fresh status request and returns only its Info section.
    /// </summary>
    public Dictionary<string, string> Query() {
      if (QueryPort == -1) {
        return null;
      }

      return new GameSpy2(IP, QueryPort).GetStatus(GameSpy2.Request.Info).Info;
    }
  }
}
