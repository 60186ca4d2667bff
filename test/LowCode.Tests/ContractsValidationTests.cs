/*
 * Tests the contracts module's shared input-format validator and its validation-attribute factory.
 * Each test builds its own service provider from the contracts module and takes the validator from
 * it. ValidateInputFormat returns null when the text fits the property type, and otherwise returns
 * a message that starts with the field name. The factory is a static method that turns a rule name
 * and a dictionary of arguments into a DataAnnotations attribute.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.LowCode;
using Volo.Abp.LowCode.Validation;
using Volo.Abp.Modularity;
using Xunit;

namespace LowCode.Tests;

public class ContractsValidationTests
{
    /// <summary>
    /// Builds a new container on every call, so tests share no validator state; GetRequiredService
    /// throws if the module no longer registers SharedInputTypeValidator.
    /// </summary>
    private static SharedInputTypeValidator CreateValidator() =>
        new ServiceCollection()
            .AddApplication<AbpLowCodeApplicationContractsModule>()
            .BuildServiceProvider()
            .GetRequiredService<SharedInputTypeValidator>();

    /// <summary>
    /// Every case here passes isNullable true, so the blank-text rule never applies and only the
    /// format check can produce the message; Integer and Long share one message, as do Decimal and
    /// Numeric.
    /// </summary>
    [Theory]
    [InlineData(EntityPropertyType.Integer, "12.5", "Age must be a whole number.")]
    [InlineData(EntityPropertyType.Long, "x", "Age must be a whole number.")]
    [InlineData(EntityPropertyType.Decimal, "1.2.3", "Age must be a number.")]
    [InlineData(EntityPropertyType.Numeric, "ten", "Age must be a number.")]
    [InlineData(EntityPropertyType.DateTime, "2024-13-40", "Age must be a date.")]
    [InlineData(EntityPropertyType.Boolean, "yes", "Age must be true or false.")]
    [InlineData(EntityPropertyType.Guid, "1234", "Age must be an identifier (GUID).")]
    [InlineData(EntityPropertyType.Enum, "3", "Age must be one of: 1 (Low), 2 (High).")]
    [InlineData(EntityPropertyType.Json, "{\"a\":", "Age must be well-formed JSON.")]
    public void ValidateInputFormat_Rejects_Text_That_Does_Not_Fit_The_Type(EntityPropertyType type, string value, string message)
    {
        // The enum list is passed to every case, and the Enum case's message lists it as "value
        // (name)" pairs in list order, so "3", which is neither 1 nor 2, is rejected.
        var enumValues = new List<NameValue<int>> { new("Low", 1), new("High", 2) };
        var validator = CreateValidator();

        // Argument order is field name, type, nullable flag, enum values, then the raw text.
        Assert.Equal(message, validator.ValidateInputFormat("Age", type, true, enumValues, value));
    }

    /// <summary>
    /// These cases pass isNullable false, so the text must pass on its format alone; String and
    /// Text take any text, even "12.5" or an unbalanced brace.
    /// </summary>
    [Theory]
    [InlineData(EntityPropertyType.Integer, "-42")]
    [InlineData(EntityPropertyType.Decimal, "1234.56")]
    [InlineData(EntityPropertyType.DateTime, "2024-03-02")]
    [InlineData(EntityPropertyType.Boolean, "False")]
    [InlineData(EntityPropertyType.Guid, "0f8fad5b-d9cb-469f-a165-70867728950e")]
    [InlineData(EntityPropertyType.Enum, "2")]
    [InlineData(EntityPropertyType.Json, "{\"a\": [1, 2]}")]
    [InlineData(EntityPropertyType.String, "any { text")]
    [InlineData(EntityPropertyType.Text, "12.5")]
    public void ValidateInputFormat_Accepts_Text_That_Fits_The_Type(EntityPropertyType type, string value)
    {
        var enumValues = new List<NameValue<int>> { new("Low", 1), new("High", 2) };

        Assert.Null(CreateValidator().ValidateInputFormat("Age", type, false, enumValues, value));
    }

    [Fact]
    public void ValidateInputFormat_Blank_Text_Fits_Only_A_Nullable_Property()
    {
        var validator = CreateValidator();

        // Whitespace-only text counts as blank, and a blank value on a nullable property gives
        // null; a null enum list is accepted when the type is not Enum.
        Assert.Null(validator.ValidateInputFormat("Age", EntityPropertyType.Integer, true, null, " "));
        // Blank text on a non-nullable property gives the "is required" message instead of a
        // format message.
        Assert.Equal("Age is required.", validator.ValidateInputFormat("Age", EntityPropertyType.Integer, false, null, ""));
    }

    [Fact]
    public void CreateValidationAttributeByName_Builds_The_Rule_With_Its_Arguments()
    {
        // Argument values may come in as different types: the int 2 and the string "5" both end up
        // as integer lengths on the attribute.
        var stringLength = Assert.IsType<StringLengthAttribute>(DynamicEntityValidationConfig.CreateValidationAttributeByName(
            EntityPropertyType.String, "stringLength", new Dictionary<string, object> { ["minimumLength"] = 2, ["maximumLength"] = "5" }));
        Assert.Equal(2, stringLength.MinimumLength);
        Assert.Equal(5, stringLength.MaximumLength);

        // A double 0.5 minimum and an int 10 maximum give a range attribute that works on
        // decimals.
        var range = DynamicEntityValidationConfig.CreateValidationAttributeByName(
            EntityPropertyType.Decimal, "range", new Dictionary<string, object> { ["minimum"] = 0.5, ["maximum"] = 10 })!;
        // The maximum is inclusive, so 10m passes, while 0.4m falls below 0.5 and fails.
        Assert.True(range.IsValid(10m));
        Assert.False(range.IsValid(0.4m));

        // An unrecognised rule name gives null rather than an exception.
        Assert.Null(DynamicEntityValidationConfig.CreateValidationAttributeByName(
            EntityPropertyType.String, "unknownRule", new Dictionary<string, object>()));
    }
}
