/*
 * Base for the bUnit tests. It builds the services the way the example host does and sets JS
 * interop to loose mode. It also offers helpers that locate grid rows, cells, row actions and the
 * open dialog by CSS selector. The store, the app service and the two message lists come from the
 * same container the rendered page uses, so tests can seed data and inspect results directly.
 */
using AngleSharp.Dom;
using Bunit;
using LowCode.Example;
using LowCodeServer;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.AspNetCore.Components.Notifications;
using Volo.Abp.LowCode;
using Volo.Abp.Modularity;
using Xunit;

namespace LowCode.Tests;

/// <summary>
/// Services as the example host builds them: its module, so the LowCode module, the contracts and the server
/// stand-in on the shipped definitions.
/// </summary>
public abstract class LowCodeTestContext : BunitContext
{
    protected LowCodeTestContext()
    {
        // In loose mode, JS calls the test has not set up return defaults instead of failing the
        // render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        AddHostServices(Services);
    }

    public static IServiceCollection AddHostServices(IServiceCollection services)
    {
        // Puts the LowCode remote-service base url into configuration in memory.
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["RemoteServices:LowCode:BaseUrl"] = "/" })
            .Build());
        // This is public and static so that DynamicPageManagerTests can build the same services
        // without a bUnit context.
        return services.AddApplication<LowCodeExampleModule>();
    }

    /// <summary>
    /// The store is a singleton, so records changed here are the ones the rendered page reads.
    /// </summary>
    protected DynamicEntityStore Store => Services.GetRequiredService<DynamicEntityStore>();

    protected IDynamicEntityAppService AppService => Services.GetRequiredService<IDynamicEntityAppService>();

    /// <summary>
    /// These are the message lists kept by the registered notification and message services; tests
    /// check the last entry.
    /// </summary>
    protected List<string> Notifications => Services.GetRequiredService<UiNotificationService>().Messages;

    protected List<string> Errors => Services.GetRequiredService<UiMessageService>().Messages;

    protected IRenderedComponent<TComponent> RenderEntity<TComponent>(string entityName) where TComponent : class, IComponent
    {
        // Renders the component through a render fragment so that EntityName can be passed by
        // name.
        var cut = Render<TComponent>(builder =>
        {
            builder.OpenComponent<TComponent>(0);
            builder.AddComponentParameter(1, "EntityName", entityName);
            builder.CloseComponent();
        });
        // Waits until the first load has filled the grid, so callers can read rows right away.
        cut.WaitForAssertion(() => Assert.NotEmpty(Rows(cut)));
        return cut;
    }

    /// <summary>
    /// The rows of the page's own grid, or of the grid in the open dialog.
    /// </summary>
    protected static List<IElement> Rows(IRenderedComponent<IComponent> cut, bool inDialog = false) =>
        cut.FindAll("tbody tr").Where(x => (x.Closest(".modal.show") != null) == inDialog).ToList();

    /// <summary>
    /// Takes each row's cell at the given index, trimmed; an index beyond a row's cell count
    /// throws.
    /// </summary>
    protected static List<string> Column(IRenderedComponent<IComponent> cut, int column, bool inDialog = false) =>
        Rows(cut, inDialog).Select(x => x.Children[column].TextContent.Trim()).ToList();

    /// <summary>
    /// Clicks the row's dropdown toggle, then queries the rows again, because the click re-renders
    /// them; the item must match the action text exactly.
    /// </summary>
    protected static void RowAction(IRenderedComponent<IComponent> cut, int row, string action, bool inDialog = false)
    {
        Rows(cut, inDialog)[row].QuerySelector("button.dropdown-toggle")!.Click();
        Rows(cut, inDialog)[row].QuerySelectorAll("button.dropdown-item").Single(x => x.TextContent == action).Click();
    }

    /// <summary>
    /// With nested dialogs open, the last match is the innermost one.
    /// </summary>
    protected static IElement Dialog(IRenderedComponent<IComponent> cut) => cut.FindAll(".modal.show").Last();

    protected static void Change(IElement input, string value) => input.Change(value);
}
