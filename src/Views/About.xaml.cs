/*
 * Builds its page in code. InitializeComponent lays out the device id, activation status, key
 * entry and button from application resources. The status is redrawn on each appearance and after
 * each activation attempt, from App's Activated flag.
 */
namespace MiridorApp.Views;

/// <summary>
/// Shows the device id that the owner sends to get an activation key, and takes that key.
/// </summary>
public partial class About : ContentPage
{
    private readonly Entry _keyEntry = new() { Placeholder = "مفتاح التفعيل" };
    private readonly Label _statusLabel = new() { FontFamily = "CairoBold", HorizontalOptions = LayoutOptions.Center };

    public About()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Casts the resource directly, so a missing key, or one of another type, throws while the page
    /// is built.
    /// </summary>
    private static T Resource<T>(string key) => (T)Application.Current!.Resources[key];

    private void InitializeComponent()
    {
        Title = "حول";
        BackgroundColor = Resource<Color>("Bg");
        _keyEntry.BackgroundColor = Resource<Color>("Bg3");
        _keyEntry.TextColor = Resource<Color>("Text");
        _keyEntry.PlaceholderColor = Resource<Color>("Text3");

        var deviceId = new Label { FontFamily = "CairoBold", FontSize = 18, HorizontalOptions = LayoutOptions.Center, Text = DeviceService.GetDeviceId() };
        deviceId.SetValue(Label.TextColorProperty, Resource<Color>("Gold2"));

        var activateButton = new Button { Style = Resource<Style>("PrimaryButton"), Text = "🔑 تفعيل" };
        activateButton.Clicked += Activate_Clicked;

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = new Thickness(16),
                Spacing = 14,
                Children =
                {
                    new Label { FontSize = 42, HorizontalOptions = LayoutOptions.Center, Text = "🍮" },
                    new Label { Style = Resource<Style>("PageTitle"), Text = "حلوياتي v1.0" },
                    new Label { HorizontalOptions = LayoutOptions.Center, Style = Resource<Style>("SubLabel"), Text = "إدارة مشروع الحلويات" },
                    new Label { HorizontalOptions = LayoutOptions.Center, Style = Resource<Style>("SubLabel"), Text = "معرف الجهاز (أرسله للحصول على مفتاح التفعيل)" },
                    deviceId,
                    _statusLabel,
                    _keyEntry,
                    activateButton
                }
            }
        };
        ShowStatus();
    }

    private void ShowStatus()
    {
        // Reads false when the current application is not this app's App.
        bool activated = (Application.Current as App)?.Activated ?? false;
        _statusLabel.Text = activated ? "✓ التطبيق مفعّل" : "نسخة تجريبية غير مفعّلة";
        _statusLabel.TextColor = Resource<Color>(activated ? "Green2" : "Rose2");
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ShowStatus();
    }

    private async void Activate_Clicked(object? sender, EventArgs e)
    {
        // An empty entry is sent as an empty string. The status label is refreshed before the
        // alert, so it already shows the result.
        bool accepted = LicenseService.Activate(_keyEntry.Text ?? string.Empty);
        ShowStatus();
        if (accepted)
            await Shell.Current.DisplayAlert("✓", "تم تفعيل التطبيق بنجاح", "حسناً");
        else
            await Shell.Current.DisplayAlert("خطأ", "مفتاح التفعيل غير صحيح", "حسناً");
    }
}
