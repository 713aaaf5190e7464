namespace MiridorApp.Tests;

public class RecipesTests
{
    /// <summary>
    /// Opens the recipe form with سكر 500 غ (bought per كغ at 110) and بيض 3 حبة (15 each).
    /// </summary>
    internal static string FormWithTwoLines(Session app, string name)
    {
        app.Do("go RecipesPage", "tap 1", $"type 1 {name}");
        return app.Do("choose 1 2", "type 2 500", "tap 2", "choose 1 2", "type 2 3", "tap 2", "show");
    }

    [Fact]
    public void CostARecipeWithItsImageThenTheTrialRefusesASecond()
    {
        using var app = new Session();
        var image = Path.Combine(app.DataFolder, "cake.png");
        File.WriteAllBytes(image, [0x89, 0x50, 0x4E, 0x47]);
        FormWithTwoLines(app, "كيك");
        // The image path answers the prompt opened by tap 1. A third line is then added: item 1 at
        // quantity 1.
        var shown = app.Answer(image).Do("tap 1", "choose 1 1", "type 2 1", "tap 2", "show");
        // 500 غ bought per كغ at 110 gives 0.5 × 110 = 55.00.
        Assert.Contains("سكر\n500 غ  ·  تكلفة: 55.00 دج", shown);
        // 55.00 for the sugar, plus 3 × 15 = 45.00 for the eggs, plus 0.12 from the third line.
        Assert.Contains("تكلفة الإنتاج الإجمالية\n100.12 دج", shown);

        // Removing the فرينة line takes away its 0.12, which leaves 100.00.
        shown = app.Do($"tap {Session.ButtonAfter(shown, "فرينة", "✕")}", "show");
        Assert.Contains("تكلفة الإنتاج الإجمالية\n100.00 دج", shown);

        shown = app.Do($"tap {Session.ButtonAfter(shown, "الإجمالية", "💾 حفظ الوصفة")}", "show");
        // The sale price adds 30% to the cost: 100.00 × 1.30 = 130.00.
        Assert.Contains("[image]\nكيك\n2 مكون\nالتكلفة\n100.00 دج\nبيع (30%)\n130.00 دج", shown);

        shown = app.Do("tap 1", "type 1 بسبوسة", "show");
        // With one recipe already saved, the trial refuses this save.
        shown = app.Do($"tap {Session.ButtonAfter(shown, "إضافة", "💾 حفظ الوصفة")}");
        Assert.Contains("[alert] نسخة تجريبية: يجب تفعيل التطبيق للاستمرار", shown);
        shown = app.Do("go DashboardPage");
        // The count stays at 1, so the refused recipe was not stored.
        Assert.Contains("1\nالوصفات", shown);
    }

    [Fact]
    public void AnEmptyNameAlertsAndDeletingAfterYesRemovesTheRecipe()
    {
        using var app = new Session();
        var shown = FormWithTwoLines(app, "");
        Assert.Contains("[alert] خطأ: يرجى إدخال اسم الوصفة", app.Do($"tap {Session.ButtonAfter(shown, "الإجمالية", "💾 حفظ الوصفة")}"));

        shown = app.Do("type 1 قريوش", $"tap {Session.ButtonAfter(shown, "الإجمالية", "💾 حفظ الوصفة")}", "show");
        shown = app.Answer("y").Do($"tap {Session.ButtonAfter(shown, "قريوش", "🗑️")}", "show");
        Assert.Contains("[alert] تأكيد: هل تريد حذف هذه الوصفة؟", shown);
        Assert.Contains("لا توجد وصفات بعد", shown);
    }
}
