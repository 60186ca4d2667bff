/*
 * Describes everything one dynamic entity page renders: grid filters and columns, its create, edit
 * and view forms, nested child pages, foreign access actions and the current user's permissions.
 * Every collection and form starts non-null.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.LowCode;

public class DynamicBlazorPageModel
{
    public string Name { get; set; } = null!;
    public string Title { get; set; } = null!;

    public List<DynamicPageGridFilter> Filters { get; set; } = new();
    public List<DynamicPageGridColumn> Columns { get; set; } = new();

    public DynamicBlazorEntityCreateFormModel CreationForm { get; set; } = new ();
    public DynamicBlazorEntityEditFormModel EditForm { get; set; } = new();
    public DynamicBlazorEntityViewFormModel ViewForm { get; set; } = new();

    /// <summary>
    /// Pages can nest, so a page tree can be any depth.
    /// </summary>
    public List<DynamicBlazorPageModel> ChildPages { get; set; } = new();
    public List<ForeignAccessActionInfo> ForeignAccessActions { get; set; } = new();

    public DynamicEntityPermissionsInfo Permissions { get; set; } = new();
}

/// <summary>
/// Flags that decide whether create, update and delete actions are offered.
/// </summary>
public class DynamicEntityPermissionsInfo
{
    public bool HasCreatePermission { get; set; }
    public bool HasUpdatePermission { get; set; }
    public bool HasDeletePermission { get; set; }
}

public class DynamicPageGridColumn
{
    public string Title { get; set; } = null!;
    public string PropertyName { get; set; } = null!;
    public bool IsForeignKey { get; set; }
    /// <summary>
    /// Nullable, so a column can carry no declared property type.
    /// </summary>
    public EntityPropertyType? Type { get; set; }
    public string? EnumLocalizationName { get; set; }
}
