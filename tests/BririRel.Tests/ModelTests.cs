/*
 * Deserializes inline JSON with Newtonsoft.Json into the News and Servers models, so no network is
 * involved. It checks the latest news item and its posted time, the placeholder returned when
 * there is no news, the numeric player sort key, and the ordering of custom servers.
 */
using BririRel.Model;
using Newtonsoft.Json;

namespace BririRel.Tests;

public class ModelTests
{
    /// <summary>
    /// Builds one news item keyed by its id, with the date written as day.month.year and a 24-hour
    /// time.
    /// </summary>
    static string NewsItem(int id, string name, string date, string time) =>
        $"\"{id}\":{{\"id\":{id},\"name\":\"{name}\",\"description\":\"...\",\"posted_date\":\"{date}\",\"posted_time\":\"{time}\",\"author\":{{\"username\":\"Rose\",\"profile_url\":\"\"}}}}";

    [Fact]
    public void LatestNewsIsTheHighestKeyAndPostedIsUtc()
    {
        var news = JsonConvert.DeserializeObject<News>("{\"status\":\"ok\",\"total_items\":2,\"items\":{" +
            NewsItem(1, "Older", "01.12.2020", "08:00:00") + "," + NewsItem(2, "Newest", "24.12.2020", "18:30:05") + "}}");

        var latest = news.GetLatest();

        Assert.Equal("Newest", latest.Title);
        // The posted date and time are read as UTC, so Posted converted to UTC must equal those
        // exact values.
        Assert.Equal(new DateTime(2020, 12, 24, 18, 30, 5, DateTimeKind.Utc), latest.Posted.ToUniversalTime());
    }

    [Fact]
    public void NoNewsGivesThePlaceholderThatKeepsTheBannerHidden()
    {
        // With an empty items object, GetLatest still returns an item rather than null.
        var latest = JsonConvert.DeserializeObject<News>("{\"status\":\"ok\",\"total_items\":0,\"items\":{}}").GetLatest();

        // The banner shows only when seenNews (-1 at first) is below the latest id.
        Assert.False(-1 < latest.id);
        // The placeholder's Posted is DateTime.MinValue, and ToUniversalTime leaves MinValue
        // unchanged.
        Assert.Equal(DateTime.MinValue, latest.Posted.ToUniversalTime());
    }

    [Fact]
    public void SortPlayersOrdersServersByPlayerCount()
    {
        string Server(string name, int players) =>
            $"{{\"name_clean\":\"{name}\",\"address\":\"127.0.0.1:10480\",\"status\":{{\"player_num\":{players},\"player_max\":16}}}}";
        var servers = JsonConvert.DeserializeObject<Servers>("{\"servers\":[" + Server("Ten", 10) + "," + Server("Nine", 9) + "," + Server("Two", 2) + "]}").servers;

        // Ordinal comparison of the plain count puts "10" before "2" and "9". SortPlayers must
        // instead order the servers 2, 9, 10.
        Assert.Equal(["Two", "Nine", "Ten"], servers.OrderBy(server => server.SortPlayers, StringComparer.Ordinal).Select(server => server.Name));
        Assert.Equal(["Ten", "Two", "Nine"], servers.OrderBy(server => server.Players, StringComparer.Ordinal).Select(server => server.Name));
    }

    [Fact]
    public void CustomServersOrderByNameThenAddress()
    {
        var servers = new List<CustomServer> { new("b", "1.1.1.1"), new("a", "2.2.2.2"), new("a", "1.1.1.1") };

        servers.Sort((x, y) => x.CompareTo((object)y));

        Assert.Equal(["a (1.1.1.1)", "a (2.2.2.2)", "b (1.1.1.1)"], servers.Select(server => server.ToString()));
        // Comparing with anything that is not a CustomServer throws ArgumentException.
        Assert.Throws<ArgumentException>(() => servers[0].CompareTo("a"));
    }
}
