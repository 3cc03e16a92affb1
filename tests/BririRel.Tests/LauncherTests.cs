/*
 * Runs the launcher's install-folder reading and its Tools actions against a temporary install
 * tree, and runs the GameSpy 2 status query against a loopback responder. InstallTree is an xUnit
 * class fixture, so one tree is built before the tests of LauncherTests, shared by all of them and
 * deleted by Dispose afterwards. Files a test writes into the tree stay there unless that test
 * removes them, as ToggleAntics and Launched do. The tests therefore use separate files or restore
 * what they change.
 */
using System.Net.Sockets;
using System.Text;
using BririRel.Model;
using OpenGSQ;

namespace BririRel.Tests;

/// <summary>
/// An install tree as the launcher finds it: Content, ContentExpansion (tss), a mod without its
/// own exe, and a folder without Version.ini.
/// </summary>
public sealed class InstallTree : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory makes a uniquely named folder with the "swat4-" prefix, so separate
    /// runs never share a tree.
    /// </summary>
    public readonly string Root = Directory.CreateTempSubdirectory("swat4-").FullName;

    public InstallTree()
    {
        // Content has both PublicVersion and ChangeNumber, and the first test expects "1.1", so
        // PublicVersion wins when it is present.
        Write("Content/System/Version.ini", "[Version]\nModName=\"SWAT 4 \"\nPublicVersion=1.1\nChangeNumber=900\n");
        Write("Content/System/Swat4.int", "");
        // The stand-in for the game writes what it was started with into launch.txt.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Swat4.exe"), Path.Combine(Root, "Content/System/Swat4.exe"));
        // The mode rwxr-xr-x lets Process.Start run the copied exe on Unix.
        File.SetUnixFileMode(Path.Combine(Root, "Content/System/Swat4.exe"), (UnixFileMode)0b111_101_101);
        Write("ContentExpansion/System/Version.ini", "[Version]\nModName=\"SWAT 4X\"\nPublicVersion=1.0\n");
        Write("ContentExpansion/System/Swat4X.int", "");
        // This Swat4X.exe is empty: the tests only compare its path and never start it.
        Write("ContentExpansion/System/Swat4X.exe", "");
        // MyMod has neither an exe nor a PublicVersion, so it exercises both fallbacks: the exe
        // borrowed from Content and ChangeNumber used as the version.
        Write("MyMod/System/Version.ini", "[Version]\nModName=\"My Mod\"\nChangeNumber=7\n");
        Write("MyMod/System/Swat4.int", "");
        // Broken has a System folder but no Version.ini, and reading it must throw
        // FileNotFoundException.
        Directory.CreateDirectory(Path.Combine(Root, "Broken/System"));
    }

    /// <summary>
    /// The path is relative to Root, and missing folders are created. An existing file is
    /// overwritten, so a test can replace an ini the fixture already holds. The full path is
    /// returned.
    /// </summary>
    public string Write(string path, string text)
    {
        path = Path.Combine(Root, path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Each call builds a new InstallDir, which reads the folder as it stands at that moment;
    /// Broken shows that this read happens in the constructor.
    /// </summary>
    internal InstallDir Dir(string name) => new(Path.Combine(Root, name));

    /// <summary>
    /// The delete is recursive, so everything the tests wrote is removed with the tree.
    /// </summary>
    public void Dispose() => Directory.Delete(Root, true);
}

/// <summary>
/// xUnit passes the shared InstallTree to the primary constructor.
/// </summary>
public class LauncherTests(InstallTree tree) : IClassFixture<InstallTree>
{
    [Fact]
    public void InstallDirReadsEachKindOfFolder()
    {
        var content = tree.Dir("Content");
        // ModName is written quoted with a trailing space, and the expected name has both the
        // quotes and the space removed.
        Assert.Equal(("SWAT 4", "1.1", false), (content.name, content.version, content.tss));
        Assert.Equal(Path.Combine(tree.Root, "Content", "System", "Swat4.exe"), content.exe);

        var expansion = tree.Dir("ContentExpansion");
        Assert.Equal(("SWAT 4X", "1.0", true), (expansion.name, expansion.version, expansion.tss));
        Assert.Equal(Path.Combine(tree.Root, "ContentExpansion", "System", "Swat4X.exe"), expansion.exe);

        // No exe of its own: the sibling Content exe; no PublicVersion: the ChangeNumber.
        var mod = tree.Dir("MyMod");
        Assert.Equal(("My Mod", "7"), (mod.name, mod.version));
        Assert.Equal(content.exe, mod.exe);

        Assert.Throws<FileNotFoundException>(() => tree.Dir("Broken"));
    }

    [Fact]
    public void ToggleAutoDownloadFlipsTheValueAndKeepsEveryOtherLine()
    {
        // The repeated ServerPackages and Paths keys, the blank line and MaxClientRate after
        // AllowDownloads all check that only one line is rewritten.
        var lines = new[] { "[Engine.GameEngine]", "ServerPackages=Core", "ServerPackages=Engine", "", "[IpDrv.TcpNetDriver]", "AllowDownloads=False", "MaxClientRate=15000", "[Core.System]", "Paths=../System/*.u", "Paths=../Maps/*.s4m" };
        // The lines are joined with CRLF. ReadAllLines splits on either line ending, so the
        // comparisons below hold whatever ending WriteAllLines writes.
        string ini = tree.Write("ContentExpansion/System/Swat4X.ini", string.Join("\r\n", lines));
        var expansion = tree.Dir("ContentExpansion");

        Tools.ToggleAutoDownload(expansion);
        Assert.Equal("True", new SwatIniFile(ini)["IpDrv.TcpNetDriver"]["AllowDownloads"]);
        // Only AllowDownloads contains "=False", so this Replace yields exactly the expected file.
        Assert.Equal(lines.Select(line => line.Replace("=False", "=True")), File.ReadAllLines(ini));

        // A second toggle must bring back the original lines.
        Tools.ToggleAutoDownload(expansion);
        Assert.Equal("False", new SwatIniFile(ini)["IpDrv.TcpNetDriver"]["AllowDownloads"]);
        Assert.Equal(lines, File.ReadAllLines(ini));
    }

    [Fact]
    public void ToggleAutoDownloadAddsTheKeyAndTheSectionWhenMissing()
    {
        // The section exists but lacks the key, so the key is inserted right after the section
        // header, before MaxClientRate.
        string noKey = tree.Write("MyMod/System/Swat4.ini", "[IpDrv.TcpNetDriver]\nMaxClientRate=15000\n[Core.System]\nPaths=../System/*.u\n");
        Tools.ToggleAutoDownload(tree.Dir("MyMod"));
        Assert.Equal(["[IpDrv.TcpNetDriver]", "AllowDownloads=True", "MaxClientRate=15000", "[Core.System]", "Paths=../System/*.u"], File.ReadAllLines(noKey));

        // A mod whose System folder has no Swat4.ini yet reads as unchecked.
        string noFile = Path.Combine(tree.Root, "Content/System/Swat4.ini");
        Assert.Null(new SwatIniFile(noFile)["IpDrv.TcpNetDriver"]["AllowDownloads"]);
        // Null is not "True", so the toggle writes True into a new file that holds only the
        // section header and the key.
        Tools.ToggleAutoDownload(tree.Dir("Content"));
        Assert.Equal(["[IpDrv.TcpNetDriver]", "AllowDownloads=True"], File.ReadAllLines(noFile));
    }

    [Fact]
    public void ToggleAnticsWritesThePackageThenDeletesIt()
    {
        var mod = tree.Dir("MyMod");
        string package = Path.Combine(mod.directory, "System", "antics_v1.u");

        // The package is absent at first, so the first toggle writes the embedded resource byte
        // for byte.
        Tools.ToggleAntics(mod);
        Assert.Equal(Properties.Resources.antics_v1, File.ReadAllBytes(package));

        Tools.ToggleAntics(mod);
        Assert.False(File.Exists(package));
    }

    /// <summary>
    /// Polls up to 100 times, 100 ms apart, until launch.txt holds its closing directory line. If
    /// the file never appears, ReadAllLines throws. The file is then deleted so the next launch in
    /// the same folder is read fresh.
    /// </summary>
    static string[] Launched(string systemFolder)
    {
        string file = Path.Combine(systemFolder, "launch.txt");
        for (int wait = 0; wait < 100 && !(File.Exists(file) && File.ReadAllText(file).Contains("directory: ")); wait++)
            Thread.Sleep(100);
        string[] lines = File.ReadAllLines(file);
        File.Delete(file);
        return lines;
    }

    [Fact]
    public void LaunchGameStartsTheExeWithOneUrl()
    {
        string system = Path.Combine(tree.Root, "Content", "System");

        // Content's exe sits in its own System folder, so no ?Mod= part is added. The space in the
        // nickname stays inside the single argument.
        Tools.LaunchGame(tree.Dir("Content"), "127.0.0.1:10480", "secret", "Rose Smith");
        Assert.Equal(["argument: 127.0.0.1:10480?Name=Rose Smith?Password=secret", "directory: " + system], Launched(system));

        // Blank values are left out; the exe borrowed from Content needs the mod named.
        Tools.LaunchGame(tree.Dir("MyMod"), null, null, "Rose");
        // MyMod runs Content's exe, so the working directory and launch.txt are in Content/System.
        Assert.Equal(["argument: ?Name=Rose?Mod=My Mod", "directory: " + system], Launched(system));
    }

    [Fact]
    public void GameSpy2StatusGivesInfoPlayersAndTeams()
    {
        // The reply is a zero byte, the echoed request id (bytes 3 to 6), then zero-ended info
        // pairs closed by an empty key. Next come a player section and a team section; each opens
        // with a zero byte and a count byte, lists field names up to an empty name, then lists the
        // values row by row.
        using var server = new LoopbackResponder(request => [0x00, .. request[3..7], .. Encoding.UTF8.GetBytes(
            "hostname\0Rose's Server\0numplayers\02\0maxplayers\02\0\0" +
            "\0\u0002player_\0score_\0\0Rose \0" + "10\0Lily\05\0" +
            "\0\u0002team_t\0score_t\0\0SWAT\010\0Suspects\05\0")]);

        var status = new GameSpy2("127.0.0.1", server.Port).GetStatus();

        Assert.Equal(("2", "2"), (status.Info["numplayers"], status.Info["maxplayers"]));
        // The trailing space in a player name and the trailing "_" or "_t" in field names are
        // expected to be dropped.
        Assert.Equal(["Rose", "Lily"], status.Players.Select(player => player["player"]));
        Assert.Equal(["10", "5"], status.Players.Select(player => player["score"]));
        Assert.Equal(["SWAT", "Suspects"], status.Teams.Select(team => team["team"]));
    }

    [Fact]
    public void GameSpy2ServerThatNeverAnswersThrowsSocketException()
    {
        using var server = new LoopbackResponder(_ => null);

        // The responder never answers, and GetStatus must let the SocketException out instead of
        // returning null; ThrowsAny also accepts subclasses.
        Assert.ThrowsAny<SocketException>(() => new GameSpy2("127.0.0.1", server.Port, 300).GetStatus(GameSpy2.Request.Info));
    }
}
