/*
 * Builds the visual row for one order product: a four-column grid of labels whose text comes from
 * bindings to OrderProduct properties and whose colours come from theme keys. The grid is returned
 * as a plain object, and its labels show values only once a caller gives it a binding context.
 * Colour keys are resolved by FindStaticResource, page resources first and then application
 * resources.
 */
using MiridorApp.Models;
using MiridorApp.ViewModels;

namespace MiridorApp.Views
{
    public partial class OrdersPage : ContentPage
    {
        /// <summary>
        /// Each call creates a new grid and new labels, so no controls are shared between rows.
        /// </summary>
        private object LoadProductTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(0, 6),
                ColumnSpacing = 8,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
                }
            };

            var nameLabel = new Label
            {
                FontFamily = "CairoBold",
                FontSize = 13
            };
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(OrderProduct.RecipeName)));
            nameLabel.SetValue(Label.TextColorProperty, FindStaticResource("Text"));
            grid.Children.Add(nameLabel);

            var quantityLabel = new Label
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(quantityLabel, 1);
            // The string format prefixes the value, so a Quantity of 3 is shown as "×3".
            quantityLabel.SetBinding(Label.TextProperty, new Binding(nameof(OrderProduct.Quantity), stringFormat: "×{0}"));
            quantityLabel.SetValue(Label.TextColorProperty, FindStaticResource("Text3"));
            grid.Children.Add(quantityLabel);

            var unitPriceLabel = new Label
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(unitPriceLabel, 2);
            unitPriceLabel.SetBinding(Label.TextProperty, new Binding(nameof(OrderProduct.UnitSellingDisplay)));
            unitPriceLabel.SetValue(Label.TextColorProperty, FindStaticResource("Gold2"));
            grid.Children.Add(unitPriceLabel);

            var totalLabel = new Label
            {
                FontFamily = "CairoBold",
                FontSize = 13,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(totalLabel, 3);
            totalLabel.SetBinding(Label.TextProperty, new Binding(nameof(OrderProduct.LineTotalDisplay)));
            totalLabel.SetValue(Label.TextColorProperty, FindStaticResource("Green2"));
            grid.Children.Add(totalLabel);

            return grid;
        }

        /// <summary>
        /// A key defined on this page shadows the same key defined app-wide. If neither dictionary
        /// holds the key, or Application.Current is null, the lookup falls through and returns
        /// null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
                return pageValue;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;

            return null;
        }
    }
}
