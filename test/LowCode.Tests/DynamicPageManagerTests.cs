/*
 * Tests the page manager, which maps an entity's UI definition into the Blazor page model, using
 * the same host services as the UI tests. CreateManager registers a custom edit form for Order
 * before it builds the provider. This lets one test check that the override replaces the edit
 * form's url while the creation form keeps its default.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.LowCode;
using Volo.Abp.LowCode.Blazor.LowCode;
using Xunit;

namespace LowCode.Tests;

public class DynamicPageManagerTests
{
    private static DynamicPageManager CreateManager()
    {
        var services = LowCodeTestContext.AddHostServices(new ServiceCollection());
        // The options change must be made before BuildServiceProvider so that the manager sees it;
        // only Order's EditModal is overridden.
        services.Configure<AbpDynamicEntityUIOptions>(options => options.CustomModalForms.Add(new CustomModalFormConfig
        {
            EntityName = "Order",
            FormName = "EditModal",
            ModalFormUrl = "Orders/CustomEdit"
        }));
        return services.BuildServiceProvider().GetRequiredService<DynamicPageManager>();
    }

    [Fact]
    public async Task GetAsync_Maps_The_Definition_Into_A_Page_Model()
    {
        var page = await CreateManager().GetAsync("Order");

        Assert.Equal("Orders", page.Title);
        // DateTime, Integer and Decimal filters are split into $Min and $Max pairs, while text,
        // foreign-key, enum and boolean filters stay single.
        Assert.Equal(
            new[] { "Code", "CustomerId", "OrderDate$Min", "OrderDate$Max", "Quantity$Min", "Quantity$Max", "Total$Min", "Total$Max", "Status", "IsPaid" },
            page.Filters.Select(x => x.Name));
        // The pair halves are labelled with the property name followed by "(Min)" or "(Max)".
        Assert.Equal("Quantity (Min)", page.Filters.Single(x => x.Name == "Quantity$Min").DisplayName);
        var status = page.Filters.Single(x => x.Name == "Status");
        // Enum values keep their numeric values, here from 0 to 2, along with the localization
        // name used for their display text.
        Assert.Equal(new[] { "Draft=0", "Shipped=1", "Delivered=2" }, status.EnumValues.Select(x => x.Name + "=" + x.Value));
        Assert.Equal("OrderStatus", status.EnumLocalizationName);
        Assert.Equal("Customer", page.Filters.Single(x => x.Name == "CustomerId").ForeignKey.EntityName);

        Assert.Equal("Orders/CustomEdit", page.EditForm.ModalFormUrl);
        // Without an override, a form url follows the pattern Dynamic/CreateModal/{entity}.
        Assert.Equal("Dynamic/CreateModal/Order", page.CreationForm.ModalFormUrl);
        Assert.Equal("OrderLine", Assert.Single(page.ChildPages).Name);
        Assert.True(page.Permissions.HasUpdatePermission);
        // Permissions come through from the definition: update is allowed and delete is not.
        Assert.False(page.Permissions.HasDeletePermission);
        Assert.True(page.Columns.Single(x => x.PropertyName == "CustomerId").IsForeignKey);
    }

    [Fact]
    public async Task GetAsync_Throws_For_An_Unknown_Entity()
    {
        // An unknown entity raises NotSupportedException with the entity name in the message.
        var exception = await Assert.ThrowsAsync<NotSupportedException>(() => CreateManager().GetAsync("Invoice"));

        Assert.Contains("Invoice", exception.Message);
    }

    [Fact]
    public async Task GetForeignKeyViewFormFieldsAsync_Gives_The_Target_View_Fields_Per_Foreign_Key()
    {
        // The result is keyed by foreign-key property name and maps to the target entity's view
        // fields; an unknown entity gives an empty result, not an exception.
        var fields = await CreateManager().GetForeignKeyViewFormFieldsAsync("Order");

        var customerFields = Assert.Single(fields);
        Assert.Equal("CustomerId", customerFields.Key);
        Assert.Equal(new[] { "Name", "Email", "City", "IsVip" }, customerFields.Value.Select(x => x.Name));
        Assert.Empty(await CreateManager().GetForeignKeyViewFormFieldsAsync("Invoice"));
    }
}
