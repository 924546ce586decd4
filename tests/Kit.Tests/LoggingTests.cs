/*
 * Tests the static file logger, the call-stack logs, the operation timer and the database logger.
 * File logger tests point Logger at a temporary folder and, where mail matters, at a local SMTP
 * test server on a random port so received mail can be counted. The database test creates its own
 * Postgres schema and counts rows in logger_items. The class runs in the static loggers
 * collection, one test at a time, since each test reconfigures the shared loggers.
 */
using System.Net;
using Kit.Helpers;
using Kit.Helpers.Log;
using Microsoft.Extensions.Configuration;
using netDumbster.smtp;

namespace Kit.Tests;

[Collection("static loggers")]
public class LoggingTests : IDisposable
{
    private readonly TempFolder _folder = new();

    public void Dispose() => _folder.Dispose();

    private static IConfiguration Config(params (string Key, string Value)[] values) =>
        new ConfigurationBuilder().AddInMemoryCollection(values.Select(x => new KeyValuePair<string, string?>(x.Key, x.Value))).Build();

    [Fact]
    public void LoggerAppendsToTheDayFileAndMailsErrors()
    {
        using var smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        // Two addresses split by semicolons with a trailing one; the trailing empty entry yields
        // no extra mail.
        Logger.Configure(Config(("Log:PathFolder", _folder.Path), ("Log:IsSendMail", "true"), ("Log:Emails", "ops@example.test;dev@example.test;"),
            ("Log:SmtpHost", "127.0.0.1"), ("Log:SmtpPort", smtp.Configuration.Port.ToString())));

        Logger.Log(LogMessageType.Error, "disk {0} failed", "C");
        Logger.LogInfo("started {0}", 1);
        Logger.LogWarn("slow");
        Logger.LogError("header", "trace text");

        Assert.Equal(_folder.Path, Path.GetDirectoryName(Logger.GetCurrentFullFileName()));
        var text = File.ReadAllText(Logger.GetCurrentFullFileName());
        // Each entry has its level name in parentheses before the formatted text, so {0} has
        // become C.
        Assert.Contains("(Ошибка) disk C failed", text);
        Assert.Contains("(Информация) started 1", text);
        Assert.Contains("(Предупреждение) slow", text);
        Assert.Contains("Trace: trace text", text);

        // Two mails for two addresses, so only one of the four entries is mailed, once per
        // address.
        Assert.Equal(2, smtp.ReceivedEmailCount);
        Assert.Equal(new[] { "dev@example.test", "ops@example.test" }, smtp.ReceivedEmail.Select(m => m.ToAddresses.Single().Address).Order());
        Assert.Contains("disk C failed", smtp.ReceivedEmail[0].MessageParts[0].BodyData);
    }

    [Fact]
    public void LoggerTakesEntriesFromSeveralThreadsAtOnce()
    {
        Logger.Configure(Config(("Log:PathFolder", _folder.Path), ("Log:IsSendMail", "false"), ("Log:Emails", "ops@example.test")));
        // 200 entries from parallel threads, half info and half error; each must end up as its own
        // line containing ") entry", so none is lost.
        Parallel.For(0, 200, i => { if (i % 2 == 0) Logger.LogInfo("entry {0}", i); else Logger.LogError("entry", i.ToString()); });
        Assert.Equal(200, File.ReadAllLines(Logger.GetCurrentFullFileName()).Count(l => l.Contains(") entry")));
    }

    [Fact]
    public void LoggerFallsBackToTheTempFolderAndSendsNoMailWhenOff()
    {
        using var smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        IConfiguration Settings(string folder) => Config(("Log:PathFolder", folder), ("Log:IsSendMail", "false"), ("Log:Emails", "ops@example.test"),
            ("Log:SmtpHost", "127.0.0.1"), ("Log:SmtpPort", smtp.Configuration.Port.ToString()));
        // A folder that doesn't exist sends the log file to the system temp path; TrimEnd matches
        // GetDirectoryName, which drops the trailing separator.
        Logger.Configure(Settings(_folder.File("missing")));
        Assert.Equal(Path.GetTempPath().TrimEnd('/'), Path.GetDirectoryName(Logger.GetCurrentFullFileName()));
        Logger.Configure(Settings(_folder.Path));
        Logger.Log(LogMessageType.Error, "not mailed");
        Assert.Equal(0, smtp.ReceivedEmailCount);
        // Configuration without the mail and other log keys is rejected with an exception.
        Assert.Throws<Exception>(() => Logger.Configure(Config(("Log:PathFolder", _folder.Path))));
    }

    [Fact]
    public void CallStackLogNumbersNestsAndMergesLevels()
    {
        // Top-level calls are numbered 00001, 00002; calls in a child level from NextLevel are
        // numbered under their parent, as 00001.00001.
        var log = new CallStackLog();
        log.BeginCall("load");
        var child = log.NextLevel();
        child.BeginCall("query");
        child.EndCall();
        child.BeginCall("map");
        child.EndCall();
        log.EndCall();
        log.BeginCall("save");
        log.EndCall();
        // GetLogs keys hold only this level's calls.
        Assert.Equal(new[] { "00001 load", "00002 save" }, log.GetLogs.Keys.Order());

        log.FinishLevel();
        // LogMessage, read after FinishLevel, lists child calls under their parent in call order.
        var lines = log.LogMessage.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(new[] { "00001 load", "00001.00001 query", "00001.00002 map", "00002 save" }, lines.Select(l => l[..l.IndexOf(". Time - ")]));
        // Each line ends with the elapsed time in milliseconds with three decimals.
        Assert.All(lines, l => Assert.Matches(@"\. Time - \d+\.\d{3} ms$", l));
        Assert.Equal("", CallStackLog.Empty.NextLevel().LogMessage);
    }

    [Fact]
    public void CallStackLogFileWritesEachCallAsItEnds()
    {
        var output = new StringWriter();
        using (var writer = new StreamWriter(new MemoryStream()))
        {
            // Writes to the given writer instead of collecting, so LogMessage stays empty.
            var log = new CallStackLogFile(writer);
            log.BeginCall("outer");
            var child = log.NextLevel();
            child.BeginCall("inner");
            child.EndCall();
            log.EndCall();
            writer.Flush();
            writer.BaseStream.Position = 0;
            output.Write(new StreamReader(writer.BaseStream).ReadToEnd());
            Assert.Equal("", log.LogMessage);
        }
        var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        // The inner call is written first because each line is written when its call ends.
        Assert.Matches(@"^00001\.00001 inner\. Time - \d+\.\d{3} ms$", lines[0]);
        Assert.StartsWith("00001 outer. Time - ", lines[1]);
    }

    [Fact]
    public void OperationLoggerCountsAndTotalsEvenWhenTheActionThrows()
    {
        var logger = new OperationLogger();
        logger.Log("load", 1, () => Thread.Sleep(5));
        logger.Log("load", 2, () => Thread.Sleep(5));
        // The exception passes through to the caller, yet the call is still counted.
        Assert.Throws<InvalidOperationException>(() => logger.Log("save", 1, () => throw new InvalidOperationException()));

        var load = logger.GetOperationResults().Single(x => x.Title == "load");
        Assert.Equal((2, 1), (load.Count, load.Level));
        // Elapsed totals both load calls: at least 2 × 5 ms.
        Assert.True(load.Elapsed >= TimeSpan.FromMilliseconds(10));
        Assert.Equal(1, logger.GetOperationResults().Single(x => x.Title == "save").Count);
        // Titles in first-call order, one per line.
        Assert.Equal("load" + Environment.NewLine + "save" + Environment.NewLine, logger.GetOperationResultsAsText());
    }

    [Fact]
    public void LoggerDbStoresCommittedEntriesOnlyWhileRunning()
    {
        // A random schema name keeps this test's table apart from other runs.
        var connectionString = PostgresDatabase.CreateSchema("logdb_" + Guid.NewGuid().ToString("N")[..8]);
        long Rows(string where = "true") => Convert.ToInt64(PostgresDatabase.Scalar(connectionString, "select count(*) from logger_items where " + where));
        double Duration(string message) => Convert.ToDouble(PostgresDatabase.Scalar(connectionString, $"select duration from logger_items where message = '{message}'"));

        LoggerDB.Configure(Config(("LogDb:IsRun", "true"), ("LogDb:ConnectionString", connectionString)));
        // A start two seconds back means the stored duration must be at least 2000 ms.
        var started = DateTime.UtcNow.AddSeconds(-2);
        using (LoggerDB.Log("session", LogMessageType.Info, started, "orders", "save", "saved order 5")) { }
        Assert.Equal(1, Rows("session_key = 'session' and target = 'orders' and action = 'save' and message = 'saved order 5' and duration >= 2000"));

        using (var calls = new CallStackLogDB("session", LogMessageType.Debug, "orders", "list"))
        {
            calls.BeginCall("query");
            Thread.Sleep(40);
            calls.EndCall();
        }
        Assert.Equal(1, Rows("action = 'list' and message = '00001 query'"));
        // Disposing the call-stack log adds a Full Time row with the log's message type.
        Assert.Equal(1, Rows("action = 'list' and message = 'Full Time' and log_message_type = " + (int)LogMessageType.Debug));
        // Both the call and the whole span are stored in milliseconds.
        Assert.InRange(Duration("00001 query"), 40, 1000);
        // Full Time spans the query call, allowing 1 ms of rounding.
        Assert.InRange(Duration("Full Time"), Duration("00001 query") - 1, 1000);

        LoggerDB.Configure(Config(("LogDb:IsRun", "false"), ("LogDb:ConnectionString", connectionString)));
        var key = LoggerDB.Log("session", LogMessageType.Info, "orders", "off", "not stored");
        Assert.Equal(Guid.Empty, key.Key);
        key.Dispose();
        new CallStackLogDB("session", LogMessageType.Info, "orders", "off").Dispose();
        // One plain entry plus two call-stack rows make 3; nothing is stored while LogDb:IsRun is
        // false.
        Assert.Equal(3, Rows());
    }
}
