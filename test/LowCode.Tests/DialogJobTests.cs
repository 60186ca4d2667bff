/*
 * Drives the entity page's create, edit, view, delete, child-list and foreign-access dialogs
 * through bUnit against the in-memory server, and checks both the markup and the stored records.
 * Each test renders DynamicPage through RenderEntity, which waits until the grid has rows. It then
 * opens a dialog with a row action or the New button, and Dialog picks the topmost open modal.
 * Store counts and AppService reads confirm what reached the server. The Notifications and Errors
 * lists record the messages shown to the user. Two tests register PooledAppService so that saves
 * and deletes finish off the calling thread.
 */
using Bunit;
using LowCodeServer;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.LowCode;
using Volo.Abp.LowCode.Blazor.Components;
using Xunit;

namespace LowCode.Tests;

public class DialogJobTests : LowCodeTestContext
{
    /// <summary>
    /// These ids must match records in the shipped definitions, because the tests compare stored
    /// keys with them.
    /// </summary>
    private static readonly Guid AdaId = Guid.Parse("11111111-0000-0000-0000-000000000001");
    private static readonly Guid FirstOrderId = Guid.Parse("22222222-0000-0000-0000-000000000001");

    /// <summary>
    /// Matches a form group by its label text, trimmed and with a trailing required-marker '*'
    /// removed; Single throws if no group or more than one group has that label.
    /// </summary>
    private static AngleSharp.Dom.IElement Input(AngleSharp.Dom.IElement dialog, string label) =>
        dialog.QuerySelectorAll(".mb-3").Single(x => x.QuerySelector("label")!.TextContent.Trim().TrimEnd('*') == label).QuerySelector("input")!;

    /// <summary>
    /// paged: false makes TotalCount cover every stored record, not just one page.
    /// </summary>
    private long Count(string entityName) =>
        Store.GetList(entityName, new DynamicEntityListRequestDto(), paged: false).TotalCount;

    [Fact]
    public void Create_Stores_A_Valid_Record_And_Refuses_A_Broken_Rule()
    {
        var cut = RenderEntity<DynamicPage>("Customer");
        cut.FindAll("button").First(x => x.TextContent.Trim() == "New").Click();

        // Submitting the empty form shows the required-field message and keeps the dialog open.
        Dialog(cut).QuerySelector("button[type=submit]")!.Click();
        cut.WaitForAssertion(() => Assert.Contains("The Name field is required.", Dialog(cut).TextContent));
        Change(Input(Dialog(cut), "Name"), "Barbara Liskov");
        Change(Input(Dialog(cut), "Email"), "not-an-email");
        Dialog(cut).QuerySelector("button[type=submit]")!.Click();
        cut.WaitForAssertion(() => Assert.Contains("The Email field is not a valid e-mail address.", Dialog(cut).TextContent));
        // Neither refused submit reached the store: the three shipped customers are still the only
        // ones.
        Assert.Equal(3, Count("Customer"));

        Change(Input(Dialog(cut), "Email"), "barbara@example.com");
        Dialog(cut).QuerySelector("button[type=submit]")!.Click();

        // After a valid submit the new name appears in the grid, the count rises to 4 and no modal
        // is left showing.
        cut.WaitForAssertion(() => Assert.Contains("Barbara Liskov", Column(cut, 1)));
        Assert.Equal(4, Count("Customer"));
        Assert.Equal("Created successfully", Notifications.Last());
        Assert.Empty(cut.FindAll(".modal.show"));
    }

    [Fact]
    public async Task Edit_Loads_The_Record_With_The_Foreign_Key_Text_And_Stores_The_Change()
    {
        // This registration comes after the host services, so it wins when
        // IDynamicEntityAppService is resolved; it must precede rendering because the page
        // resolves the service when it renders.
        Services.AddTransient<IDynamicEntityAppService, PooledAppService>();
        var cut = RenderEntity<DynamicPage>("Order");
        RowAction(cut, 0, "Edit");

        // The Customer input shows the related record's display text, not its GUID;
        // WaitForAssertion is needed because the record loads asynchronously.
        cut.WaitForAssertion(() => Assert.Equal("Ada Lovelace", Input(Dialog(cut), "Customer").GetAttribute("value")));
        Assert.Equal("ORD-001", Input(Dialog(cut), "Code").GetAttribute("value"));
        Change(Input(Dialog(cut), "Code"), "ORD-011");
        Dialog(cut).QuerySelector("button[type=submit]")!.Click();

        cut.WaitForAssertion(() => Assert.Contains("ORD-011", Column(cut, 1)));
        var stored = await AppService.GetAsync("Order", FirstOrderId);
        // The stored CustomerId is still the key, so showing display text in the input did not
        // overwrite the foreign key.
        Assert.Equal(("ORD-011", AdaId), (stored["Code"], stored["CustomerId"]));
        Assert.Equal("Saved successfully", Notifications.Last());
        Assert.Empty(Errors);
    }

    [Fact]
    public void View_Shows_Ordered_Fields_With_Badges_And_Follows_A_Foreign_Key_And_Back()
    {
        var cut = RenderEntity<DynamicPage>("Order");
        RowAction(cut, 0, "View");

        // The view labels, read from the small elements, come in a different order from the
        // property order in the CSV export header.
        cut.WaitForAssertion(() => Assert.Equal(
            new[] { "Code", "OrderDate", "CustomerId", "IsPaid", "Notes", "Quantity", "Status", "Total" },
            Dialog(cut).QuerySelectorAll("small").Select(x => x.TextContent)));
        // Boolean and enum values are shown as badges: "Yes" for paid and the status name.
        Assert.Equal(new[] { "Yes", "Delivered" }, Dialog(cut).QuerySelectorAll(".badge").Select(x => x.TextContent));

        // The titled link follows the foreign key into a nested view; the breadcrumb then shows
        // Orders as a link and Customers as the active item.
        Dialog(cut).QuerySelector("a[title]")!.Click();
        cut.WaitForAssertion(() => Assert.Equal("Orders", Dialog(cut).QuerySelector(".breadcrumb-item a")!.TextContent));
        Assert.Equal("Customers", Dialog(cut).QuerySelector(".breadcrumb-item.active")!.TextContent);
        Assert.Contains("ada@example.com", Dialog(cut).TextContent);

        // The first button in the modal header leads back to the Orders view.
        Dialog(cut).QuerySelector(".modal-header button")!.Click();
        cut.WaitForAssertion(() => Assert.Equal("Orders", Dialog(cut).QuerySelector(".modal-header h5")!.TextContent));
    }

    [Fact]
    public void Delete_Removes_The_Record_And_Its_Row()
    {
        Services.AddTransient<IDynamicEntityAppService, PooledAppService>();
        var cut = RenderEntity<DynamicPage>("Customer");
        RowAction(cut, 1, "Delete");

        // Deleting row 1 leaves the other two customers in the grid and two records in the store.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Ada Lovelace", "Grace Hopper" }, Column(cut, 1)));
        Assert.Equal(2, Count("Customer"));
        Assert.Equal("Deleted successfully", Notifications.Last());
        Assert.Empty(Errors);
    }

    [Fact]
    public void Child_List_Is_Limited_To_The_Parent_And_New_Stores_The_Parent_Key()
    {
        var cut = RenderEntity<DynamicPage>("Order");
        RowAction(cut, 0, "Order lines");

        // The "Order lines" action opens a grid in a dialog that holds only the first order's
        // lines.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Notebook", "Pen" }, Column(cut, 1, inDialog: true)));
        // Dialog now returns the child-list dialog; after the click it returns the new form,
        // because Dialog takes the last open modal.
        Dialog(cut).QuerySelectorAll("button").First(x => x.TextContent.Trim() == "New").Click();
        // The new child form carries the parent key in a hidden OrderId input, which is then saved
        // with the record.
        Assert.Equal(FirstOrderId.ToString(), Dialog(cut).QuerySelector("input[type=hidden][data-field-name=OrderId]")!.GetAttribute("value"));
        Change(Input(Dialog(cut), "Product"), "Stapler");
        Dialog(cut).QuerySelector("button[type=submit]")!.Click();

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Notebook", "Pen", "Stapler" }, Column(cut, 1, inDialog: true)));
        var stored = Store.GetList("OrderLine", new DynamicEntityListRequestDto { SearchText = "Stapler" }, paged: false).Items.Single();
        Assert.Equal(FirstOrderId, stored["OrderId"]);
    }

    [Fact]
    public void Foreign_Access_Lists_The_Source_Records_Read_Only()
    {
        var cut = RenderEntity<DynamicPage>("Customer");
        RowAction(cut, 0, "Orders");

        // Foreign access lists the customer's orders but offers no New button.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "ORD-001", "ORD-003" }, Column(cut, 1, inDialog: true)));
        Assert.DoesNotContain(Dialog(cut).QuerySelectorAll("button"), x => x.TextContent.Trim() == "New");
        // The row actions are limited to View and the child list, with no Edit or Delete.
        Assert.Equal(new[] { "View", "Order lines" },
            Rows(cut, inDialog: true)[0].QuerySelectorAll("button.dropdown-item").Select(x => x.TextContent));
    }

    [Fact]
    public void A_Failing_Save_Reports_The_Server_Text_And_Keeps_The_Dialog()
    {
        var cut = RenderEntity<DynamicPage>("Customer");
        RowAction(cut, 0, "Edit");
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".modal.show")));
        Change(Input(Dialog(cut), "City"), "Paris");
        // The record is deleted between opening the dialog and submitting it, so the update fails
        // on the server.
        Store.Delete("Customer", AdaId);

        Dialog(cut).QuerySelector("button[type=submit]")!.Click();

        // The server's error text reaches the message service as it was sent.
        cut.WaitForAssertion(() => Assert.Equal($"There is no Customer with the id {AdaId}.", Errors.Last()));
        // The dialog stays open with the user's edit intact.
        Assert.Equal("Paris", Input(Dialog(cut), "City").GetAttribute("value"));
    }

    /// <summary>
    /// The server stand-in with its saves and deletes answered on a pool thread, as a remote server's answers come.
    /// </summary>
    private class PooledAppService(DynamicEntityStore store) : DynamicEntityAppService(store), IDynamicEntityAppService
    {
        /// <summary>
        /// Because of new, these methods hide the base ones, and re-listing
        /// IDynamicEntityAppService makes interface calls reach them; Task.Run completes the save
        /// on a pool thread rather than inline.
        /// </summary>
        public new Task<DynamicEntityDto> UpdateAsync(string entityName, DynamicEntityUpdateInput input) =>
            Task.Run(() => base.UpdateAsync(entityName, input));

        public new Task DeleteAsync(string entityName, Guid id, ForeignAccessContextDto? foreignAccessContext = null) =>
            Task.Run(() => base.DeleteAsync(entityName, id, foreignAccessContext));
    }
}
