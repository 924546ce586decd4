/*
 * Registers the XML version repository and service as singletons. It then scans the assemblies
 * loaded into the app domain for concrete classes implementing IXmlVersionUpdateItem and registers
 * each one as a transient under that interface.
 */
using Kit.Helpers.Log;
using Kit.Helpers.Repository.Xml;
using Kit.Helpers.Service;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace Kit.Helpers.Config;


public static class DependencyInjectionXmlUpdateItems
{
    public static IServiceCollection AddModuleXmlVersionService(this IServiceCollection services)
    {
        services.AddSingleton<IXmlFileVersionRepository, XmlFileVersionRepository>();
        services.AddSingleton<IXmlVersionService, XmlVersionService>();

        services.RegisterUpdateItemsViaReflection();

        return services;
    }


    private static void RegisterUpdateItemsViaReflection(this IServiceCollection services)
    {
        var interfaceType = typeof(IXmlVersionUpdateItem);

        var log = new CallStackLog();

        log.BeginCall("Get Assemblies");
        // Only assemblies loaded at this moment are scanned, so update items in an assembly loaded
        // later are not registered.
        var assemblies = AppDomain.CurrentDomain.GetAssemblies();
        log.EndCall();

        log.BeginCall("Get All Implementations");
        var implementations = assemblies
            .SelectMany(x => x.GetTypes())
            .Where(t => interfaceType.IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);
        log.EndCall();

        implementations.ForEach(implementationType =>
        {
            // Every item is registered under the same interface, so they coexist and resolve
            // together as IEnumerable<IXmlVersionUpdateItem>.
            services.AddTransient(interfaceType, implementationType);
        });
    }
}
