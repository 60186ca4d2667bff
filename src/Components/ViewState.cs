/*
 * Groups a view's title, data values, form field definitions and a string-to-string display cache.
 */
using System.Collections.Generic;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.Components;

/// <summary>
/// Record equality compares these collections by reference, not by their contents.
/// </summary>
public record ViewState(
    string Title,
    Dictionary<string, object> Data,
    List<DynamicEntityUiFormPropertyDefinition> Fields,
    Dictionary<string, string> DisplayCache
);
