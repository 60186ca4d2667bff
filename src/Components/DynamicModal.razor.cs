/*
 * Resets the dynamic page's listing state each time the modal opens, reruns the base
 * initialization on that fresh state, then shows the Blazorise modal, routing any exception to the
 * error handler.
 */
using System;
using System.Dynamic;
using System.Threading.Tasks;
using Blazorise;
using Blazorise.DataGrid;
using Microsoft.AspNetCore.Components;
using Volo.Abp.LowCode.Blazor.LowCode;
using Volo.Abp.LowCode.UI;
using Volo.Abp.AspNetCore.Components.Messages;
using Microsoft.Extensions.Localization;
using Localization.Resources.AbpUi;

namespace Volo.Abp.LowCode.Blazor.Components;

public partial class DynamicModal : DynamicPageBase
{
    [Inject] private IStringLocalizer<AbpUiResource> UiLocalizer { get; set; }

    protected Modal ModalRef { get; set; } = default!;
    protected bool IsModalInitialized { get; set; }

    /// <summary>
    /// Skips the base initialization on first render, so data loads only when ShowAsync runs.
    /// </summary>
    protected override Task OnInitializedAsync() => Task.CompletedTask;

    public async Task ShowAsync()
    {
        try
        {
            // Clears records, paging, sorting and the list request so a reopened modal starts
            // empty.
            DynamicRecords.Clear();
            PageModel = new DynamicBlazorPageModel();
            CurrentPage = 1;
            TotalCount = null;
            CurrentSorting.Clear();
            GetListInput = new DynamicEntityListRequestDto();

            IsModalInitialized = true;

            // Runs after the reset so the base loads into the new state.
            await base.OnInitializedAsync();
            await InvokeAsync(StateHasChanged);
            await ModalRef.Show();
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected Task OnModalClosing(ModalClosingEventArgs eventArgs)
    {
        // Leaves eventArgs untouched, so closing proceeds.
        return Task.CompletedTask;
    }
}
