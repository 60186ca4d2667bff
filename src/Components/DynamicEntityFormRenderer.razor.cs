/*
 * Renders a form for a dynamic entity, validates each field's value in Blazorise validator
 * callbacks and passes foreign-key autocomplete searches up to the parent through a callback.
 * Validation first checks the input format for untyped, numeric, text and JSON fields, then runs
 * the field's configured rules as DataAnnotations attributes that are built on first use and
 * cached in the component. The message of the first failing rule is localized by matching it
 * against the attribute's own placeholder template. Outcomes are written back into the event args,
 * so the validator sees errors without any exception being thrown.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Blazorise;
using Blazorise.Components;
using Microsoft.AspNetCore.Components;
using Volo.Abp.AspNetCore.Components.Web;
using Volo.Abp.LowCode.Blazor.Helpers;
using Volo.Abp.LowCode.Localization;
using Volo.Abp.LowCode.UI;
using Volo.Abp.LowCode.Validation;

namespace Volo.Abp.LowCode.Blazor.Components;

public partial class DynamicEntityFormRenderer : LowCodeComponentBase
{
    [Parameter]
    public List<DynamicEntityUiFormPropertyDefinition> Fields { get; set; } = new();

    [Parameter]
    public Dictionary<string, string?> EntityModel { get; set; } = new();

    [Parameter]
    public Dictionary<string, List<Volo.Abp.NameValue>> ForeignItems { get; set; } = new();

    [Parameter]
    public EventCallback<(string field, string? searchText)> OnForeignKeySearch { get; set; }

    public Validations? ValidationsRef { get; set; }

    [Inject]
    public IValidationMessageLocalizerAttributeFinder ValidationMessageLocalizerAttributeFinder { get; set; } = null!;

    [Inject]
    public InputTypeValidator InputTypeValidator { get; set; } = null!;

    [Inject]
    private AbpBlazorMessageLocalizerHelper<LowCodeResource> LowCodeLocalizer { get; set; } = null!;

    /// <summary>
    /// Entries are only ever added, so each attribute lives as long as the component instance.
    /// </summary>
    private readonly Dictionary<string, ValidationAttribute> _validationAttributeCache = new();

    private void OnValidatorValidating(DynamicEntityUiFormPropertyDefinition field, ValidatorEventArgs e)
    {
        // The default is success, so a field with no format problem and no failing rule passes.
        e.Status = ValidationStatus.Success;

        // A format error returns at once, so the configured rules never run on a malformed value.
        if (field.Type is null or EntityPropertyType.Numeric or EntityPropertyType.Text or EntityPropertyType.Json)
        {
            var formatError = InputTypeValidator.ValidateInputFormat(field, e.Value?.ToString());
            if (formatError != null)
            {
                e.Status = ValidationStatus.Error;
                e.ErrorText = formatError;
                return;
            }
        }

        if (field.Validations == null || !field.Validations.Any())
        {
            return;
        }

        // The whole model dictionary is the object under validation, and the field name is the
        // member, so a result can report which field failed.
        var validationContext = new ValidationContext(EntityModel)
        {
            DisplayName = field.Name,
            MemberName = field.Name,
        };

        foreach (var validation in field.Validations)
        {
            // Cache key is the field's type and the rule's ToString(), so fields of one type whose
            // rules print the same share one attribute instance; a null result is cached too and
            // the rule is skipped afterwards.
            var cachedValidationAttribute = _validationAttributeCache.GetOrAdd(
                field.Type + validation.ToString(),
                _ =>
                    DynamicEntityValidationConfig.CreateValidationAttributeByName(
                        field.Type.GetValueOrDefault(),
                        validation.Type,
                        validation.Args ?? new Dictionary<string, object>()
                    )
            );

            // A rule whose attribute could not be created yields null here and is skipped.
            if (cachedValidationAttribute != null)
            {
                var result = cachedValidationAttribute.GetValidationResult(e.Value, validationContext);
                // Only the first failing rule is reported, because the method returns here and
                // later rules are not checked.
                if (result != ValidationResult.Success && result is not null)
                {
                    var errorMessage = result.ErrorMessage;
                    if (LowCodeLocalizer != null)
                    {
                        // The attribute's template, with its placeholders restored, serves as the
                        // localization key. FindAll pulls the argument values out of the formatted
                        // message, and sorting by the first item puts them in placeholder order.
                        var metadata = ValidationAttributeHelper.RevertErrorMessagePlaceholders(GetValidationAttributeErrorMessage(cachedValidationAttribute));
                        var foundMessages = ValidationMessageLocalizerAttributeFinder
                            .FindAll(errorMessage, metadata)
                            .OrderBy(x => x.Item1);

                        errorMessage = LowCodeLocalizer.Localize(metadata, foundMessages?.Select(x => x.Item2));
                    }

                    e.MemberNames = result.MemberNames;
                    e.Status = ValidationStatus.Error;
                    e.ErrorText = errorMessage;
                    return;
                }
            }
        }
    }

    private static string? GetValidationAttributeErrorMessage(ValidationAttribute validationAttribute)
    {
        // A StringLength attribute with a nonzero minimum and no custom message formats a text
        // that also names the minimum. Its stored string would not match that text, so this
        // template is used instead, with {1} as the maximum and {2} as the minimum.
        if (validationAttribute is StringLengthAttribute stringLengthAttribute && stringLengthAttribute.MinimumLength != 0)
        {
            var customErrorMessageSet = ValidationAttributeHelper.ValidationAttributeCustomErrorMessageSetProperty.GetValue(validationAttribute) as bool?;
            if (customErrorMessageSet != true)
            {
                return ValidationAttributeHelper.SetErrorMessagePlaceholders("The field {0} must be a string with a minimum length of {2} and a maximum length of {1}.");
            }
        }

        return ValidationAttributeHelper.SetErrorMessagePlaceholders(ValidationAttributeHelper.ValidationAttributeErrorMessageStringProperty.GetValue(validationAttribute) as string);
    }

    private async Task OnSearchData(string fieldName, AutocompleteReadDataEventArgs e)
    {
        // A cancelled search returns without notifying the parent.
        if (e.CancellationToken.IsCancellationRequested)
        {
            return;
        }

        if (OnForeignKeySearch.HasDelegate)
        {
            // A null search text is sent as an empty string. Nothing runs after the await, so
            // ConfigureAwait(false) leaves no work waiting on the renderer's context.
            await OnForeignKeySearch.InvokeAsync((fieldName, e.SearchValue ?? string.Empty)).ConfigureAwait(false);
        }
    }
}
