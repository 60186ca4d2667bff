/*
 * Code-behind for the DynamicPage Razor component, which inherits its behavior from
 * DynamicPageBase and only adds a localizer for the shared ABP UI text resource.
 */
using Blazorise;
using Volo.Abp.LowCode.Blazor.LowCode;
using Microsoft.AspNetCore.Components.Web;
using Volo.Abp.BlazoriseUI.Components;
using Volo.Abp.AspNetCore.Components;
using Volo.Abp;
using Volo.Abp.LowCode.UI;
using Microsoft.AspNetCore.Components;
using Blazorise.DataGrid;
using Microsoft.Extensions.Localization;
using Localization.Resources.AbpUi;

namespace Volo.Abp.LowCode.Blazor.Components;

public partial class DynamicPage : DynamicPageBase
{
    /// <summary>
    /// Blazor sets this property after construction, so it is null in the constructor and usable
    /// from lifecycle methods and rendering.
    /// </summary>
    [Inject]
    private IStringLocalizer<AbpUiResource> UiLocalizer { get; set; }
}
