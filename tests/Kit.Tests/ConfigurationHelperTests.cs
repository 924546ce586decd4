/*
 * Checks how the configuration helper reads an in-memory configuration, with and without a section
 * prefix. One test covers successful reads of connection strings, plain values, sections and bound
 * objects; the other covers which missing or blank keys throw and which fall back to a default.
 */
using Kit.Helpers;
using Microsoft.Extensions.Configuration;

namespace Kit.Tests;

public class ConfigurationHelperTests
{
    private class Smtp
    {
        public string Host { get; set; } = "";
        public int Port { get; set; }
    }

    /// <summary>
    /// The Blank key holds an empty value rather than being absent, which lets the second test tell
    /// blank from missing.
    /// </summary>
    private static IConfiguration Config() => new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
    {
        ["ConnectionStrings:Shop:Main"] = "Data Source=shop.db",
        ["Shop:Title"] = "Store",
        ["Shop:Blank"] = "",
        ["Shop:Smtp:Host"] = "127.0.0.1",
        ["Shop:Smtp:Port"] = "2525",
    }).Build();

    [Fact]
    public void ReadsPrefixedValuesSectionsAndBoundObjects()
    {
        // With the prefix Shop, Title is looked up as Shop:Title and the connection string Main as
        // ConnectionStrings:Shop:Main.
        var helper = new ConfigurationHelper(Config(), "Shop");

        Assert.Equal("Data Source=shop.db", helper.GetConnectionString("Main"));
        Assert.Equal("Store", helper.GetAppSettingValue("Title"));
        Assert.Equal("127.0.0.1", helper.GetSection("Smtp")["Host"]);
        var smtp = helper.Get<Smtp>("Smtp");
        Assert.Equal(("127.0.0.1", 2525), (smtp.Host, smtp.Port));
        // Without a prefix the full key path has to be given.
        Assert.Equal("Store", new ConfigurationHelper(Config()).GetAppSettingValue("Shop:Title"));
    }

    [Fact]
    public void RequiredReadsThrowAndOptionalReadsFallBack()
    {
        var helper = new ConfigurationHelper(Config(), "Shop");

        Assert.Throws<ArgumentNullException>(() => helper.GetConnectionString("Other"));
        Assert.Null(helper.GetConnectionString("Other", required: false));
        // The exception message names the full prefixed key.
        var missing = Assert.Throws<Exception>(() => helper.GetAppSettingValue("Missing"));
        Assert.Contains("Shop:Missing", missing.Message);
        // A blank value counts as missing when required, even with a default; when optional, the
        // blank comes back as is and the default applies only to an absent key.
        Assert.Throws<Exception>(() => helper.GetAppSettingValue("Blank", required: true, defaultValue: "x"));
        Assert.Equal("", helper.GetAppSettingValue("Blank", required: false, defaultValue: "x"));
        Assert.Equal("x", helper.GetAppSettingValue("Missing", required: false, defaultValue: "x"));
        Assert.Equal("", helper.GetAppSettingValue("Missing", required: false));
        // A missing required section throws InvalidOperationException; an optional one returns a
        // section whose Exists() is false.
        Assert.Throws<InvalidOperationException>(() => helper.GetSection("None"));
        Assert.False(helper.GetSection("None", required: false).Exists());
    }
}
