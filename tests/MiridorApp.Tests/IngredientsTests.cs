namespace MiridorApp.Tests;

public class IngredientsTests
{
    [Fact]
    public void AddEditAndDeleteAnIngredient()
    {
        using var app = new Session();
        app.Do("go IngredientsPage");

        // 1 كيس for 5000 that equals 5 كغ.
        var shown = app.Do("type 1 لوز مقشر", "type 2 5000", "choose 1 5", "choose 2 2", "type 4 5", "tap 1", "show");
        Assert.Contains("لوز مقشر\n🛒 شراء: 1 كيس بـ 5000.00 دج\n⚖️ استعمال: 5 كغ\nسعر الوحدة: 1000.00 دج\n/ كغ", shown);

        app.Do($"tap {Session.ButtonAfter(shown, "لوز مقشر", "تعديل")}");
        // Editing keeps the equivalent of 5, so the new price of 6000 shows 6000 / 5 = 1200.00.
        shown = app.Do("type 2 6000", "tap 1", "show");
        Assert.Contains("⚖️ استعمال: 5 كغ\nسعر الوحدة: 1200.00 دج", shown);
        Assert.Contains("[button 1] ➕ إضافة المكون", shown);

        // The answer is queued before the tap because the delete confirmation reads it.
        shown = app.Answer("n").Do($"tap {Session.ButtonAfter(shown, "لوز مقشر", "حذف")}", "show");
        Assert.Contains("[alert] تأكيد: هل تريد حذف هذا المكون؟", shown);
        Assert.Contains("لوز مقشر", shown);

        shown = app.Answer("y").Do($"tap {Session.ButtonAfter(shown, "لوز مقشر", "حذف")}", "show");
        // Only the page printed by the final show is searched.
        Assert.DoesNotContain("لوز مقشر", shown[shown.IndexOf("== المكونات ==")..]);
    }

    [Fact]
    public void AnInvalidFormAlertsAndSavesNothing()
    {
        using var app = new Session();
        var count = app.Do("go IngredientsPage").Split('\n').Single(line => line.EndsWith(" مكون"));

        Assert.Contains("[alert] خطأ: يرجى إدخال اسم المكون", app.Do("type 2 100", "type 4 1", "tap 1"));
        Assert.Contains("[alert] خطأ: يرجى إدخال سعر شراء صحيح", app.Do("type 1 جوز", "type 2 -1", "tap 1"));
        // The price is set valid again so that the quantity check is reached.
        Assert.Contains("[alert] خطأ: يرجى إدخال كمية أكبر من صفر", app.Do("type 2 100", "type 4 0", "tap 1"));

        // The count line is the same as before the three attempts.
        Assert.Contains($"\n{count}\n", app.Do("show"));
    }
}
