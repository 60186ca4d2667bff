// Stand-in for the framework's module system: modules, their dependencies and the entry point that loads them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Localization;

namespace Volo.Abp.Modularity;

public class ServiceConfigurationContext
{
    public IServiceCollection Services { get; }

    public ServiceConfigurationContext(IServiceCollection services)
    {
        Services = services;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class DependsOnAttribute : Attribute
{
    public Type[] DependedTypes { get; }

    public DependsOnAttribute(params Type[] dependedTypes)
    {
        DependedTypes = dependedTypes;
    }
}

public abstract class AbpModule
{
    internal ServiceConfigurationContext ServiceConfigurationContext { get; set; } = null!;

    /// <summary>
    /// Only this hook exists and runs here; ABP modules also have PreConfigureServices,
    /// PostConfigureServices and application initialization and shutdown hooks.
    /// </summary>
    public virtual void ConfigureServices(ServiceConfigurationContext context)
    {
    }

    protected void Configure<TOptions>(Action<TOptions> configureOptions) where TOptions : class
    {
        ServiceConfigurationContext.Services.Configure(configureOptions);
    }
}

public static class AbpApplicationServiceCollectionExtensions
{
    /// <summary>
    /// Loads the start module and everything it depends on, dependencies first: runs each module's
    /// ConfigureServices, then registers the ITransientDependency classes of its assembly by their own type.
    /// </summary>
    public static IServiceCollection AddApplication<TStartupModule>(this IServiceCollection services)
        where TStartupModule : AbpModule
    {
        services.AddOptions();
        services.TryAddSingleton<IStringLocalizerFactory, AbpStringLocalizerFactory>();
        services.TryAddTransient(typeof(IStringLocalizer<>), typeof(StringLocalizer<>));

        var registeredAssemblies = new HashSet<Assembly>();
        foreach (var moduleType in SortByDependencies(typeof(TStartupModule), new List<Type>()))
        {
            var module = (AbpModule)Activator.CreateInstance(moduleType)!;
            var context = new ServiceConfigurationContext(services);
            module.ServiceConfigurationContext = context;
            module.ConfigureServices(context);

            if (registeredAssemblies.Add(moduleType.Assembly))
            {
                foreach (var type in moduleType.Assembly.GetTypes().Where(t =>
                             t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition &&
                             typeof(ITransientDependency).IsAssignableFrom(t)))
                {
                    // Registers each class by its own type only, with TryAdd and after the
                    // module's ConfigureServices; ABP's conventional registration also exposes the
                    // class by its matching default interfaces and runs before ConfigureServices.
                    services.TryAddTransient(type);
                }
            }
        }

        return services;
    }

    private static List<Type> SortByDependencies(Type moduleType, List<Type> sorted)
    {
        if (sorted.Contains(moduleType))
        {
            return sorted;
        }

        foreach (var dependsOn in moduleType.GetCustomAttributes<DependsOnAttribute>())
        {
            foreach (var dependedType in dependsOn.DependedTypes)
            {
                SortByDependencies(dependedType, sorted);
            }
        }

        sorted.Add(moduleType);
        return sorted;
    }
}
