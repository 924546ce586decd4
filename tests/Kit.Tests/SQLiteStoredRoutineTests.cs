/*
 * Tests routines that are stored as rows of the procedures table and run by name. The constructor
 * applies UpdateSQLiteAllToVersion1 to a fresh file so that table exists, creates an item table,
 * and stores item_add with one required parameter and three defaulted ones. PrepareExecute given
 * "ItemAdd" runs item_add, and parameters sent as "Id" bind to :id. The tests cover sent and
 * default values, culture-independent reading of real defaults, routines with no parameters or
 * with unspaced defaults, declaration errors, and failing calls.
 */
using Kit.Helpers;
using Kit.Helpers.Repository;
using Kit.Helpers.Service;

namespace Kit.Tests;

public class SQLiteStoredRoutineTests : IDisposable
{
    private readonly TempFolder _folder = new();
    private readonly ConnectionString _db;

    public SQLiteStoredRoutineTests()
    {
        _db = new ConnectionString { Type = ConnectionStringType.SQLite, Value = _folder.File("j2.db") };
        new UpdateSQLiteAllToVersion1().Execute(new FileContentSqlite(_db));
        _db.PrepareExecute("create table item (id integer, name text, price real, note text)").AsSqlText().WithStrictSyntax().ExecuteNonQuery();
        // Declaration syntax is ":name type", optionally followed by "= value" or "default value".
        // A text default is quoted, with a doubled quote for an apostrophe, and "= null" gives
        // NULL.
        AddRoutine("item_add", ":id integer, :name text = 'it''s', :price real default 1.5, :note text = null",
            "insert into item (id, name, price, note) values (:id, :name, :price, :note)");
    }

    public void Dispose() => _folder.Dispose();

    private void AddRoutine(string name, string declaration, string text) =>
        _db.PrepareExecute("insert into procedures (procedure_name, params, text) values (:procedure_name, :params, :text)").AsSqlText().WithStrictSyntax()
            .AddParameter("procedure_name", name).AddParameter("params", declaration).AddParameter("text", text).ExecuteNonQuery();

    /// <summary>
    /// Formats a row as name|price|note, with NULL shown for a missing note.
    /// </summary>
    private string Row(int id) => _db.PrepareExecute("select name || '|' || price || '|' || coalesce(note, 'NULL') from item where id = :id")
        .AsSqlText().WithStrictSyntax().AddParameter("id", id).ExecuteScalar<string>();

    [Fact]
    public void RoutineRunsWithSentOptionalAndDefaultParameters()
    {
        // A bare routine name runs as a routine even without AsStoredProcedure. Only Id is sent,
        // so the result is "it's|1.5|NULL" from the defaults.
        _db.PrepareExecute("ItemAdd").AddParameter("Id", 1).ExecuteNonQuery();
        _db.PrepareExecute("ItemAdd").AsStoredProcedure().AddParameter("Id", 2).AddParameter("Name", "given").AddParameter("Price", 2.25).AddParameter("Note", "n").ExecuteNonQuery();

        Assert.Equal("it's|1.5|NULL", Row(1));
        Assert.Equal("given|2.25|n", Row(2));
    }

    [Fact]
    public void RealDefaultIsReadWithADotWhateverTheCulture()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // ru-RU uses a comma as its decimal separator, yet the default 1.5 must still parse as one
        // and a half.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
        try
        {
            _db.PrepareExecute("ItemAdd").AddParameter("Id", 3).ExecuteNonQuery();
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal("it's|1.5|NULL", Row(3));
    }

    [Fact]
    public void RoutinesWithoutParametersOrWithUnspacedDefaultsRun()
    {
        // An empty declaration means the routine takes no parameters. The defaults in "=7" and
        // "='tight'" have no spaces.
        AddRoutine("item_count", "", "select count(*) from item");
        AddRoutine("item_add_tight", ":id integer=7, :name text='tight'", "insert into item (id, name) values (:id, :name)");

        Assert.Equal(0L, _db.PrepareExecute("ItemCount").ExecuteScalar<long>());
        _db.PrepareExecute("ItemAddTight").ExecuteNonQuery();
        // Price is not in the insert, so it stays NULL.
        Assert.Equal("tight|NULL|NULL", _db.PrepareExecute("select name || '|' || coalesce(price, 'NULL') || '|' || coalesce(note, 'NULL') from item where id = 7")
            .AsSqlText().WithStrictSyntax().ExecuteScalar<string>());
    }

    /// <summary>
    /// Each case stores a bad routine and expects this message fragment: an undeclared :other in
    /// the text, a type outside those accepted, a default that does not fit its type or an unquoted
    /// text default, a name without ':', and a repeated name.
    /// </summary>
    [Theory]
    [InlineData("bad_undeclared", ":id integer", "select :id, :other", "parameter not declared: :other")]
    [InlineData("bad_type", ":id varchar", "select :id", "parameter ':id': invalid type (varchar)")]
    [InlineData("bad_int_default", ":id integer = abc", "select :id", "parameter ':id': invalid default value (abc)")]
    [InlineData("bad_real_default", ":id real = x1", "select :id", "parameter ':id': invalid default value (x1)")]
    [InlineData("bad_text_default", ":id text = plain", "select :id", "parameter ':id': invalid default value (plain)")]
    [InlineData("bad_declaration", "id integer", "select 1", "Invalid parameter: id integer")]
    [InlineData("bad_duplicate", ":id integer, :id text", "select :id", "There are duplicates of the parameter declaration: :id")]
    public void DeclarationErrorsAreReported(string name, string declaration, string text, string message)
    {
        AddRoutine(name, declaration, text);
        // The declaration is checked only when the routine runs, and the error surfaces as a plain
        // Exception.
        var ex = Assert.Throws<Exception>(() => _db.PrepareExecute(name).AddParameter("id", 1).ExecuteScalar<long>());
        Assert.Contains(message, ex.Message);
    }

    [Fact]
    public void MissingRequiredParameterAndUnknownRoutineFail()
    {
        // Sending Name without the required id fails before anything runs.
        var missing = Assert.Throws<Exception>(() => _db.PrepareExecute("ItemAdd").AddParameter("Name", "x").ExecuteNonQuery());
        Assert.Equal("required parameter is not sended: :id", missing.Message);

        // "NoSuchRoutine" is turned into no_such_routine before the lookup, and the error names
        // that form.
        var unknown = Assert.Throws<Exception>(() => _db.PrepareExecute("NoSuchRoutine").ExecuteNonQuery());
        Assert.Equal("procedure 'no_such_routine' not found", unknown.Message);
    }
}
