/*
 * Exercises the fluent SQLite command builder against a database file in a temporary folder that
 * is created per test. The constructor creates an item and a tag table, inserts three items and
 * one tag, and Dispose removes the folder. Each command follows the same order: PrepareExecute,
 * then AsSqlText and WithStrictSyntax, then parameters and converters, then one Execute call. The
 * tests cover scalar reads, row conversion, one converter per result set, paging metadata read
 * from a trailing result set, the accessors' rules for nulls and bad casts, time values, and the
 * str_to_int_json_arr SQL function.
 */
using Kit.Helpers;

namespace Kit.Tests;

public class SQLiteCommandTests : IDisposable
{
    private readonly TempFolder _folder = new();
    private readonly ConnectionString _db;

    /// <summary>
    /// Mirrors the item columns. Missing is nullable because the inserts never write that column.
    /// </summary>
    private record Row(int Id, string Name, Guid Key, DateTime At, decimal Price, int? Missing);

    public SQLiteCommandTests()
    {
        _db = new ConnectionString { Type = ConnectionStringType.SQLite, Value = _folder.File("j1.db") };
        // One command runs both create statements.
        _db.PrepareExecute("create table item (id integer primary key, name text not null, key text, at text, price text, missing integer); create table tag (title text)")
            .AsSqlText().WithStrictSyntax().ExecuteNonQuery();
        foreach (var (id, name) in new[] { (1, "one"), (2, "two"), (3, "three") })
        {
            // The SQL names its parameters with a ':' prefix, and AddParameter takes them without
            // it. Price is written as an invariant-culture string, so the decimal separator is
            // always a dot: id 2 stores "2.50", which reads back equal to 2.5m. The day of the
            // month equals the id.
            _db.PrepareExecute("insert into item (id, name, key, at, price) values (:id, :name, :item_key, :at, :price)")
                .AsSqlText().WithStrictSyntax()
                .AddParameter("id", id)
                .AddParameter("name", name)
                .AddParameter("item_key", Guid.Parse($"00000000-0000-0000-0000-00000000000{id}"))
                .AddParameter("at", new DateTime(2026, 1, id, 10, 30, 0))
                .AddParameter("price", (id * 1.25m).ToString(System.Globalization.CultureInfo.InvariantCulture))
                .ExecuteNonQuery();
        }
        _db.PrepareExecute("insert into tag (title) values (:title)").AsSqlText().WithStrictSyntax().AddParameter("title", "red").ExecuteNonQuery();
    }

    public void Dispose() => _folder.Dispose();

    /// <summary>
    /// Columns are looked up by name in a different case than the SQL uses ("Id" against id), and
    /// the tests expect this to work. GetN returns null for the NULL Missing column.
    /// </summary>
    private static Row ReadRow(IDataRecordSpecified r) =>
        new(r.Get<int>("Id"), r.Get<string>("Name"), r.Get<Guid>("Key"), r.Get<DateTime>("At"), r.Get<decimal>("Price"), r.GetN<int?>("Missing"));

    [Fact]
    public void RowsAreWrittenCountedAndReadBackWithConversion()
    {
        Assert.Equal(3, _db.PrepareExecute("select count(*) from item").AsSqlText().WithStrictSyntax().ExecuteScalar<int>());

        // The converter runs once per row and appends to the result list. With min_id 2, rows 2
        // and 3 come back in id order.
        var rows = _db.PrepareExecute<Row>("select * from item where id >= :min_id order by id").AsSqlText().WithStrictSyntax()
            .AddParameter("min_id", 2)
            .AddConverter((r, list) => list.Add(ReadRow(r)))
            .ExecuteSelectMany().ToList();

        Assert.Equal(new Row(2, "two", Guid.Parse("00000000-0000-0000-0000-000000000002"), new DateTime(2026, 1, 2, 10, 30, 0), 2.5m, null), rows[0]);
        Assert.Equal("three", rows[1].Name);
    }

    [Fact]
    public void EachConverterReadsItsOwnResultSet()
    {
        // Converters are used in the order they were added: the first reads the first result set
        // and the second reads the next one.
        var names = _db.PrepareExecute<string>("select name from item order by id; select title from tag").AsSqlText().WithStrictSyntax()
            .AddConverter((r, list) => list.Add("item:" + r.Get<string>("name")))
            .AddConverter((r, list) => list.Add("tag:" + r.Get<string>("title")))
            .ExecuteSelectMany();
        Assert.Equal(new[] { "item:one", "item:two", "item:three", "tag:red" }, names);
        // A command with no converter throws ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => _db.PrepareExecute<string>("select 1").AsSqlText().ExecuteSelectMany());
    }

    [Fact]
    public void PageAndOfferMetadataComeFromTheTrailingResultSet()
    {
        // Rows from the first result set go through the converter. The single row of the last
        // result set supplies total_rows, filtered_rows, page_no, page_size, sort and dir by
        // column name.
        var page = _db.PrepareExecute<int>("select id from item order by id limit 2; select 3 as total_rows, 3 as filtered_rows, 1 as page_no, 2 as page_size, 'id' as sort, 'asc' as dir")
            .AsSqlText().WithStrictSyntax()
            .AddConverter((r, list) => list.Add(r.Get<int>("id")))
            .ExecuteSelectManyWithPage();
        Assert.Equal(new[] { 1, 2 }, page);
        Assert.Equal((3, 3, 1, 2, "id", "asc"), (page.TotalRows, page.FilteredRows, page.PageNo, page.PageSize, page.Sort, page.Dir));

        // The offer form reads start and length instead of page fields. Sort is absent from the
        // metadata row here, so it comes back null.
        var offer = _db.PrepareExecute<int>("select id from item where id > 2; select 3 as total_rows, 1 as filtered_rows, 2 as start, 10 as length")
            .AsSqlText().WithStrictSyntax()
            .AddConverter((r, list) => list.Add(r.Get<int>("id")))
            .ExecuteSelectManyWithOffer();
        Assert.Equal(new[] { 3 }, offer);
        Assert.Equal((3, 1, 2, 10, null), (offer.TotalRows, offer.FilteredRows, offer.Start, offer.Lenght, offer.Sort));
    }

    [Fact]
    public void RecordRulesForNullsColumnsAndBadCasts()
    {
        // Checks the record accessors on a row whose missing column is NULL.
        var checks = _db.PrepareExecute<string>("select missing, name from item where id = 1").AsSqlText().WithStrictSyntax()
            .AddConverter((r, list) =>
            {
                Assert.True(r.HasColumn("Name"));
                Assert.False(r.HasColumn("Nothing"));
                // GetN gives the type's default for NULL: 0 for int and null for string. Get
                // throws InvalidCastException naming the column, both on NULL and on text that
                // cannot become a double.
                Assert.Equal(0, r.GetN<int>("missing"));
                Assert.Null(r.GetN<string>("missing"));
                var ex = Assert.Throws<InvalidCastException>(() => r.Get<int>("missing"));
                Assert.Contains("missing", ex.Message);
                Assert.Throws<InvalidCastException>(() => r.Get<double>("name"));
                list.Add("checked");
            })
            .ExecuteSelectMany();
        Assert.Single(checks);
    }

    [Fact]
    public void TimeValuesReadBackAsTheDriverWritesThem()
    {
        // The TimeSpan and TimeOnly are stored in text columns in whatever form the driver writes
        // them, and must read back unchanged.
        _db.PrepareExecute("create table slot (span text, at text); insert into slot values (:span, :at)").AsSqlText().WithStrictSyntax()
            .AddParameter("span", TimeSpan.FromHours(1.5)).AddParameter("at", new TimeOnly(9, 30)).ExecuteNonQuery();
        var read = _db.PrepareExecute<(TimeSpan, TimeOnly)>("select span, at from slot").AsSqlText().WithStrictSyntax()
            .AddConverter((r, list) => list.Add((r.Get<TimeSpan>("span"), r.Get<TimeOnly>("at"))))
            .ExecuteSelectMany();
        Assert.Equal((TimeSpan.FromHours(1.5), new TimeOnly(9, 30)), read.Single());
    }

    [Fact]
    public void StrToIntJsonArrWorksInsideSql()
    {
        // AddParameterNullable lets the test send null for either argument.
        string Call(string? input, string? delimiter) => _db.PrepareExecute("select str_to_int_json_arr(:input, :delimiter)").AsSqlText().WithStrictSyntax()
            .AddParameterNullable("input", input!).AddParameterNullable("delimiter", delimiter!).ExecuteScalar<string>();

        // A null delimiter falls back to a comma. Items are trimmed, a non-number becomes 0 and
        // repeats are dropped, so "3, x,3" yields 3, 0, 3 and then [3,0].
        Assert.Equal("[3,0]", Call("3, x,3", null));
        Assert.Equal("[1,2]", Call("1;2", ";"));
        // Whitespace-only input yields an empty JSON array.
        Assert.Equal("[]", Call("  ", ","));
        // The array is fed to json_each. Ids 1, 3 and 9 match the two existing rows 1 and 3.
        Assert.Equal(2L, _db.PrepareExecute("select count(*) from item where id in (select value from json_each(str_to_int_json_arr(:ids, ',')))")
            .AsSqlText().WithStrictSyntax().AddParameter("ids", "1,3,9").ExecuteScalar<long>());
    }
}
