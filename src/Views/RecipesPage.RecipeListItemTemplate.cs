/*
 * Builds the row shown for each recipe in the list: a 64-unit thumbnail or placeholder box beside
 * labels for name, item count, total cost and selling price, all wrapped in a swipe view. Tapping
 * the row or swiping to Delete runs commands found on the nearest ancestor binding context of type
 * RecipesViewModel, passing the row's recipe. Image data arrives as a base64 string, and the
 * nested converter turns it into an image source.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using MiridorApp.Models;
using MiridorApp.Services;
using MiridorApp.ViewModels;
using System;
using System.Globalization;
using System.IO;
using MenuItem = Microsoft.Maui.Controls.MenuItem;

namespace MiridorApp.Views;

public partial class RecipesPage : ContentPage
{
    // Item layout of the recipe list.
    private static DataTemplate CreateRecipeListItemTemplate()
    {
        // The factory runs each time the list needs a new row view, so every row gets its own
        // controls, converter and gesture recognizers.
        return new DataTemplate(() =>
        {
            var image = new Image
            {
                WidthRequest = 64,
                HeightRequest = 64,
                Aspect = Aspect.AspectFill
            };
            // Hides the thumbnail when the recipe has no picture, leaving the placeholder in view.
            image.SetBinding(VisualElement.IsVisibleProperty, nameof(Recipe.HasImage));
            image.SetBinding(Image.SourceProperty,
                new Binding(nameof(Recipe.ImageBase64), converter: new Base64ToImageSourceConverter()));

            var placeholder = new BoxView
            {
                WidthRequest = 64,
                HeightRequest = 64
            };
            // The placeholder is visible by default, and this trigger hides it only when HasImage
            // is true, so the thumbnail and the placeholder never show together.
            placeholder.Triggers.Add(new DataTrigger(typeof(BoxView))
            {
                Binding = new Binding(nameof(Recipe.HasImage)),
                Value = true,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });

            var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
            nameLabel.SetBinding(Label.TextProperty, nameof(Recipe.Name));

            var itemCountLabel = new Label();
            itemCountLabel.SetBinding(Label.TextProperty, nameof(Recipe.ItemCount));

            var totalCostLabel = new Label();
            totalCostLabel.SetBinding(Label.TextProperty, nameof(Recipe.TotalCostDisplay));

            var sellingPriceLabel = new Label();
            sellingPriceLabel.SetBinding(Label.TextProperty, nameof(Recipe.SellingPrice30Display));

            var details = new VerticalStackLayout
            {
                Children = { nameLabel, itemCountLabel, totalCostLabel, sellingPriceLabel }
            };

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)
                },
                ColumnSpacing = 10,
                Padding = 8
            };
            grid.Add(image, 0, 0);
            // The placeholder shares cell 0,0 with the image and overlays it.
            grid.Add(placeholder, 0, 0);
            grid.Add(details, 1, 0);

            // The row's own binding context is the Recipe, so the commands are looked up on an
            // ancestor whose binding context is RecipesViewModel.
            var viewModelSource = new RelativeBindingSource(
                RelativeBindingSourceMode.FindAncestorBindingContext, typeof(RecipesViewModel));

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenRecipeCommand", source: viewModelSource));
            // "." passes the row's Recipe itself as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            grid.GestureRecognizers.Add(tap);

            var deleteItem = new SwipeItem { Text = "Delete" };
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteRecipeCommand", source: viewModelSource));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, ".");

            return new SwipeView
            {
                RightItems = new SwipeItems { deleteItem },
                Content = grid
            };
        });
    }

    private sealed class Base64ToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null, non-string or empty value gives no image.
            if (value is not string base64 || string.IsNullOrEmpty(base64))
                return null;

            try
            {
                var bytes = System.Convert.FromBase64String(base64);
                // The factory opens a new stream over the same decoded bytes each time the source
                // is read.
                return ImageSource.FromStream(() => new MemoryStream(bytes));
            }
            catch (FormatException)
            {
                // Malformed base64 yields no image instead of throwing into the binding.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding is one-way, so nothing is written back.
            return Binding.DoNothing;
        }
    }
}
