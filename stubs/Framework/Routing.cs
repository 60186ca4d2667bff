// Stand-in for the framework's router options: assemblies whose routable components the host's Router adds.
using System.Collections.Generic;
using System.Reflection;

namespace Volo.Abp.AspNetCore.Components.Web.Theming.Routing;

public class AbpRouterOptions
{
    public List<Assembly> AdditionalAssemblies { get; } = new();
}
