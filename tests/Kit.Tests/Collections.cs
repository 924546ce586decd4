namespace Kit.Tests;

/// <summary>
/// Logger and LoggerDB are static, so their tests run one after another in this collection.
/// </summary>
[CollectionDefinition("static loggers", DisableParallelization = true)]
public class StaticLoggers { }

/// <summary>
/// HttpContextCore and ItemLogEventManager are static: tests that configure or subscribe to them
/// run one after another in this collection.
/// </summary>
[CollectionDefinition("static web state", DisableParallelization = true)]
public class StaticWebState { }
