/*
 * Tests the Blazor-side helpers: the static filter validator, which drops filters whose text does
 * not parse as their type; DynamicUiHelper's parse and format pair; and InputTypeValidator.
 * InputTypeValidator is resolved from the Blazor module's own registrations.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.LowCode;
using Volo.Abp.LowCode.Blazor;
using Volo.Abp.LowCode.Blazor.Helpers;
using Volo.Abp.LowCode.Blazor.LowCode;
using Volo.Abp.LowCode.UI;
using Volo.Abp.Modularity;
using Xunit;

namespace LowCode.Tests;

public class HelperRuleTests
{
    [Fact]
    public void GetValidFilters_Keeps_Only_Values_That_Fit_Their_Type()
    {
        // The null-forgiving operator lets a null value through to the non-nullable Value
        // property.
        DynamicPageGridFilter Filter(string name, EntityPropertyType type, string? value) =>
            new() { Name = name, Type = type, Value = value! };

        // Filters that are rejected: blank text, "abc" as an integer, "1.5.5", a non-date, "-1" as
        // a boolean, the empty GUID, and an enum given by its name instead of its number.
        var filters = new List<DynamicPageGridFilter>
        {
            Filter("Name", EntityPropertyType.String, "  "),
            Filter("Name2", EntityPropertyType.String, "Ada"),
            Filter("Quantity$Min", EntityPropertyType.Integer, "abc"),
            Filter("Quantity$Max", EntityPropertyType.Integer, "12"),
            Filter("Big", EntityPropertyType.Long, "9999999999"),
            Filter("Total$Min", EntityPropertyType.Decimal, "1.5.5"),
            Filter("Date$Min", EntityPropertyType.DateTime, "not a date"),
            Filter("Date$Max", EntityPropertyType.DateTime, "2026-03-02"),
            Filter("IsPaid", EntityPropertyType.Boolean, "-1"),
            Filter("IsVip", EntityPropertyType.Boolean, "True"),
            Filter("CustomerId", EntityPropertyType.Guid, Guid.Empty.ToString()),
            Filter("OrderId", EntityPropertyType.Guid, "0f8fad5b-d9cb-469f-a165-70867728950e"),
            Filter("Status", EntityPropertyType.Enum, "Shipped"),
            Filter("Kind", EntityPropertyType.Enum, "2")
        };

        var valid = DynamicFilterValidator.GetValidFilters(filters);

        // The kept filters stay in their input order.
        Assert.Equal(
            new[] { "Name2=Ada", "Quantity$Max=12", "Big=9999999999", "Date$Max=2026-03-02", "IsVip=True", "OrderId=0f8fad5b-d9cb-469f-a165-70867728950e", "Kind=2" },
            valid.Select(x => x.Name + "=" + x.Value));
    }

    [Fact]
    public void DynamicUiHelper_Parses_And_Formats_Values_For_The_Api()
    {
        Assert.Equal(12.5m, DynamicUiHelper.ParseValue<decimal>("12.5"));
        Assert.Equal(42, DynamicUiHelper.ParseValue<int>("42"));
        // ParseValue returns null for text that does not parse, and for empty text.
        Assert.Null(DynamicUiHelper.ParseValue<int>("4x"));
        Assert.Null(DynamicUiHelper.ParseValue<DateTime>(""));
        Assert.Null(DynamicUiHelper.ParseValue<Guid>("not a guid"));

        Assert.Equal("12.5", DynamicUiHelper.FormatValue<decimal>(12.5m));
        Assert.Null(DynamicUiHelper.FormatValue<int>(null));
        // FormatDate drops the time of day and gives year-month-day.
        Assert.Equal("2026-03-02", DynamicUiHelper.FormatDate(new DateTime(2026, 3, 2, 14, 30, 0)));
        Assert.Null(DynamicUiHelper.FormatDate(null));
    }

    [Fact]
    public void InputTypeValidator_Checks_An_Untyped_Foreign_Key_As_A_Guid_And_Lets_Blank_Pass()
    {
        var validator = new ServiceCollection()
            .AddApplication<AbpLowCodeBlazorModule>()
            .BuildServiceProvider()
            .GetRequiredService<InputTypeValidator>();
        // No Type is set here, but the ForeignKey makes the validator check the text as a GUID;
        // the message uses DisplayName.
        var foreignKey = new DynamicEntityUiFormPropertyDefinition
        {
            Name = "CustomerId",
            DisplayName = "Customer",
            IsRequired = true,
            ForeignKey = new ForeignKeyFormDefinition { EntityName = "Customer", DisplayPropertyName = "Name" }
        };

        Assert.Equal("Customer must be an identifier (GUID).", validator.ValidateInputFormat(foreignKey, "Ada"));
        Assert.Null(validator.ValidateInputFormat(foreignKey, Guid.NewGuid().ToString()));
        // Blank text passes even though IsRequired is true, because this method checks only
        // format.
        Assert.Null(validator.ValidateInputFormat(foreignKey, " "));
        // A property with neither a foreign key nor a set Type accepts any text.
        Assert.Null(validator.ValidateInputFormat(new DynamicEntityUiFormPropertyDefinition { Name = "Notes" }, "anything"));
    }
}
