/*
 * Adds low-code entries to the main menu only; menus with any other name are skipped.
 */
using System.Threading.Tasks;
using Volo.Abp.UI.Navigation;

namespace Volo.Abp.LowCode.Blazor.Menus
{
    public class LowCodeMenuContributor : IMenuContributor
    {
        public async Task ConfigureMenuAsync(MenuConfigurationContext context)
        {
            if (context.Menu.Name != StandardMenus.Main)
            {
                return;
            }

            await ConfigureMainMenuAsync(context).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a completed task without adding items.
        /// </summary>
        private Task ConfigureMainMenuAsync(MenuConfigurationContext context)
        {
            return Task.CompletedTask;
        }
    }
}
