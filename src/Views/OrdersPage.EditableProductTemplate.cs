/*
 * Builds the row layout for an order's products: a grid whose first column is twice as wide as
 * each of the other three, holding editable recipe name and quantity fields and read-only unit
 * price and line total text.
 */
using MiridorApp.Models;
using MiridorApp.ViewModels;

namespace MiridorApp.Views;

public partial class OrdersPage : ContentPage
{
    /// <summary>
    /// The lambda runs once for each row the template creates, so every row gets its own controls,
    /// bound to that row's OrderProduct.
    /// </summary>
    private static DataTemplate CreateOrderProductTemplate() => new DataTemplate(() =>
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 6
        };

        var recipeEntry = new Entry();
        // Two-way binding writes typed edits back into the OrderProduct.
        recipeEntry.SetBinding(Entry.TextProperty, static (OrderProduct p) => p.RecipeName, mode: BindingMode.TwoWay);

        var quantityEntry = new Entry { Keyboard = Keyboard.Numeric };
        quantityEntry.SetBinding(Entry.TextProperty, static (OrderProduct p) => p.Quantity, mode: BindingMode.TwoWay);

        var unitSellingLabel = new Label { VerticalOptions = LayoutOptions.Center };
        // Default binding mode, so these labels only display values from the model.
        unitSellingLabel.SetBinding(Label.TextProperty, static (OrderProduct p) => p.UnitSellingDisplay);

        var lineTotalLabel = new Label { VerticalOptions = LayoutOptions.Center };
        lineTotalLabel.SetBinding(Label.TextProperty, static (OrderProduct p) => p.LineTotalDisplay);

        // Column indices follow the column definitions above, left to right.
        grid.Add(recipeEntry, 0, 0);
        grid.Add(quantityEntry, 1, 0);
        grid.Add(unitSellingLabel, 2, 0);
        grid.Add(lineTotalLabel, 3, 0);

        return grid;
    });
}
