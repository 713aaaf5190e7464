namespace MiridorApp.Tests;

public class OrdersTests
{
    private static void Save(Session app, string shown) =>
        Assert.Contains("[alert] ✓: تم حفظ الطلب بنجاح", app.Do($"tap {Session.ButtonAfter(shown, "الربح الصافي", "💾 حفظ الطلب")}"));

    [Fact]
    public void PriceSaveListViewAndDeleteOrders()
    {
        using var app = new Session();
        // The one recipe that the trial stores: cost 100.00.
        var form = RecipesTests.FormWithTwoLines(app, "كيك");
        app.Do($"tap {Session.ButtonAfter(form, "الإجمالية", "💾 حفظ الوصفة")}");

        // Entry 2, the order date, keeps today's date.
        app.Do("go NewOrderPage", "type 1 أمينة", "type 3 2026/12/20", "type 4 بدون مكسرات", "choose 1 1");
        // With a unit cost of 100: 2 at 30% gives 260 (profit 60), 1 at 50% gives 150 (profit 50),
        // and 1 at 10% gives 110 (profit 10), for a total profit of 120.
        var shown = app.Do("type 5 2", "tap 1", "type 5 1", "type 6 50", "tap 1", "type 6 10", "tap 1", "show");
        Assert.Contains("الربح الصافي\n120.00 دج", shown);
        shown = app.Do($"tap {Session.ButtonAfter(shown, "ربح: 10%", "✕")}", "show");
        // Removing the 10% line leaves a cost of 300, sales of 410 and a profit of 110.
        Assert.Contains("تكلفة الإنتاج\n300.00 دج\nإجمالي المبيعات\n410.00 دج\nالربح الصافي\n110.00 دج", shown);
        Save(app, shown);

        // The Dashboard's button pushes a page that orders like the flyout's.
        app.Do("go DashboardPage", "tap 1", "type 1 سليم", "choose 1 1");
        Save(app, app.Do("tap 1", "show"));

        shown = app.Do("go OrdersPage");
        // The newest order is listed first.
        Assert.True(shown.IndexOf("👤 سليم") < shown.IndexOf("👤 أمينة"));
        Assert.Contains("👤 أمينة\nالطلب: 2026/12/14  |  تسليم: 2026/12/20".Replace("2026/12/14", DateTime.Now.ToString("yyyy/MM/dd")), shown);

        shown = app.Do($"tap {Session.ButtonAfter(shown, "👤 أمينة", "👁️")}", "show");
        Assert.Contains("🧾 تفاصيل الطلب", shown);
        Assert.Contains("كيك\n×2\n130.00 دج\n260.00 دج\nكيك\n×1\n150.00 دج\n150.00 دج", shown);
        Assert.Contains("📝 بدون مكسرات", shown);

        shown = app.Do($"tap {Session.ButtonAfter(shown, "🧾 تفاصيل الطلب", "✕")}", "show");
        shown = app.Answer("y").Do($"tap {Session.ButtonAfter(shown, "👤 سليم", "🗑️")}", "show");
        Assert.DoesNotContain("👤 سليم", shown[shown.LastIndexOf("== سجل الطلبات ==")..]);

        shown = app.Do("go DashboardPage");
        // Only the order for أمينة remains to be counted.
        Assert.Contains("1\nالطلبات\n410 دج\nالمبيعات\n300 دج\nالتكلفة\n110 دج\nالربح", shown);
    }

    [Fact]
    public void AnEmptyCustomerNameAlertsAndSavesNothing()
    {
        using var app = new Session();
        var form = RecipesTests.FormWithTwoLines(app, "كيك");
        app.Do($"tap {Session.ButtonAfter(form, "الإجمالية", "💾 حفظ الوصفة")}");

        var shown = app.Do("go NewOrderPage", "choose 1 1", "tap 1", "show");
        Assert.Contains("[alert] خطأ: يرجى إدخال اسم الزبون", app.Do($"tap {Session.ButtonAfter(shown, "الربح الصافي", "💾 حفظ الطلب")}"));
        // The refused save stored no order.
        Assert.Contains("لا توجد طلبات بعد", app.Do("go OrdersPage"));
    }
}
