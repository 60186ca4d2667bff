// Stand-in for the framework's localization: resources with JSON texts, base-type fallback and the localizer factory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace Volo.Abp.Localization;

public class AbpLocalizationOptions
{
    public LocalizationResourceDictionary Resources { get; } = new();

    /// <summary>
    /// The application's own resource, when it sets one.
    /// </summary>
    public Type? DefaultResourceType { get; set; }
}

public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
{
    /// <summary>
    /// The defaultCultureName argument is ignored, and Texts holds a single culture, while the
    /// framework keeps texts per culture and reads those of the current UI culture, falling back to
    /// the default culture.
    /// </summary>
    public LocalizationResource Add<TResource>(string defaultCultureName = "en")
    {
        var resource = new LocalizationResource(typeof(TResource));
        this[typeof(TResource)] = resource;
        return resource;
    }

    public LocalizationResource Get<TResource>() => this[typeof(TResource)];
}

public class LocalizationResource
{
    public Type ResourceType { get; }

    public List<Type> BaseResourceTypes { get; } = new();

    public Dictionary<string, string> Texts { get; } = new();

    public LocalizationResource(Type resourceType)
    {
        ResourceType = resourceType;
    }

    public LocalizationResource AddBaseTypes(params Type[] types)
    {
        BaseResourceTypes.AddRange(types);
        return this;
    }

    /// <summary>
    /// Adds the texts of an embedded JSON file of the form { "texts": { "Key": "Text" } }.
    /// </summary>
    public LocalizationResource AddJson(Assembly assembly, string resourceName)
    {
        using var stream = assembly.GetManifestResourceStream(resourceName)
            ?? throw new FileNotFoundException("Embedded localization file not found: " + resourceName);
        using var document = JsonDocument.Parse(stream);
        foreach (var text in document.RootElement.GetProperty("texts").EnumerateObject())
        {
            Texts[text.Name] = text.Value.GetString()!;
        }

        return this;
    }
}

public class AbpStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly AbpLocalizationOptions _options;

    public AbpStringLocalizerFactory(IOptions<AbpLocalizationOptions> options)
    {
        _options = options.Value;
    }

    public IStringLocalizer Create(Type resourceSource) => new AbpStringLocalizer(_options, resourceSource);

    public IStringLocalizer Create(string baseName, string location) =>
        throw new NotSupportedException("Resources are created by type.");
}

/// <summary>
/// Looks a key up in the resource, then in its base types; a key no resource holds comes back as its own
/// text with ResourceNotFound set.
/// </summary>
public class AbpStringLocalizer : IStringLocalizer
{
    private readonly AbpLocalizationOptions _options;
    private readonly Type _resourceType;

    public AbpStringLocalizer(AbpLocalizationOptions options, Type resourceType)
    {
        _options = options;
        _resourceType = resourceType;
    }

    public LocalizedString this[string name] =>
        FindText(_resourceType, name) is { } value
            ? new LocalizedString(name, value)
            : new LocalizedString(name, name, resourceNotFound: true);

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            var text = this[name];
            return new LocalizedString(name, string.Format(text.Value, arguments), text.ResourceNotFound);
        }
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) =>
        _options.Resources.TryGetValue(_resourceType, out var resource)
            ? resource.Texts.Select(x => new LocalizedString(x.Key, x.Value))
            : Enumerable.Empty<LocalizedString>();

    private string? FindText(Type resourceType, string name)
    {
        if (!_options.Resources.TryGetValue(resourceType, out var resource))
        {
            return null;
        }

        if (resource.Texts.TryGetValue(name, out var value))
        {
            return value;
        }

        return resource.BaseResourceTypes.Select(x => FindText(x, name)).FirstOrDefault(x => x != null);
    }
}
