/*
 * Page built in code whose controls bind by property name to the SettingsViewModel supplied by
 * dependency injection. Each appearance runs LoadCommand, so the view model reloads every time the
 * page is shown.
 */
using MiridorApp.ViewModels;

namespace MiridorApp.Views;

public partial class SettingsPage : ContentPage
{
    public SettingsPage(SettingsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        (BindingContext as SettingsViewModel)?.LoadCommand.Execute(null);
    }

    private static T Resource<T>(string key) => (T)Application.Current!.Resources[key];

    /// <summary>
    /// The entry's binding has no source of its own, so it resolves against the page's
    /// BindingContext, the SettingsViewModel; path names one of its properties.
    /// </summary>
    private static VerticalStackLayout Field(string caption, string path, string placeholder)
    {
        var entry = new Entry
        {
            BackgroundColor = Resource<Color>("Bg3"),
            Placeholder = placeholder,
            PlaceholderColor = Resource<Color>("Text3"),
            TextColor = Resource<Color>("Text")
        };
        entry.SetBinding(Entry.TextProperty, path);
        return new VerticalStackLayout
        {
            Spacing = 4,
            Children = { new Label { Style = Resource<Style>("SubLabel"), Text = caption }, entry }
        };
    }

    /// <summary>
    /// command is the name of a command property on the view model, such as SaveCommand, bound as
    /// the button's Command.
    /// </summary>
    private static Button CommandButton(string text, string style, string command)
    {
        var button = new Button { Style = Resource<Style>(style), Text = text };
        button.SetBinding(Button.CommandProperty, command);
        return button;
    }

    private void InitializeComponent()
    {
        Title = "إعدادات المحل";
        BackgroundColor = Resource<Color>("Bg");

        var logo = new Image { Aspect = Aspect.AspectFit, HeightRequest = 120, HorizontalOptions = LayoutOptions.Start, WidthRequest = 120 };
        logo.SetBinding(VisualElement.IsVisibleProperty, new Binding("LogoBase64", converter: Resource<IValueConverter>("NotNullBoolConverter")));
        logo.SetBinding(Image.SourceProperty, new Binding("LogoBase64", converter: Resource<IValueConverter>("Base64ToImageConverter")));

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = new Thickness(16),
                Spacing = 14,
                Children =
                {
                    new Label { Margin = new Thickness(0, 8, 0, 0), Style = Resource<Style>("PageTitle"), Text = "🏪 إعدادات المحل" },
                    new Frame
                    {
                        Style = Resource<Style>("CardFrame"),
                        Content = new VerticalStackLayout
                        {
                            Spacing = 12,
                            Children =
                            {
                                Field("اسم المحل", "ShopName", "حلوياتي"),
                                Field("العنوان", "Address", "اختياري"),
                                Field("الهاتف", "Phone", "اختياري"),
                                new Label { Style = Resource<Style>("SubLabel"), Text = "شعار المحل" },
                                logo,
                                new HorizontalStackLayout
                                {
                                    Spacing = 10,
                                    Children =
                                    {
                                        CommandButton("📷 اختر شعاراً", "SecondaryButton", "PickLogoCommand"),
                                        CommandButton("🗑️ إزالة الشعار", "DangerButton", "RemoveLogoCommand")
                                    }
                                }
                            }
                        }
                    },
                    CommandButton("💾 حفظ الإعدادات", "PrimaryButton", "SaveCommand")
                }
            }
        };
    }
}
