// Stand-in for the framework's component base class: localizer L, notifications and error reporting.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.AspNetCore.Components.Notifications;

namespace Volo.Abp.AspNetCore.Components;

public abstract class AbpComponentBase : ComponentBase, IDisposable
{
    [Inject]
    protected IStringLocalizerFactory StringLocalizerFactory { get; set; } = null!;

    [Inject]
    protected IUiNotificationService Notify { get; set; } = null!;

    [Inject]
    protected IUiMessageService Message { get; set; } = null!;

    /// <summary>
    /// The resource that L reads; a derived class sets it in its constructor.
    /// </summary>
    protected Type? LocalizationResource { get; set; }

    private IStringLocalizer? _localizer;

    protected IStringLocalizer L => _localizer ??= StringLocalizerFactory.Create(LocalizationResource ?? GetType());

    /// <summary>
    /// Reports the error's text to the user through the message service.
    /// </summary>
    protected virtual async Task HandleErrorAsync(Exception exception)
    {
        await Message.Error(exception.Message).ConfigureAwait(false);
    }

    public virtual void Dispose()
    {
    }
}
