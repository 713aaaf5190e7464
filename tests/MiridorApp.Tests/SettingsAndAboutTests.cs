namespace MiridorApp.Tests;

public class SettingsAndAboutTests
{
    /// <summary>
    /// The device id is the sixth line of the About screen text.
    /// </summary>
    private static string DeviceId(string about) => about.Split('\n')[5];

    [Fact]
    public void SettingsAndTheDeviceIdOutliveARestart()
    {
        // The folder is kept so that the second session reopens the same data.
        string folder, deviceId;
        using (var app = new Session())
        {
            folder = app.DataFolder;
            var logo = Path.Combine(folder, "logo.png");
            File.WriteAllBytes(logo, [0x89, 0x50, 0x4E, 0x47]);
            app.Do("go SettingsPage", "type 1 حلويات الياسمين", "type 2 وهران", "type 3 0550123456");
            Assert.Contains("[image]", app.Answer(logo).Do("tap 1", "show"));
            Assert.Contains("[alert] ✓: تم حفظ الإعدادات بنجاح", app.Do("tap 3"));
            // The logo is removed only after saving, so the restarted session still shows the
            // saved one.
            Assert.DoesNotContain("[image]", app.Do("tap 2", "show"));
            deviceId = DeviceId(app.Do("go About"));
        }
        using (var app = new Session(folder))
        {
            var shown = app.Do("go SettingsPage");
            Assert.Contains("[entry 1] حلوياتي: حلويات الياسمين\nالعنوان\n[entry 2] اختياري: وهران\nالهاتف\n[entry 3] اختياري: 0550123456", shown);
            Assert.Contains("[image]", shown);
            Assert.Equal(deviceId, DeviceId(app.Do("go About")));
        }
    }

    [Fact]
    public void AnEmptyOrWrongKeyIsRefusedAndTheTrialStillHolds()
    {
        using var app = new Session();
        Assert.Contains("[alert] خطأ: مفتاح التفعيل غير صحيح", app.Do("go About", "tap 1"));
        // A key that is not empty is refused too, and the trial status remains.
        Assert.Contains("[alert] خطأ: مفتاح التفعيل غير صحيح", app.Do("type 1 ABCDEF0123456789", "tap 1"));
        Assert.Contains("نسخة تجريبية غير مفعّلة", app.Do("show"));

        // The first recipe saves, and the second one hits the trial limit.
        app.Do("go RecipesPage", "tap 1", "type 1 كيك", "tap 3");
        Assert.Contains("[alert] نسخة تجريبية: يجب تفعيل التطبيق للاستمرار", app.Do("tap 1", "type 1 بسبوسة", "tap 3"));
    }
}
