/*
 * Turns the menu items returned by the dynamic entity UI service into application menu entries,
 * one per item. Each entry links to ~/Dynamic/{Name}, which matches the route of the dynamic page
 * host.
 */
using System.Threading.Tasks;
using Volo.Abp.LowCode.UI;

using Volo.Abp.UI.Navigation;
using Microsoft.Extensions.DependencyInjection;

namespace Volo.Abp.LowCode.Blazor.LowCode;

public class DynamicMenuContributor : IMenuContributor
{
    public async Task ConfigureMenuAsync(MenuConfigurationContext context)
    {
        // Resolved from the menu context's provider on each call, not injected.
        var uiAppService = context.ServiceProvider.GetRequiredService<IDynamicEntityUIAppService>();

        var menuItems = await uiAppService.GetMenuItemsAsync().ConfigureAwait(false);

        foreach (var item in menuItems)
        {
            // An order of 9999 pushes these entries after items with lower order values.
            context.Menu.AddItem(
                new ApplicationMenuItem(
                    item.Name,
                    item.DisplayName,
                    $"~/Dynamic/{item.Name}",
                    item.Icon,
                    order: 9999        
                )
            );
        }
    }
}
