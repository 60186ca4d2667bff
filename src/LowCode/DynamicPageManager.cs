/*
 * Fetches an entity's UI definition from the app service and maps it into a Blazor page model,
 * recursing into child entity definitions so each child gets its own full page model. Range-type
 * filters are split into min/max pairs, and each create, edit and view form gets a modal URL taken
 * from configured custom forms or built from a default pattern. A second entry point collects, for
 * every foreign key field in an entity's view form, the view form fields of the entity it points
 * to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.LowCode.Blazor.Helpers;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.LowCode;

public class DynamicPageManager : ITransientDependency
{
    private readonly IDynamicEntityUIAppService _dynamicEntityUiAppService;
    /// <summary>
    /// Read once from options at construction; its CustomModalForms list is searched each time a
    /// form URL is built.
    /// </summary>
    private readonly AbpDynamicEntityUIOptions _options;


    public DynamicPageManager(
        IOptions<AbpDynamicEntityUIOptions> options,
        IDynamicEntityUIAppService dynamicEntityUiAppService
    )
    {
        _dynamicEntityUiAppService = dynamicEntityUiAppService;
        _options = options.Value;
    }

    public async Task<DynamicBlazorPageModel> GetAsync(string entityName)
    {
        var def = await _dynamicEntityUiAppService.GetUiDefinitionAsync(entityName)
            .ConfigureAwait(false);

        // An unknown entity is an error here, whereas GetForeignKeyViewFormFieldsAsync returns an
        // empty result for the same case.
        if (def == null)
        {
            throw new NotSupportedException("Given entity is not supported: " + entityName);
        }

        return MapToDynamicBlazorPageModel(def);
    }

    /// <summary>
    /// Gets the view form fields of the target entities of FK fields for FK view modal support.
    /// Key = FK source property name, Value = target entity's view form fields.
    /// </summary>
    public async Task<Dictionary<string, List<DynamicEntityUiFormPropertyDefinition>>>
        GetForeignKeyViewFormFieldsAsync(string entityName)
    {
        var result = new Dictionary<string, List<DynamicEntityUiFormPropertyDefinition>>();

        var def = await _dynamicEntityUiAppService.GetUiDefinitionAsync(entityName)
            .ConfigureAwait(false);

        if (def == null)
        {
            return result;
        }

        // Find FK fields in view form
        var fkFields = def.ViewForm.Fields
            .Where(f => f.ForeignKey != null)
            .ToList();

        // Targets are fetched one at a time, one service call per foreign key field, even when
        // several fields point to the same entity.
        foreach (var fkField in fkFields)
        {
            // Any failure for one target is swallowed so the remaining fields still load; that
            // field's key is just absent from the result.
            try
            {
                var targetDef = await _dynamicEntityUiAppService
                    .GetUiDefinitionAsync(fkField.ForeignKey.EntityName)
                    .ConfigureAwait(false);

                // Targets without a view form or field list add no entry.
                if (targetDef?.ViewForm?.Fields != null)
                {
                    // Keyed by the source field name, so callers look up by the foreign key
                    // property, not by the target entity name.
                    result[fkField.Name] = targetDef.ViewForm.Fields;
                }
            }
            catch
            {
                // Skip if target entity is not available
            }
        }

        return result;
    }

    private DynamicBlazorPageModel MapToDynamicBlazorPageModel(
        DynamicEntityUiDefinitionDto definition)
    {
        // Form field lists are assigned from the definition as they are, while columns, actions
        // and permissions are copied into new objects.
        return new DynamicBlazorPageModel
        {
            Name = definition.Name,
            Title = definition.Title,
            Filters = GetFilters(definition),
            Columns = definition.Columns.Select(x => new DynamicPageGridColumn
            {
                Title = x.Title,
                PropertyName = x.PropertyName,
                Type = x.Type,
                IsForeignKey = x.IsForeignKey,
                EnumLocalizationName = x.EnumLocalizationName
            }).ToList(),
            CreationForm = new DynamicBlazorEntityCreateFormModel
            {
                Fields = definition.CreationForm.Fields,
                ModalFormUrl = GetModalFormUrl(definition.Name, "CreateModal")
            },
            EditForm = new DynamicBlazorEntityEditFormModel
            {
                Fields = definition.EditForm.Fields,
                ModalFormUrl = GetModalFormUrl(definition.Name, "EditModal")
            },
            ViewForm = new DynamicBlazorEntityViewFormModel
            {
                Fields = definition.ViewForm.Fields,
                ModalFormUrl = GetModalFormUrl(definition.Name, "ViewModal")
            },
            ChildPages = CreatePageModels(definition.Childs),
            ForeignAccessActions = MapForeignAccessActions(definition.ForeignAccessActions),
            Permissions = MapPermissions(definition)
        };
    }

    /// <summary>
    /// CanEdit maps to HasUpdatePermission; Permissions must be non-null.
    /// </summary>
    private static DynamicEntityPermissionsInfo MapPermissions(DynamicEntityUiDefinitionDto definition)
    {
        return new DynamicEntityPermissionsInfo
        {
            HasCreatePermission = definition.Permissions.CanCreate,
            HasUpdatePermission = definition.Permissions.CanEdit,
            HasDeletePermission = definition.Permissions.CanDelete
        };
    }

    private static List<ForeignAccessActionInfo> MapForeignAccessActions(
        List<ForeignAccessActionDto> actions)
    {
        return actions.Select(x => new ForeignAccessActionInfo
        {
            SourceEntityName = x.SourceEntityName,
            SourcePropertyName = x.SourcePropertyName,
            Title = x.Title,
            Access = x.Access
        }).ToList();
    }

    /// <summary>
    /// Each child goes back through MapToDynamicBlazorPageModel, so nesting is mapped to any depth
    /// and child modal URLs use the child's own name; the list must be non-null.
    /// </summary>
    private List<DynamicBlazorPageModel> CreatePageModels(List<DynamicEntityUiDefinitionDto> childs)
    {
        var childPages = new List<DynamicBlazorPageModel>();

        foreach (var child in childs)
        {
            childPages.Add(MapToDynamicBlazorPageModel(child));
        }

        return childPages;
    }

    private static List<DynamicPageGridFilter> GetFilters(DynamicEntityUiDefinitionDto definition)
    {
        var dynamicPageGridFilters = new List<DynamicPageGridFilter>();
        foreach (var filter in definition.Filters)
        {
            var entityType = filter.Type.GetOrDefault();

            // Integer, Long, Decimal and DateTime filters become a Min and a Max filter: an
            // Integer filter named Age with no display name gives Age plus each suffix, shown as
            // "Age (Min)" and "Age (Max)"; these pairs drop enum and foreign key data, enums keep
            // their values as strings such as 2 becoming "2", and other types keep their foreign
            // key but may have a null display name.
            if (entityType == EntityPropertyType.Integer ||
                entityType == EntityPropertyType.Long ||
                entityType == EntityPropertyType.Decimal ||
                entityType == EntityPropertyType.DateTime)
            {
                // Create Min filter
                dynamicPageGridFilters.Add(new DynamicPageGridFilter
                {
                    Name = filter.Name + DynamicFilterConstants.MinSuffix,
                    DisplayName = (filter.DisplayName ?? filter.Name) + " (Min)",
                    Type = entityType
                });

                // Create Max filter
                dynamicPageGridFilters.Add(new DynamicPageGridFilter
                {
                    Name = filter.Name + DynamicFilterConstants.MaxSuffix,
                    DisplayName = (filter.DisplayName ?? filter.Name) + " (Max)",
                    Type = entityType
                });
            }
            else if (entityType == EntityPropertyType.Enum)
            {
                // Create single filter with enum values
                dynamicPageGridFilters.Add(new DynamicPageGridFilter
                {
                    Name = filter.Name,
                    DisplayName = filter.DisplayName,
                    Type = entityType,
                    EnumValues = filter.EnumValues
                        ?.Select(x => new NameValue(x.Name, x.Value.ToString()))
                        .ToList(),
                    EnumLocalizationName = filter.EnumLocalizationName
                });
            }
            else
            {
                // Create single filter
                dynamicPageGridFilters.Add(new DynamicPageGridFilter
                {
                    Name = filter.Name,
                    DisplayName = filter.DisplayName,
                    Type = entityType,
                    ForeignKey = filter.ForeignKey
                });
            }
        }

        return dynamicPageGridFilters;
    }

    private string GetModalFormUrl(string entityName, string formName)
    {
        // The first configured entry matching both entity and form name wins; with none, Product's
        // edit form gets "Dynamic/EditModal/Product".
        var customFormConfig = _options.CustomModalForms.FirstOrDefault(x =>
            x.EntityName == entityName && x.FormName == formName);

        // An entry whose URL is null falls back to the default pattern.
        if (customFormConfig?.ModalFormUrl != null)
        {
            return customFormConfig.ModalFormUrl;
        }

        return "Dynamic/" + formName + "/" + entityName;
    }
}
