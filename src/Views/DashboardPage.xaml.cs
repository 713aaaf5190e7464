using MiridorApp.Models;
using MiridorApp.ViewModels;

namespace MiridorApp.Views;

public partial class DashboardPage : ContentPage
{
    public DashboardPage() => InitializeComponent();

    /// <summary>
    /// The async void return type is needed to match the event handler signature.
    /// </summary>
    private async void NewOrder_Clicked(object? sender, EventArgs e)
    {
        var page = new NewOrderPage();
        await Navigation.PushAsync(page);
    }
    private async void Adjust_Clicked(object? sender, EventArgs e)
    {
        var page = new StockAdjustPage();
        await Navigation.PushAsync(page);
    }
    private async void Debts_Clicked(object? sender, EventArgs e)
    {
        var page = new DebtsPage();
        await Navigation.PushAsync(page);
    }
    private async void Reports_Clicked(object? sender, EventArgs e)
    {
        var page = new ReportsPage();
        await Navigation.PushAsync(page);
    }

    /// <summary>
    /// Expression-bodied property, so every read builds a new DataTemplate. The factory runs once
    /// per displayed row, giving each row its own controls with the order as binding context.
    /// </summary>
    private static DataTemplate OrderTemplate => new(() =>
    {
        var customerName = new Label { FontFamily = "CairoBold", FontSize = 13 };
        customerName.SetBinding(Label.TextProperty, nameof(Order.CustomerName));
        // Dynamic resources re-resolve when the resource dictionary changes, so "Text", "Gold2",
        // "Green2" and "SubLabel" must exist as keys in the app's resources.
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
        // Captions are fixed text and the same on every row.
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

        // Three equal star columns share the width left after padding and two 8-unit gaps, and the
        // columns align start, center and end.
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
