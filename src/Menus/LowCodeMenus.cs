/*
 * Holds the name prefix for low-code menu items.
 */
namespace Volo.Abp.LowCode.Blazor.Menus;

public class LowCodeMenus
{
    public const string Prefix = "LowCode";
}
