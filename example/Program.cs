using LowCode.Example;
using LowCode.Example.Components;
using LowCodeServer;
using Microsoft.Extensions.Options;
using Volo.Abp.AspNetCore.Components.Web.Theming.Routing;
using Volo.Abp.Modularity;

var builder = WebApplication.CreateBuilder(args);
// Serves the framework's script from the build output in every environment, as `dotnet run` starts in Production.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddApplication<LowCodeExampleModule>();

var app = builder.Build();

app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(app.Services.GetRequiredService<IOptions<AbpRouterOptions>>().Value.AdditionalAssemblies.ToArray());
app.MapLowCodeExportEndpoints();

app.Run();
