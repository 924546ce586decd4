namespace Kit.Tests;

/// <summary>
/// Logger and LoggerDB are static, so their tests run one after another in this collection.
/// </summary>
[CollectionDefinition("static loggers", DisableParallelization = true)]
public class StaticLoggers { }

/// <summary>
/// HttpContextCore, ItemLogEventManager and the route catalogue (ControllerMethods, filled by
/// every host the tests start) are static: tests that use them run one after another here.
/// </summary>
[CollectionDefinition("static web state", DisableParallelization = true)]
public class StaticWebState { }
