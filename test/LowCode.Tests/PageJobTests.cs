/*
 * Tests page-level behaviour: the main menu, paging and sorting, search and advanced filters,
 * foreign-key cells, export, and enum display text. The lookup component is also tested on its
 * own. Several tests first add records through AppService, which shares the store with the
 * rendered page. Export is checked twice: once through the url the page navigates to, and once by
 * feeding that url's query to the exporter.
 */
using Bunit;
using LowCodeServer;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.LowCode;
using Volo.Abp.LowCode.Blazor.Components;
using Volo.Abp.LowCode.Blazor.Pages.Dynamic;
using Volo.Abp.UI.Navigation;
using Xunit;

namespace LowCode.Tests;

public class PageJobTests : LowCodeTestContext
{
    [Fact]
    public async Task Menu_Has_One_Item_Per_Entity_The_Server_Lists()
    {
        var menu = await Services.GetRequiredService<IMenuManager>().GetAsync(StandardMenus.Main);

        // The menu has one item per entity whose HasMenu is set, with a url of the form
        // ~/Dynamic/{Name}.
        Assert.Equal(new[] { "Customers ~/Dynamic/Customer", "Orders ~/Dynamic/Order" }, menu.Items.Select(x => x.DisplayName + " " + x.Url));
    }

    [Fact]
    public async Task Page_Shows_Title_And_Rows_And_Asks_For_Other_Pages_And_Orders()
    {
        // Nine added customers plus the three shipped ones make 12 records, so with 10 rows per
        // page, page 1 has 10 rows and page 2 has the last two Zed names.
        for (var i = 0; i < 9; i++)
        {
            await AppService.CreateAsync("Customer", new DynamicEntityCreateInput { Properties = { ["Name"] = $"Zed {i}" } });
        }

        var cut = RenderEntity<DynamicPageHost>("Customer");

        Assert.Equal("Customers", cut.Find("h3").TextContent.Trim());
        Assert.Equal("Ada Lovelace", Column(cut, 1)[0]);
        Assert.Equal(10, Rows(cut).Count);

        cut.FindAll(".page-link").Single(x => x.TextContent == "2").Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Zed 7", "Zed 8" }, Column(cut, 1)));

        // The first click sorts by name ascending; the header is then found again because its text
        // changes, and the second click sorts descending.
        var nameHeader = cut.FindAll("th").Single(x => x.TextContent.Trim() == "Name");
        nameHeader.Click();
        cut.FindAll("th").Single(x => x.TextContent.StartsWith("Name")).Click();
        // The list is still on page 2, so after a descending sort of the 12 names it shows the
        // last two, both starting with "A".
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Alan Turing", "Ada Lovelace" }, Column(cut, 1)));
    }

    [Fact]
    public async Task Search_And_Filters_Narrow_The_Rows()
    {
        // The four shipped orders plus this one make 5 rows.
        await AppService.CreateAsync("Order", new DynamicEntityCreateInput { Properties = { ["Code"] = "TMP-100", ["Quantity"] = "50", ["Status"] = "0", ["IsPaid"] = "False" } });
        var cut = RenderEntity<DynamicPage>("Order");
        // "abc" is not a whole number, so the filter is dropped and Enter leaves all 5 rows.
        IElementFilter("Quantity (Max)").Change("abc");
        IElementFilter("Quantity (Max)").KeyUp("Enter");
        Assert.Equal(5, Rows(cut).Count);

        // The search is case-insensitive, so "ord-00" matches the four ORD codes but not TMP-100.
        cut.Find(".card input[placeholder=Search]").Change("ord-00");
        cut.Find(".card button.btn-primary").Click();
        cut.WaitForAssertion(() => Assert.Equal(4, Rows(cut).Count));

        IElementFilter("Quantity (Min)").Change("5");
        IElementFilter("Quantity (Min)").KeyUp("Enter");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "ORD-003", "ORD-004" }, Column(cut, 1)));

        // The select filters apply on change, without Enter; unpaid orders with status 0 leave
        // ORD-003.
        IElementFilter("Paid", "select").Change("False");
        IElementFilter("Status", "select").Change("0");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "ORD-003" }, Column(cut, 1)));

        // Finds a filter control by its exact label in the advanced filter section.
        AngleSharp.Dom.IElement IElementFilter(string label, string tag = "input") =>
            cut.FindAll("#AdvancedFilterSection .mb-3").Single(x => x.QuerySelector("label")!.TextContent == label).QuerySelector(tag)!;
    }

    [Fact]
    public void Foreign_Key_Cell_Shows_Display_Value_And_Quick_Look_And_Opens_The_Related_Record()
    {
        var cut = RenderEntity<DynamicPage>("Order");

        // Cell 2 is the Customer column; its tooltip shows the display name in capitals and one
        // line per field.
        var cell = Rows(cut)[0].Children[2];
        Assert.Equal("Ada Lovelace", cell.TextContent.Trim());
        var tooltip = cell.QuerySelector("[title]")!.GetAttribute("title")!;
        Assert.Contains("ADA LOVELACE", tooltip);
        Assert.Contains("Email: ada@example.com", tooltip);

        cell.QuerySelector("a")!.Click();

        cut.WaitForAssertion(() => Assert.Contains("Customers", Dialog(cut).QuerySelector(".modal-header")!.TextContent));
        Assert.Contains("London", Dialog(cut).TextContent);
    }

    [Fact]
    public void Export_Sends_The_Browser_To_The_Export_Url_That_Answers_The_Filtered_Rows()
    {
        var cut = RenderEntity<DynamicPage>("Order");
        cut.Find(".card input[placeholder=Search]").Change("ORD-00");
        // A paid filter combined with the search leaves two rows.
        cut.FindAll("#AdvancedFilterSection .mb-3").Single(x => x.TextContent.StartsWith("Paid")).QuerySelector("select")!.Change("True");
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Count));

        cut.FindAll(".dropdown-toggle").First(x => x.TextContent.Contains("Export")).Click();
        cut.FindAll("button.dropdown-item").First(x => x.TextContent == "CSV").Click();

        var uri = new Uri(Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri);
        // Export navigates the browser to the entity's export-as-csv url rather than downloading
        // through the component.
        Assert.Equal("/api/low-code/entities/Order/export-as-csv", uri.AbsolutePath);
        var query = QueryHelpers.ParseQuery(uri.Query);
        // The query encodes indexed filter names and values, the sort (Code, though no sort was
        // chosen) and the search text.
        Assert.Equal(new[] { "IsPaid", "True", "Code", "ORD-00" },
            new[] { query["filters[0].name"], query["filters[0].value"], query["sortings[0].name"], query["searchText"] }.Select(x => x.ToString()));

        // Passing the same query to the exporter shows the server returns the same two rows; the
        // header follows the definition's property order.
        var file = Services.GetRequiredService<DynamicEntityExporter>().Export("Order", query, excel: false)!;
        var lines = System.Text.Encoding.UTF8.GetString(file.Content).Trim().Split(Environment.NewLine);
        Assert.Equal("Code,CustomerId,OrderDate,Quantity,Total,Status,IsPaid,Notes", lines[0]);
        Assert.Equal(new[] { "ORD-001", "ORD-002" }, lines.Skip(1).Select(x => x.Split(',')[0]));
        // An empty query gives null.
        Assert.Null(Services.GetRequiredService<DynamicEntityExporter>().Export("Order", new Dictionary<string, Microsoft.Extensions.Primitives.StringValues>(), false));
    }

    [Fact]
    public async Task Enum_Values_Show_The_App_Text_Or_The_Raw_Value()
    {
        await AppService.CreateAsync("Order", new DynamicEntityCreateInput { Properties = { ["Code"] = "ORD-005", ["Status"] = "7" } });
        var cut = RenderEntity<DynamicPage>("Order");

        // Column 6 is Status: known values show their localized text, while the unlisted 7 shows
        // as the raw number.
        Assert.Equal(new[] { "Delivered", "On its way", "In draft", "On its way", "7" }, Column(cut, 6));
        // The filter select starts with a "-" option for no filter, which the create form's select
        // lacks.
        Assert.Equal(new[] { "-", "In draft", "On its way", "Delivered" },
            cut.FindAll("#AdvancedFilterSection .mb-3").Single(x => x.TextContent.StartsWith("Status")).QuerySelectorAll("option").Select(x => x.TextContent.Trim()));

        cut.FindAll("button").First(x => x.TextContent.Trim() == "New").Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "In draft", "On its way", "Delivered" },
            Dialog(cut).QuerySelectorAll(".mb-3").Single(x => x.TextContent.StartsWith("Status")).QuerySelectorAll("option").Select(x => x.TextContent.Trim())));
    }

    [Fact]
    public void ForeignKeyLookup_Lists_Its_Items_And_Raises_The_Chosen_Value()
    {
        string? chosen = null;
        // The lookup is rendered on its own, with two items and a callback that records the chosen
        // value.
        var cut = Render<ForeignKeyLookup>(p => p
            .Add(x => x.Items, new List<NameValue> { new("Ada", "1"), new("Alan", "2") })
            .Add(x => x.SelectedValueChanged, value => chosen = value));

        Assert.Equal(new[] { "Ada", "Alan" }, cut.FindAll("option").Select(x => x.TextContent));
        cut.Find("select").Change("2");
        // The callback receives the option's value, not its displayed name.
        Assert.Equal("2", chosen);
    }
}
