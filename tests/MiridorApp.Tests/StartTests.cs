using System.Text.Json;

namespace MiridorApp.Tests;

public class StartTests
{
    /// <summary>
    /// How many ingredients the app's seed file holds.
    /// </summary>
    private static int Seeded => JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ingredients.json")))
        .RootElement.GetArrayLength();

    [Fact]
    public void FirstStartShowsTheDashboardAndEachFlyoutRouteOpensItsPage()
    {
        using var app = new Session();

        Assert.StartsWith("== لوحة التحكم ==", app.Started);
        Assert.Contains("0\nالطلبات", app.Started);
        // The count matches the seed file, so the first start loaded every seeded ingredient.
        Assert.Contains($"{Seeded}\nالمكونات", app.Started);

        var titles = new Dictionary<string, string>
        {
            ["IngredientsPage"] = "المكونات", ["RecipesPage"] = "الوصفات", ["NewOrderPage"] = "طلب جديد",
            ["OrdersPage"] = "سجل الطلبات", ["SettingsPage"] = "إعدادات المحل", ["About"] = "حول",
            ["DashboardPage"] = "لوحة التحكم"
        };
        // DashboardPage comes last, so the loop also returns to the starting page.
        foreach (var (route, title) in titles)
            Assert.StartsWith($"== {title} ==", app.Do($"go {route}"));
    }

    [Fact]
    public async Task CallsThatStartTogetherOnAFreshFolderBothFindTheSeededDatabase()
    {
        using var host = MenuTests.Files(out _);
        var db = new Services.DatabaseService();

        // Both calls start before either is awaited, so they overlap on a fresh folder. Each one
        // must still find the seeded data.
        var ingredients = db.GetIngredientsAsync();
        var settings = db.GetSettingsAsync();
        Assert.Equal("حلوياتي", (await settings).ShopName);
        Assert.Equal(Seeded, (await ingredients).Count);
    }
}
