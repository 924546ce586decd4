/*
 * Runs the command builder against a fresh Postgres schema per test instance, plus a SQLite file
 * for the connection test. Setup creates a table with two rows, a composite type and functions
 * returning a scalar, a table and three refcursors. Tests check PascalCase names reaching
 * snake_case functions and parameters, result sets or cursors feeding converters in order, page
 * and offer metadata read from the last result, and reuse of an open connection.
 */
using Kit.Helpers;
using Npgsql;
using PgRecord = Kit.Helpers.Postgres.SqlHelperExtensions;

namespace Kit.Tests;

public class PostgresCommandTests
{
    /// <summary>
    /// get_cursors opens the items, names and meta cursors in that order; meta holds the paging
    /// columns.
    /// </summary>
    private const string Setup = @"
create table item (id serial primary key, name text not null, price numeric not null);
create type item_input as (name text, price numeric);
create function add_item(_name text, _price numeric) returns int language sql as
  $$ insert into item (name, price) values (_name, _price) returning id $$;
create function add_item_typed(_item item_input) returns int language sql as
  $$ insert into item (name, price) values ((_item).name, (_item).price) returning id $$;
create function get_items(_min_id int) returns table (id int, name text, price numeric) language sql as
  $$ select id, name, price from item where id >= _min_id order by id $$;
create function get_cursors(_min_id int) returns setof refcursor language plpgsql as $$
declare items refcursor := 'Items'; names refcursor := 'names'; meta refcursor := 'meta';
begin
  open items for select id, name, price from item where id >= _min_id order by id;
  return next items;
  open names for select name from item order by id desc;
  return next names;
  open meta for select count(*)::int as total_rows, 1 as page_no, 10 as page_size, 0 as start, 10 as length from item;
  return next meta;
end $$;
insert into item (name, price) values ('first', 1.5), ('second', 2.5);
";

    public class ItemInput
    {
        public string Name { get; set; } = "";
        public decimal Price { get; set; }
    }

    /// <summary>
    /// Random per instance; the composite type test also uses it to qualify the type name.
    /// </summary>
    private readonly string _schema = "j3_" + Guid.NewGuid().ToString("N")[..8];
    private readonly ConnectionString _db;

    public PostgresCommandTests() => _db = new() { Type = ConnectionStringType.Postgres, Value = PostgresDatabase.CreateSchema(_schema, Setup) };

    private static void ReadName(IDataRecordSpecified r, IList<string> list) => list.Add(PgRecord.Get<string>(r, "Name"));

    [Fact]
    public void FunctionsTextAndSelectsRunOnTheServer()
    {
        // AddItem reaches add_item and Name reaches _name; two rows already exist, so the new id
        // is 3.
        var id = _db.PrepareExecute("AddItem").AddParameter("Name", "third").AddParameter("Price", 3.5m).ExecuteScalar<int>();
        Assert.Equal(3, id);
        // In SQL text the parameter min binds to :_min; prices 1.5, 2.5 and 3.5 all exceed 1,
        // giving 3.
        Assert.Equal(3L, _db.PrepareExecute("select count(*) from item where price > :_min").AsSqlText().WithStrictSyntax().AddParameter("min", 1m).ExecuteScalar<long>());

        var rows = _db.PrepareExecute<(int, string, decimal)>("GetItems").AddParameter("MinId", 2)
            .AddConverter((r, list) => list.Add((PgRecord.Get<int>(r, "Id"), PgRecord.Get<string>(r, "Name"), PgRecord.Get<decimal>(r, "Price"))))
            .ExecuteSelectMany();
        // MinId 2 keeps ids 2 and 3 in id order.
        Assert.Equal(new[] { (2, "second", 2.5m), (3, "third", 3.5m) }, rows);
    }

    [Fact]
    public void RefcursorsFeedOneConverterEachAndTheLastCursorGivesMetadata()
    {
        var names = _db.PrepareExecute<string>("GetCursors").AddParameter("MinId", 2)
            .AddConverter((r, list) => list.Add("item:" + PgRecord.Get<string>(r, "name")))
            .AddConverter((r, list) => list.Add("name:" + PgRecord.Get<string>(r, "name")))
            .ExecuteSelectMany();
        // Two converters take the first two cursors: items with id >= 2 gives one row, names gives
        // both newest first; meta gets no converter and adds nothing.
        Assert.Equal(new[] { "item:second", "name:second", "name:first" }, names);

        // With one converter the items cursor fills the list and the last cursor supplies
        // TotalRows, PageNo and PageSize.
        var page = _db.PrepareExecute<string>("GetCursors").AddParameter("MinId", 1).AddConverter(ReadName).ExecuteSelectManyWithPage();
        Assert.Equal(new[] { "first", "second" }, page);
        Assert.Equal((2, 1, 10), (page.TotalRows, page.PageNo, page.PageSize));
        var offer = _db.PrepareExecute<string>("GetCursors").AddParameter("MinId", 1).AddConverter(ReadName).ExecuteSelectManyWithOffer();
        // The same meta cursor read as offer metadata gives start 0 and length 10.
        Assert.Equal((2, 0, 10), (offer.TotalRows, offer.Start, offer.Lenght));

        var tooMany = _db.PrepareExecute<string>("GetCursors").AddParameter("MinId", 1).AddConverter(ReadName).AddConverter(ReadName).AddConverter(ReadName);
        // With three converters the page read throws.
        Assert.ThrowsAny<Exception>(() => tooMany.ExecuteSelectManyWithPage());
        // Without page metadata the third converter reads meta too: 2 items + 2 names + 1 meta =
        // 5.
        Assert.Equal(5, _db.PrepareExecute<string>("GetCursors").AddParameter("MinId", 1).AddConverter(ReadName).AddConverter(ReadName).AddConverter((r, list) => list.Add("meta")).ExecuteSelectMany().Count());
    }

    [Fact]
    public void PageAndOfferMetadataFollowAPlainResultSet()
    {
        // In plain SQL the second result set supplies the metadata, including filtered_rows, sort
        // and dir.
        var page = _db.PrepareExecute<string>("select name from item order by id; select 2 as total_rows, 1 as filtered_rows, 1 as page_no, 5 as page_size, 'name' as sort, 'desc' as dir")
            .AsSqlText().WithStrictSyntax().AddConverter(ReadName).ExecuteSelectManyWithPage();
        Assert.Equal((2, 1, 1, 5, "name", "desc"), (page.TotalRows, page.FilteredRows, page.PageNo, page.PageSize, page.Sort, page.Dir));

        var offer = _db.PrepareExecute<string>("select name from item; select 2 as total_rows, 20 as start, 10 as length")
            .AsSqlText().WithStrictSyntax().AddConverter(ReadName).ExecuteSelectManyWithOffer();
        // All 2 rows are kept even though the metadata says start 20 and length 10.
        Assert.Equal((2, 2, 20, 10), (offer.Count(), offer.TotalRows, offer.Start, offer.Lenght));
    }

    [Fact]
    public void CompositeTypesAreMappedForTheCall()
    {
        // ItemInput is registered under the schema-qualified PascalCase name of item_input, so the
        // object goes to the function as that composite type.
        var id = _db.PrepareExecute("AddItemTyped").AddCustomType<ItemInput>(_schema + ".ItemInput").AddParameter("Item", new ItemInput { Name = "typed", Price = 9.25m }).ExecuteScalar<int>();
        Assert.Equal("typed 9.25", PostgresDatabase.Scalar(_db.Value, $"select name || ' ' || price from item where id = {id}"));
    }

    [Fact]
    public void RecordGetThrowsOnNullAndGetNGivesTheDefault()
    {
        var values = _db.PrepareExecute<string>("select null::int as missing, 5::bigint as big").AsSqlText().WithStrictSyntax()
            .AddConverter((r, list) =>
            {
                // GetN gives the default for null; Get throws InvalidCastException both for null
                // and for a bigint read as int.
                Assert.Equal(0, PgRecord.GetN<int>(r, "Missing"));
                Assert.Throws<InvalidCastException>(() => PgRecord.Get<int>(r, "Missing"));
                Assert.Throws<InvalidCastException>(() => PgRecord.Get<int>(r, "Big"));
                list.Add(PgRecord.Get<long>(r, "Big").ToString());
            })
            .ExecuteSelectMany();
        Assert.Equal(new[] { "5" }, values);
    }

    [Fact]
    public void CreateAndOpenConnectionKeepsALiveConnection()
    {
        var postgres = new ConnectionString { Type = ConnectionStringType.Postgres, Value = _db.Value };
        // A second call opens a new connection and closes the first; Dispose closes the second.
        postgres.CreateAndOpenConnection();
        var first = (NpgsqlConnection)postgres.DatabaseConnection!;
        postgres.CreateAndOpenConnection();
        var second = (NpgsqlConnection)postgres.DatabaseConnection!;
        Assert.Equal((System.Data.ConnectionState.Closed, System.Data.ConnectionState.Open), (first.State, second.State));
        postgres.Dispose();
        Assert.Equal(System.Data.ConnectionState.Closed, second.State);

        using var folder = new TempFolder();
        var sqlite = new ConnectionString { Type = ConnectionStringType.SQLite, Value = folder.File("live.db") };
        // Opening a SQLite file that doesn't exist throws; once an empty file is written it opens.
        Assert.ThrowsAny<Exception>(() => sqlite.CreateAndOpenConnection());
        File.WriteAllBytes(sqlite.Value, []);
        sqlite.CreateAndOpenConnection();
        // A temp table exists only on its own connection, so the next command finding it shows the
        // open connection is reused.
        sqlite.PrepareExecute("create temp table scratch (v integer); insert into scratch values (42)").AsSqlText().WithStrictSyntax().ExecuteNonQuery();
        Assert.Equal(42, sqlite.PrepareExecute("select v from scratch").AsSqlText().WithStrictSyntax().ExecuteScalar<int>());
        ((IDisposable)sqlite.DatabaseConnection!).Dispose();

        // A connection string with no type set throws NotImplementedException.
        Assert.Throws<NotImplementedException>(() => new ConnectionString().CreateAndOpenConnection());
        // A leading ~/ is replaced by the application base directory.
        Assert.Equal(Path.Combine(AppContext.BaseDirectory, "data/x.db"), new ConnectionString { Value = "~/data/x.db" }.Value);
    }
}
