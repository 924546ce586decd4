/*
 * The example's actions: the page, the items read from the SQLite file, and the guarded report.
 */
using Kit.Helpers;
using Kit.Helpers.Log;
using Microsoft.AspNetCore.Mvc;

namespace Kit.Example.Controllers;

public record Item(int Id, string Title);

public class HomeController(IConnectionString items) : Controller
{
    /// <summary>
    /// Creates the items table with three rows the first time the app starts.
    /// </summary>
    public static void CreateItems(IConnectionString items)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(items.Value)!);
        items.PrepareExecute("create table if not exists item (id integer primary key, title text not null); " +
                "insert or ignore into item (id, title) values (1, 'First'), (2, 'Second'), (3, 'Third')")
            .AsSqlText().WithStrictSyntax().ExecuteNonQuery();
    }

    public ViewResult Index() => View(new BaseViewModel { NeedDowngradeBootstrap = true });

    public JsonResult Items()
    {
        var rows = items.PrepareExecute<Item>("select id, title from item order by id").AsSqlText().WithStrictSyntax()
            .AddConverter((record, list) => list.Add(new Item(record.Get<int>("id"), record.Get<string>("title"))))
            .ExecuteSelectMany();
        Logger.LogInfo("items read: {0}", rows.Count());
        return Json(rows);
    }

    public ContentResult Report() =>
        Content("report: " + items.PrepareExecute("select count(*) from item").AsSqlText().WithStrictSyntax().ExecuteScalar<int>() + " items");
}
