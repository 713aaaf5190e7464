/*
 * Builds the row template for a list of order products: each row is a single-row grid with six
 * columns. The recipe name and quantity are editable and write back to the item. Three labels show
 * the unit selling price, the profit percentage and the line total. A remove button carries the
 * row's own item as its command parameter.
 */
using System.Runtime.CompilerServices;
using MiridorApp.Models;
using MiridorApp.Services;
using MiridorApp.ViewModels;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Graphics;

namespace MiridorApp.Views;

public partial class NewOrderPage : ContentPage
{
    /// <summary>
    /// Used when the Dashboard pushes the page itself; the view model still comes from the app's
    /// services.
    /// </summary>
    public NewOrderPage()
        : this(IPlatformApplication.Current!.Services.GetRequiredService<NewOrderViewModel>())
    {
    }

    private static DataTemplate CreateOrderProductTemplate()
    {
        // The factory runs for each realized item, so every row gets fresh controls whose bindings
        // resolve against that row's OrderProduct.
        return new DataTemplate(() =>
        {
            // The star column takes the leftover width, so the recipe name stretches while the
            // other five columns size to their content.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
                }
            };

            var recipeNameEntry = new Entry();
            // TwoWay sends each edit back into the item's RecipeName.
            recipeNameEntry.SetBinding(Entry.TextProperty, nameof(OrderProduct.RecipeName), BindingMode.TwoWay);

            var quantityEntry = new Entry();
            quantityEntry.SetBinding(Entry.TextProperty, nameof(OrderProduct.Quantity), BindingMode.TwoWay);

            var unitSellingLabel = new Label();
            unitSellingLabel.SetBinding(Label.TextProperty, nameof(OrderProduct.UnitSellingDisplay));

            var profitPercentLabel = new Label();
            profitPercentLabel.SetBinding(Label.TextProperty, nameof(OrderProduct.ProfitPercentDisplay));

            var lineTotalLabel = new Label();
            lineTotalLabel.SetBinding(Label.TextProperty, nameof(OrderProduct.LineTotalDisplay));

            var itemButton = new Button { Text = "×" };
            // The path "." binds to the whole binding context, so the parameter is the row's
            // OrderProduct itself.
            itemButton.SetBinding(Button.CommandParameterProperty, ".");

            // These column indexes must stay within the six definitions above; every control sits
            // in row 0.
            grid.Add(recipeNameEntry, 0, 0);
            grid.Add(quantityEntry, 1, 0);
            grid.Add(unitSellingLabel, 2, 0);
            grid.Add(profitPercentLabel, 3, 0);
            grid.Add(lineTotalLabel, 4, 0);
            grid.Add(itemButton, 5, 0);

            return grid;
        });
    }
}
