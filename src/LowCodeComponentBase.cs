/*
 * Base for low-code components: sets LowCodeResource as the default resource for L and adds an
 * application-wide localizer built lazily from the configured default resource. Enum values are
 * looked up in the application resource first, then in LowCodeResource, and otherwise come back
 * unchanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Volo.Abp.AspNetCore.Components;
using Volo.Abp.Localization;
using Volo.Abp.LowCode.Localization;


namespace Volo.Abp.LowCode.Blazor;

public abstract class LowCodeComponentBase : AbpComponentBase
{

    [Inject]
    protected IOptions<AbpLocalizationOptions> LocalizationOptions { get; set; }

    /// <summary>
    /// Created on first use and cached, so the options are read only once for each component
    /// instance.
    /// </summary>
    protected IStringLocalizer AppLocalizer
    {
        get
        {
            if (_appLocalizer == null)
            {
                // Falls back to LowCodeResource when the application sets no default resource.
                var defaultResourceType =
                    LocalizationOptions.Value.DefaultResourceType ??
                    typeof(LowCodeResource);

                _appLocalizer = StringLocalizerFactory
                    .Create(defaultResourceType);
            }

            return _appLocalizer;
        }
    }

    private IStringLocalizer _appLocalizer;

    protected LowCodeComponentBase()
    {
        LocalizationResource = typeof(LowCodeResource);
    }

    /// <summary>
    /// Example: name "Status" and value "Active" give the key "Enum:Status.Active"; if neither
    /// localizer has that key, "Active" is returned.
    /// </summary>
    protected string GetLocalizedEnumValue(
        string enumLocalizationName,
        string enumValue)
    {
        var key =
            $"Enum:{enumLocalizationName}.{enumValue}";

        var loc =
            AppLocalizer[key];

        if (!loc.ResourceNotFound)
            return loc.Value;

        // Second attempt uses L, which reads LowCodeResource as set in the constructor.
        loc = L[key];

        if (!loc.ResourceNotFound)
            return loc.Value;

        return enumValue;
    }
}
