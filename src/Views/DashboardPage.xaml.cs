/*
 * Builds the dashboard screen in code: a two-column grid of six figure cards, a new-order button,
 * wrapping navigation buttons and a list of recent orders. Every binding is a property name on the
 * page's BindingContext, so values appear only once that context is set. Navigation buttons send
 * their route to NavigateToCommand. Each time the page appears, LoadCommand runs if the context is
 * a DashboardViewModel. The new-order button pushes a page directly rather than going through a
 * command.
 */
using MiridorApp.Models;
using MiridorApp.ViewModels;

namespace MiridorApp.Views;

public partial class DashboardPage : ContentPage
{
    public DashboardPage() => InitializeComponent();

    /// <summary>
    /// Reads an application resource once and casts it. A resource of another type throws at the
    /// cast. Later changes to that resource do not reach elements styled this way, unlike
    /// SetDynamicResource in the order template.
    /// </summary>
    private static T Resource<T>(string key) => (T)Application.Current!.Resources[key];

    private static Frame Figure(string caption, string path, string style)
    {
        var value = new Label { FontSize = 18, HorizontalOptions = LayoutOptions.Center, Style = Resource<Style>(style) };
        // The path is resolved against the inherited BindingContext. Without one, the value label
        // stays empty while the caption still shows.
        value.SetBinding(Label.TextProperty, path);
        var label = new Label { HorizontalOptions = LayoutOptions.Center, Style = Resource<Style>("SubLabel"), Text = caption };
        return new Frame
        {
            Padding = new Thickness(12),
            Style = Resource<Style>("CardFrame"),
            Content = new VerticalStackLayout { Spacing = 2, Children = { value, label } }
        };
    }

    /// <summary>
    /// The route goes to DashboardViewModel.NavigateToCommand as its parameter.
    /// </summary>
    private static Button NavigateButton(string text, string route)
    {
        var button = new Button { CommandParameter = route, Style = Resource<Style>("SecondaryButton"), Text = text };
        // The command is bound by name, but the route stays fixed on each button.
        button.SetBinding(Button.CommandProperty, "NavigateToCommand");
        return button;
    }

    /// <summary>
    /// Runs once, from the constructor, and replaces the page content with the tree built here.
    /// </summary>
    private void InitializeComponent()
    {
        Title = "لوحة التحكم";
        BackgroundColor = Resource<Color>("Bg");

        var figures = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 10,
            RowSpacing = 10
        };
        figures.Add(Figure("الطلبات", "TotalOrders", "GoldValue"), 0, 0);
        figures.Add(Figure("المبيعات", "TotalRevenue", "GoldValue"), 1, 0);
        figures.Add(Figure("التكلفة", "TotalCost", "RoseValue"), 0, 1);
        figures.Add(Figure("الربح", "TotalProfit", "GreenValue"), 1, 1);
        figures.Add(Figure("المكونات", "IngredientCount", "GoldValue"), 0, 2);
        figures.Add(Figure("الوصفات", "RecipeCount", "GoldValue"), 1, 2);

        var newOrderButton = new Button { Style = Resource<Style>("PrimaryButton"), Text = "➕ طلب جديد" };
        newOrderButton.Clicked += NewOrder_Clicked;

        var recentOrders = new CollectionView { ItemTemplate = OrderTemplate };
        recentOrders.SetBinding(ItemsView.ItemsSourceProperty, "RecentOrders");

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = new Thickness(16),
                Spacing = 14,
                Children =
                {
                    new Label { Margin = new Thickness(0, 8, 0, 0), Style = Resource<Style>("PageTitle"), Text = "🏠 لوحة التحكم" },
                    figures,
                    newOrderButton,
                    new FlexLayout
                    {
                        Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap,
                        Children =
                        {
                            NavigateButton("🥚 المكونات", "//IngredientsPage"),
                            NavigateButton("📋 الوصفات", "//RecipesPage"),
                            NavigateButton("📦 سجل الطلبات", "//OrdersPage"),
                            NavigateButton("🏪 إعدادات المحل", "//SettingsPage")
                        }
                    },
                    new Label { Style = Resource<Style>("SectionTitle"), Text = "🕒 آخر الطلبات" },
                    recentOrders
                }
            }
        };
    }

    protected override void OnAppearing()
    {
        // LoadCommand runs on every appearance, so the figures refresh after returning from other
        // pages.
        base.OnAppearing();
        (BindingContext as DashboardViewModel)?.LoadCommand.Execute(null);
    }

    private async void NewOrder_Clicked(object? sender, EventArgs e)
    {
        // Each click creates a fresh page on the navigation stack.
        var page = new NewOrderPage();
        await Navigation.PushAsync(page);
    }

    /// <summary>
    /// Each read of this property builds a new template. Its factory creates separate labels for
    /// every item shown.
    /// </summary>
    private static DataTemplate OrderTemplate => new(() =>
    {
        var customerName = new Label { FontFamily = "CairoBold", FontSize = 13 };
        customerName.SetBinding(Label.TextProperty, nameof(Order.CustomerName));
        // A dynamic resource keeps the text color following changes to the "Text" resource.
        customerName.SetDynamicResource(Label.TextColorProperty, "Text");

        var date = new Label();
        date.SetDynamicResource(VisualElement.StyleProperty, "SubLabel");
        date.SetBinding(Label.TextProperty, nameof(Order.Date));

        var customerColumn = new VerticalStackLayout { customerName, date };
        Grid.SetColumn(customerColumn, 0);

        var selling = new Label { FontFamily = "CairoBold", FontSize = 13, HorizontalOptions = LayoutOptions.Center };
        selling.SetBinding(Label.TextProperty, nameof(Order.TotalSellingDisplay));
        selling.SetDynamicResource(Label.TextColorProperty, "Gold2");

        var sellingCaption = new Label { HorizontalOptions = LayoutOptions.Center };
        sellingCaption.SetDynamicResource(VisualElement.StyleProperty, "SubLabel");
        sellingCaption.Text = "المبيعات";

        var sellingColumn = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Center };
        sellingColumn.Children.Add(selling);
        sellingColumn.Children.Add(sellingCaption);
        Grid.SetColumn(sellingColumn, 1);

        var profit = new Label { FontFamily = "CairoBold", FontSize = 13, HorizontalOptions = LayoutOptions.End };
        profit.SetBinding(Label.TextProperty, nameof(Order.TotalProfitDisplay));
        profit.SetDynamicResource(Label.TextColorProperty, "Green2");

        var profitCaption = new Label { HorizontalOptions = LayoutOptions.End };
        profitCaption.SetDynamicResource(VisualElement.StyleProperty, "SubLabel");
        profitCaption.Text = "الربح";

        var profitColumn = new VerticalStackLayout { HorizontalOptions = LayoutOptions.End };
        profitColumn.Children.Add(profit);
        profitColumn.Children.Add(profitCaption);
        Grid.SetColumn(profitColumn, 2);

        // Three equal star columns split the row width evenly between customer, selling and
        // profit.
        var grid = new Grid
        {
            Padding = new Thickness(16, 10),
            ColumnSpacing = 8,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        grid.Children.Add(customerColumn);
        grid.Children.Add(sellingColumn);
        grid.Children.Add(profitColumn);
        return grid;
    });
}
