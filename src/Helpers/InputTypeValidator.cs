/*
 * Adapts a form field definition to the shared input format validator, resolving the field's type,
 * label, optionality and enum values before delegating.
 */
using System.Linq;
using Volo.Abp.DependencyInjection;
using Volo.Abp.LowCode.UI;
using Volo.Abp.LowCode.Validation;

namespace Volo.Abp.LowCode.Blazor.Helpers;

public class InputTypeValidator : ITransientDependency
{
    private readonly SharedInputTypeValidator _sharedValidator;

    public InputTypeValidator(SharedInputTypeValidator sharedValidator)
    {
        _sharedValidator = sharedValidator;
    }

    public string ValidateInputFormat(DynamicEntityUiFormPropertyDefinition field, string value)
    {
        // Blank input returns null without reaching the shared validator.
        if (string.IsNullOrWhiteSpace(value))
            return null;

        // A field with no explicit type is checked as a Guid when it has a foreign key, otherwise
        // as a string.
        var type = field.Type ?? (field.ForeignKey != null ? EntityPropertyType.Guid : EntityPropertyType.String);

        var enumValues = field.EnumValues?.Select(x => new NameValue<int>(x.Name, x.Value)).ToList();

        return _sharedValidator.ValidateInputFormat(
            field.DisplayName ?? field.Name,
            type,
            !field.IsRequired,
            enumValues,
            value);
    }
}
