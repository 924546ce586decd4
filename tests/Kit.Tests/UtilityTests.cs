/*
 * Exercises the utility extensions one area per test: argument guards, collection, stream and date
 * helpers, Russian date formats, JSON and AES round trips, tree building, exception text, item
 * change logs, constant collectors, hierarchical ids, IdTitle and paging. Each test builds its own
 * small input and asserts exact outputs, so the expected values serve as worked examples of each
 * helper. The only shared pieces are the private Item and Colors fixtures.
 */
using System.ComponentModel;
using System.Security.Cryptography;
using Kit.Helpers;
using Kit.Helpers.Extension.Entities;
using Kit.Helpers.Repository.Paging;

namespace Kit.Tests;

public class UtilityTests
{
    /// <summary>
    /// Fixture for the tree and JSON tests. In the tree test ParentId 0 marks a root, and in the
    /// JSON test lower-case names still bind to these properties.
    /// </summary>
    private class Item
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; } = "";
        public Item? Parent { get; set; }
    }

    /// <summary>
    /// Fixture for GetConstantsWithDescriptions. Only Red and Green are expected back, so a const
    /// without a Description and a static readonly field with one are both left out.
    /// </summary>
    private static class Colors
    {
        [Description("Красный")] public const string Red = "r";
        [Description("Зелёный")] public const string Green = "g";
        public const string NoDescription = "n";
        [Description("ignored")] public static readonly string ReadOnly = "ro";
    }

    [Fact]
    public void GuardsThrowTheirOwnExceptionTypes()
    {
        // The plain null check throws ArgumentNullException, but passing a message switches it to
        // ArgumentException. A whitespace-only string counts as empty.
        Assert.Throws<ArgumentNullException>(() => Check.ArgumentIsNotNull(null!, "arg"));
        Assert.Throws<ArgumentException>(() => Check.ArgumentIsNotNull(null!, "arg", "message"));
        Assert.Throws<ArgumentNullException>(() => Check.ArgumentIsNotNullOrEmpty("  ", "arg"));
        Check.IsTrue(true, "fine");
        Assert.ThrowsAny<Exception>(() => Check.IsTrue(false, "broken"));
        Assert.ThrowsAny<Exception>(() => Check.IsNotEmpty(Guid.Empty, "empty"));
        Assert.ThrowsAny<Exception>(() => Check.IsNotNullOrEmpty(new List<int>(), "empty"));
    }

    [Fact]
    public void CollectionsAndDates()
    {
        var dictionary = new Dictionary<string, int> { ["a"] = 1 };
        Assert.Equal(1, dictionary.GetByKey("a"));
        Assert.Equal(7, dictionary.GetByKey("b", 7));
        Assert.Equal("1, 2, 3", new[] { 1, 2, 3 }.Join(", "));
        // Ten items in pages of three give 3, 3 and 3, then a last page of 1.
        Assert.Equal(new[] { 3, 3, 3, 1 }, Enumerable.Range(0, 10).GetPages(3).Select(p => p.Count()));
        // IsNullOrEmpty is an extension method, so it can be called on a null reference and
        // returns true.
        Assert.True(((List<int>?)null)!.IsNullOrEmpty());
        var source = new List<int> { 1 };
        // AddToNewList returns a new list holding the extra item and leaves source as it was.
        Assert.Equal(new[] { 1, 2 }, source.AddToNewList(2));
        Assert.Equal(new[] { 1 }, source);
        Assert.Equal(("март", "марта"), (3.ToMonthName(), 3.ToMonthNamea()));
        // Month numbers run from 1 to 12, so 13 throws.
        Assert.Throws<ArgumentOutOfRangeException>(() => 13.ToMonthName());
        // The lower bound counts as in range: 5 is within 5..6.
        Assert.True(5.InRange(5, 6));
        // Select on an int maps 0 to n-1, so 3 gives the squares of 0, 1 and 2.
        Assert.Equal(new[] { 0, 1, 4 }, 3.Select(i => i * i));
        Assert.Equal(("true", "false"), (true.ToJsString(), false.ToJsString()));

        var stream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("abc"));
        // The hash comes back as lowercase hex, and the stream is left at position 0. That is why
        // ReadFromStream afterwards still yields all three bytes.
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", stream.ComputeHash<SHA256>());
        Assert.Equal(0, stream.Position);
        Assert.Equal("abc"u8.ToArray(), stream.ReadFromStream());

        // One second after the Unix epoch in UTC is 1000 milliseconds.
        Assert.Equal(1000, new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc).ToJavaScriptMilliseconds());
        Assert.Equal(new DateTime(2026, 3, 4), new DateTime(2026, 3, 4, 15, 30, 0).GetClearTime());
        // Wednesday 18 December 2024 falls in week 51, starting Monday the 16th. EndDate is the
        // following Monday, seven days after StartDate.
        var week = new DateTime(2024, 12, 18).GetInfoWeek();
        Assert.Equal((51, new DateTime(2024, 12, 16), new DateTime(2024, 12, 23)), (week.NumberOfYear, week.StartDate, week.EndDate));
    }

    [Fact]
    public void RussianTimesUseTheTwentyFourHourClock()
    {
        // The hour 21 stays 21 rather than 9, and dates are written day.month.year.
        var evening = new DateTime(2025, 3, 12, 21, 5, 7);
        Assert.Equal(("12.03.2025 21:05", "21:05:07", "12.03.2025 21:05:07"), (evening.ToStringDateTimeRus(), evening.ToStringTimeRus(), evening.ToStringDMYHMS()));
    }

    [Fact]
    public void WeekDatesHoldTheValueInAYearNotStartingOnMonday()
    {
        // 12 March 2025 is in week 10, from Monday the 10th to Monday the 17th. Friday 3 January
        // 2025 belongs to the week that starts on Monday 30 December of the year before.
        var week = new DateTime(2025, 3, 12, 21, 5, 7).GetInfoWeek();
        Assert.Equal((10, new DateTime(2025, 3, 10), new DateTime(2025, 3, 17)), (week.NumberOfYear, week.StartDate, week.EndDate));
        Assert.Equal(new DateTime(2024, 12, 30), new DateTime(2025, 1, 3).GetInfoWeek().StartDate);
    }

    [Fact]
    public void JsonAndAesRoundTrip()
    {
        var json = new { Name = "Имя", Count = 2 }.ToJSON(enableCyrillic: true);
        Assert.Equal("{\"Name\":\"Имя\",\"Count\":2}", json);
        Assert.Contains("\\u", new { Name = "Имя" }.ToJSON());
        // Property names match regardless of case. Malformed text and a null string both throw.
        var back = "{\"name\":\"x\",\"id\":3}".ToObjectFromJSON<Item>();
        Assert.Equal(("x", 3), (back.Name, back.Id));
        Assert.ThrowsAny<Exception>(() => "{not json".ToObjectFromJSON<Item>());
        Assert.ThrowsAny<Exception>(() => ((string)null!).ToObjectFromJSON<Item>());

        var key = RandomNumberGenerator.GetBytes(32);
        // Two encryptions of the same text with the same key differ, yet each decrypts back to the
        // input. The stream pair round-trips the same way.
        var secret = "секрет".ToAes256(key);
        Assert.NotEqual(secret, "секрет".ToAes256(key));
        Assert.Equal("секрет", secret.FromAes256(key));
        var stream = new MemoryStream();
        stream.WriteFileAes256("file text", key);
        Assert.Equal("file text", stream.ReadFileAes256(key));
    }

    [Fact]
    public void TreeIsBuiltFlattenedAndCutIntoSubtrees()
    {
        var items = new List<Item>
        {
            new() { Id = 1, ParentId = 0, Name = "root" },
            new() { Id = 2, ParentId = 1, Name = "b" },
            new() { Id = 3, ParentId = 1, Name = "a" },
            new() { Id = 4, ParentId = 2, Name = "leaf" },
        };
        // 0 is the root marker here. FlattenTree visits siblings sorted by Name, so a precedes b.
        // Layer is the depth from the root: 0 for root, 1 for a and b, 2 for leaf.
        var roots = items.ConvertToTreeNodes(x => x.Id, x => x.ParentId, (a, b) => a == b, 0);
        var flat = roots.FlattenTree(n => n.Item.Name);

        Assert.Equal(new[] { "root", "a", "b", "leaf" }, flat.Select(n => n.Item.Name));
        Assert.Equal(new[] { 0, 1, 1, 2 }, flat.Select(n => n.Layer));

        var subtree = new List<Item>();
        // Fills subtree with node 2 followed by its descendant 4.
        items.SelectSubtreeById(subtree, 2, x => x.Id, x => x.ParentId);
        Assert.Equal(new[] { 2, 4 }, subtree.Select(x => x.Id));

        // String keys with null as the root marker work like int keys with 0.
        var named = new[] { (Id: "root", ParentId: (string?)null), (Id: "leaf", ParentId: "root") }
            .ConvertToTreeNodes(x => x.Id, x => x.ParentId, (a, b) => a == b, null);
        Assert.Equal(("root", "leaf"), (named.Single().Id, named.Single().ChildNodes.Single().Id));
    }

    [Fact]
    public void ExceptionTextFollowsTheSettings()
    {
        Exception ex;
        try { throw new InvalidOperationException("outer", new ArgumentException("inner")); }
        catch (Exception caught) { ex = caught; }

        // Only the flagged sections appear. Messages with separators include the Exception Text
        // header but not Loaded Assemblies, All adds them, and separators alone give an empty
        // string.
        var text = ex.ToString(ExceptionToStringSettings.ShowMessageAndInnerExceptionMessages | ExceptionToStringSettings.ShowSeparators);
        Assert.Contains("Exception Text", text);
        Assert.Contains("outer", text);
        Assert.DoesNotContain("Loaded Assemblies", text);
        Assert.Contains("Loaded Assemblies", ex.ToString(ExceptionToStringSettings.All));
        Assert.Equal("", ex.ToString(ExceptionToStringSettings.ShowSeparators));

        // The plain text has a Message line for the outer and for the inner exception, the inner
        // block opening with InnerException: and then Source. The HTML form contains no newlines,
        // and a null exception yields an empty string.
        var plain = ex.GetInfoAsPlainText();
        Assert.Contains("Message: outer", plain);
        Assert.Contains("InnerException:" + Environment.NewLine + "Source: ", plain);
        Assert.Contains("Message: inner", plain);
        Assert.DoesNotContain(Environment.NewLine, ex.GetInfoAsHtml());
        Assert.Equal("", ((Exception)null!).GetInfoAsPlainText());
    }

    [Fact]
    public void ItemLogTypesAndGenerator()
    {
        // FillType derives Type from the old and new values. Null to a value is Create, a value to
        // empty is Delete, differing values are Update, and equal values or both null are None.
        ItemLog Log(string? oldValue, string? newValue) => new ItemLog("field") { ValueOld = oldValue!, ValueNew = newValue! }.FillType();

        Assert.Equal(ItemLogTypes.Create, Log(null, "a").Type);
        Assert.Equal(ItemLogTypes.Delete, Log("a", "").Type);
        Assert.Equal(ItemLogTypes.Update, Log("a", "b").Type);
        Assert.Equal(ItemLogTypes.None, Log("a", "a").Type);
        Assert.Equal(ItemLogTypes.None, Log(null, null).Type);

        var source = new ItemLog(99, "Other", "field") { ValueNew = "v", Type = ItemLogTypes.Create };
        // The generator stamps its own id 5 and type Order over the log's 99 and Other, and skips
        // null. Adding the same source twice still gives two items.
        var generator = new ItemLogGenerator(5, "Order").Add(source).Add(null!).AddRange(new[] { source });
        Assert.Equal(2, generator.Items.Count);
        Assert.All(generator.Items, x => Assert.Equal((5, "Order", "v"), ((int)x.ObjectId, x.ObjectType, x.ValueNew)));
    }

    [Fact]
    public void EntitiesCollectorsAndPaging()
    {
        // Only const fields carrying a Description become entries, keyed by the constant's value.
        Assert.Equal(new Dictionary<string, string> { ["r"] = "Красный", ["g"] = "Зелёный" }, DictionaryCollector.GetConstantsWithDescriptions(typeof(Colors)));

        var root = new IdParent<object> { Id = 1 };
        var child = new IdParent<object> { Id = 2, Parent = root };
        // Path joins each ancestor's id as nine hex digits separated by dots, so 255 becomes
        // 0000000ff. Level counts depth starting at 1.
        var grandChild = new IdParent<object> { Id = 255, Parent = child };
        Assert.Equal("000000001.000000002.0000000ff", grandChild.Path);
        Assert.Equal((1, 3), (root.Level, grandChild.Level));

        // IdTitle equality needs both Id and Title to match. GetEmpty gives id -1 and title n/a.
        // ConvertToDictionary keys by Id and throws ArgumentException on a repeated Id.
        Assert.Equal(new IdTitle(1, "a"), new IdTitle(1, "a"));
        Assert.True(new IdTitle(1, "a") != new IdTitle(1, "b"));
        Assert.Equal((-1, "n/a"), (IdTitle.GetEmpty().Id, IdTitle.GetEmpty().Title));
        var byId = new[] { new IdTitle(1, "a"), new IdTitle(2, "b") }.ConvertToDictionary();
        Assert.Equal("b", byId[2].Title);
        Assert.Throws<ArgumentException>(() => new[] { new IdTitle(1, "a"), new IdTitle(1, "b") }.ConvertToDictionary());

        var query = Enumerable.Range(1, 60).AsQueryable();
        // PageNo 2 of size 25 over 1..60 skips 25 and yields 26..50. With PageNo left at its
        // default nothing is cut and all 60 come back.
        Assert.Equal(Enumerable.Range(26, 25), new PagingByPage { PageNo = 2, PageSize = 25 }.ChangePage(query));
        Assert.Equal(60, new PagingByPage { PageSize = 25 }.ChangePage(query).Count());

        // Each enum value maps to a Russian label, and a value outside the enum throws
        // ArgumentOutOfRangeException.
        Assert.Equal("Ошибка", new XmlValidateMessage { MessageType = ValidateMessageType.Error }.DecodedMessageType);
        Assert.Throws<ArgumentOutOfRangeException>(() => new XmlValidateMessage { MessageType = (ValidateMessageType)42 }.DecodedMessageType);
    }
}
