using MauiHost;
using MiridorApp.Helpers;
using MiridorApp.Models;
using MenuItem = MiridorApp.Models.MenuItem;

namespace MiridorApp.Tests;

/// <summary>
/// The menu catalogue has no page yet: its calls run directly, on the host's file system stand-in.
/// </summary>
public class MenuTests
{
    internal static Host Files(out string folder)
    {
        // Each test gets a new folder, so the data is seeded again from the start.
        folder = Path.Combine(Path.GetTempPath(), "miridor-tests", Guid.NewGuid().ToString("N"));
        var host = new Host(folder, TextReader.Null, TextWriter.Null);
        // Nothing pumps the host's main loop here.
        SynchronizationContext.SetSynchronizationContext(null);
        return host;
    }

    [Fact]
    public async Task SeededSectionsCountTheirItemsAndSearchReturnsEachItemOnce()
    {
        using var host = Files(out _);
        var db = new DatabaseService();

        // The search starts while the first call still creates and seeds the tables.
        var categories = db.GetCategoriesAsync();
        // قهوة is in the name, the description and the section of one item.
        Assert.Equal(["قهوة تركي"], (await db.SearchItemsAsync("قهوة")).Select(i => i.Name));
        var counts = (await categories).ToDictionary(c => c.Name, c => c.ItemsCount);
        Assert.Equal(new Dictionary<string, int>
        {
            ["حلويات شرقية"] = 2, ["قوالب وتفاصين"] = 0, ["بسكويت وسوداني"] = 0,
            ["سكب وزلابيا"] = 1, ["قهوة وشاي"] = 1, ["مافنز"] = 0
        }, counts);
        Assert.Equal(["هريسة بالجوز", "بقلاوة بالفستق"], (await db.GetItemsByCategoryAsync("حلويات شرقية")).Select(i => i.Name));
        Assert.Equal(["سكب مشكلة"], (await db.SearchItemsAsync("زلابيا")).Select(i => i.Name));
    }

    [Fact]
    public async Task ItemsAreAddedChangedAndDeletedAndARenamedSectionLeavesItsItems()
    {
        using var host = Files(out _);
        var db = new DatabaseService();

        var item = new MenuItem { Name = "مافن شوكولا", Price = 90, Category = "مافنز" };
        await db.AddItemAsync(item);
        item.Price = 100;
        await db.UpdateItemAsync(item);
        Assert.Equal(100, (await db.GetItemsByCategoryAsync("مافنز")).Single().Price);
        await db.DeleteItemAsync(item);
        Assert.Empty(await db.GetItemsByCategoryAsync("مافنز"));

        var section = (await db.GetCategoriesAsync()).Single(c => c.Name == "حلويات شرقية");
        section.Name = "حلويات تقليدية";
        await db.UpdateCategoryAsync(section);
        var sections = await db.GetCategoriesAsync();
        // Renaming gives the section 0 items. Items keep the old section name, so the old name
        // still finds 2.
        Assert.Equal(0, sections.Single(c => c.Name == "حلويات تقليدية").ItemsCount);
        Assert.DoesNotContain(sections, c => c.Name == "حلويات شرقية");
        Assert.Equal(2, (await db.GetItemsByCategoryAsync("حلويات شرقية")).Count);
    }

    [Fact]
    public void DataStoreFallsBackToTheDefaultAndReadsBackWhatItSaved()
    {
        using var host = Files(out var folder);
        var file = Path.Combine(folder, "miridor.crdownload");

        // A missing file gives the default with 6 sections, and loading does not create the file.
        Assert.Equal(6, DataStore.Load().Categories.Count);
        Assert.False(File.Exists(file));
        // Both unparsable text and JSON null fall back to the default, which has 4 items.
        foreach (var broken in new[] { "{ broken", "null" })
        {
            File.WriteAllText(file, broken);
            Assert.Equal(4, DataStore.Load().Items.Count);
        }

        new DataStore
        {
            Categories = { new Category { Name = "مافنز" } },
            Items = { new MenuItem { Name = "مافن", Category = "مافنز", Price = 80 } },
            Cart = { new CartItem { ItemId = 1, Name = "مافن", Price = 80, Quantity = 3 } }
        }.Save();
        var read = DataStore.Load();
        Assert.Equal("مافنز", read.Categories.Single().Name);
        Assert.Equal("مافن", read.Items.Single().Name);
        // Total is Price × Quantity: 80 × 3 = 240.
        Assert.Equal(240, read.Cart.Single().Total);
    }
}
