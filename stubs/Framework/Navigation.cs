// Stand-in for the framework's navigation: menus, their items, the contributors that fill them and the menu manager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;

namespace Volo.Abp.UI.Navigation;

public static class StandardMenus
{
    public const string Main = "Main";
}

public class AbpNavigationOptions
{
    public List<IMenuContributor> MenuContributors { get; } = new();
}

public interface IMenuContributor
{
    Task ConfigureMenuAsync(MenuConfigurationContext context);
}

public class MenuConfigurationContext
{
    public ApplicationMenu Menu { get; }

    public IServiceProvider ServiceProvider { get; }

    public MenuConfigurationContext(ApplicationMenu menu, IServiceProvider serviceProvider)
    {
        Menu = menu;
        ServiceProvider = serviceProvider;
    }
}

public class ApplicationMenu
{
    public string Name { get; }

    public List<ApplicationMenuItem> Items { get; } = new();

    public ApplicationMenu(string name)
    {
        Name = name;
    }

    public ApplicationMenu AddItem(ApplicationMenuItem item)
    {
        Items.Add(item);
        return this;
    }
}

/// <summary>
/// Has no child items here; an ABP menu item can hold its own list of child items.
/// </summary>
public class ApplicationMenuItem
{
    public string Name { get; }

    public string DisplayName { get; }

    public string? Url { get; }

    public string? Icon { get; }

    public int Order { get; }

    public ApplicationMenuItem(string name, string displayName, string? url = null, string? icon = null, int order = 1000)
    {
        Name = name;
        DisplayName = displayName;
        Url = url;
        Icon = icon;
        Order = order;
    }
}

public interface IMenuManager
{
    Task<ApplicationMenu> GetAsync(string name);
}

/// <summary>
/// Builds a named menu by running every contributor in the order they were added, then orders the items.
/// </summary>
public class MenuManager : IMenuManager
{
    private readonly AbpNavigationOptions _options;
    private readonly IServiceProvider _serviceProvider;

    public MenuManager(IOptions<AbpNavigationOptions> options, IServiceProvider serviceProvider)
    {
        _options = options.Value;
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Runs no permission checks on the items, unlike ABP's menu manager, which removes items the
    /// current user is not granted.
    /// </summary>
    public async Task<ApplicationMenu> GetAsync(string name)
    {
        var menu = new ApplicationMenu(name);
        var context = new MenuConfigurationContext(menu, _serviceProvider);
        foreach (var contributor in _options.MenuContributors)
        {
            await contributor.ConfigureMenuAsync(context).ConfigureAwait(false);
        }

        var ordered = menu.Items.OrderBy(x => x.Order).ToList();
        menu.Items.Clear();
        menu.Items.AddRange(ordered);
        return menu;
    }
}
