/*
 * Registers the low-code Blazor UI with the ABP module system: object mapping, two menu
 * contributors, routing for its pages and localization fallback. All configuration happens in
 * ConfigureServices, which appends to the navigation, router and localization options before the
 * application starts. Dynamic menu entries and the /Dynamic route both come from this assembly, so
 * they must be registered together.
 */
using Volo.Abp.Localization;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.LowCode.Blazor.LowCode;
using Volo.Abp.Modularity;
using Volo.Abp.LowCode.Blazor.Menus;
using Volo.Abp.Mapperly;
using Volo.Abp.UI.Navigation;
using Volo.Abp.AspNetCore.Components.Web.Theming;
using Volo.Abp.AspNetCore.Components.Web.Theming.Routing;
using System.Reflection;
using Volo.Abp.LowCode.Localization;


namespace Volo.Abp.LowCode.Blazor
{
    [DependsOn(
        typeof(AbpLowCodeApplicationContractsModule),
        typeof(AbpAspNetCoreComponentsWebThemingModule),
        typeof(AbpMapperlyModule)
        )]
    public class AbpLowCodeBlazorModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            // Mappers for this module are discovered through this module type.
            context.Services.AddMapperlyObjectMapper<AbpLowCodeBlazorModule>();

            Configure<AbpNavigationOptions>(options =>
            {
                options.MenuContributors.Add(new LowCodeMenuContributor());
            });
            Configure<AbpRouterOptions>(options =>
            {
                // Without this, the Blazor router would not find routable components in this
                // assembly, such as the /Dynamic/{entityName} host.
                options.AdditionalAssemblies.Add(typeof(AbpLowCodeBlazorModule).Assembly);
            });



            // Adds a second menu contributor whose entries link to routes served by this assembly.
            AddStartupModuleMenus(context);

            Configure<AbpLocalizationOptions>(options =>
            {
                // LowCode texts that are missing fall back to the shared ABP UI resource.
                options.Resources
                    .Get<LowCodeResource>()
                    .AddBaseTypes(typeof(global::Localization.Resources.AbpUi.AbpUiResource));
            });
        }


        private void AddStartupModuleMenus(ServiceConfigurationContext context)
        {
            Configure<AbpNavigationOptions>(options =>
            {
                options.MenuContributors.Add(new DynamicMenuContributor());
            });
        }






    }
}
