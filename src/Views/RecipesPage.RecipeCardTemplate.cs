/*
 * Builds, in code, the data template for one recipe card: an image area, the name, an ingredient
 * count, cost and price columns, and edit and delete buttons. Every style, color and converter is
 * fetched through GetResource, which checks the page's own resources first, then the
 * application's, and throws if neither has the key. The card's labels and image bind to the recipe
 * item shown. The two buttons bind to commands on the enclosing page's binding context and pass
 * that same item as their parameter. Each card made from the template gets its own set of
 * controls.
 */
using System.Collections.Generic;

namespace MiridorApp.Views
{
    public partial class RecipesPage : ContentPage
    {
        /// <summary>
        /// A key in the page's resources hides one with the same name in the application's. The out
        /// variable is reused for the second lookup. A missing key throws with its name instead of
        /// returning null, so a misspelled key fails when a card is built rather than leaving a
        /// control unstyled.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        private DataTemplate CreateRecipeCardTemplate()
        {
            // The lambda runs each time a card is created, so every GetResource lookup below runs
            // then too, not when CreateRecipeCardTemplate is called.
            return new DataTemplate(() =>
            {
                // The card's own binding context is the recipe item, so the commands are reached
                // through the nearest ContentPage ancestor instead.
                var pageSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage));

                var imagePlaceholder = new Label
                {
                    FontSize = 54,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "🍮",
                    VerticalOptions = LayoutOptions.Center
                };
                // The placeholder's visibility goes through InverseBoolConverter on HasImage,
                // while the image below binds HasImage directly.
                imagePlaceholder.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("HasImage", converter: (IValueConverter)GetResource("InverseBoolConverter")));

                var image = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 140
                };
                image.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasImage"));
                image.SetBinding(Image.SourceProperty,
                    new Binding("ImageBase64", converter: (IValueConverter)GetResource("Base64ToImageConverter")));

                // The grid has no row or column definitions, so the placeholder and image share
                // cell 0,0 and overlap in the same 140-high area.
                var imageGrid = new Grid
                {
                    HeightRequest = 140,
                    Children = { imagePlaceholder, image }
                };

                var nameLabel = new Label
                {
                    FontFamily = "CairoBold",
                    FontSize = 13
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                // The cast throws InvalidCastException if the "Text" resource is not a Color.
                nameLabel.TextColor = (Color)GetResource("Text");

                var itemCountLabel = new Label
                {
                    Style = (Style)GetResource("SubLabel")
                };
                // The stringFormat puts the count before the fixed word, e.g. ItemCount 5 gives "5
                // مكون".
                itemCountLabel.SetBinding(Label.TextProperty, new Binding("ItemCount", stringFormat: "{0} مكون"));

                var costCaption = new Label
                {
                    Style = (Style)GetResource("SubLabel"),
                    Text = "التكلفة"
                };
                var costValue = new Label
                {
                    FontSize = 13,
                    Style = (Style)GetResource("RoseValue")
                };
                costValue.SetBinding(Label.TextProperty, new Binding("TotalCostDisplay"));
                var costStack = new VerticalStackLayout
                {
                    Children = { costCaption, costValue }
                };
                // Column 0 of pricesGrid, whose two star columns split the width evenly with the
                // price stack in column 1.
                Grid.SetColumn(costStack, 0);

                var priceCaption = new Label
                {
                    Style = (Style)GetResource("SubLabel"),
                    Text = "بيع (30%)"
                };
                var priceValue = new Label
                {
                    FontSize = 13,
                    Style = (Style)GetResource("GoldValue")
                };
                priceValue.SetBinding(Label.TextProperty, new Binding("SellingPrice30Display"));
                var priceStack = new VerticalStackLayout
                {
                    Children = { priceCaption, priceValue }
                };
                Grid.SetColumn(priceStack, 1);

                var pricesGrid = new Grid
                {
                    Margin = new Thickness(0, 6, 0, 0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Star)
                    },
                    Children = { costStack, priceStack }
                };

                var editButton = new Button();
                // The path is resolved on the page, giving its BindingContext's EditRecipeCommand,
                // while "." below makes the card's own recipe item the parameter.
                editButton.SetBinding(Button.CommandProperty,
                    new Binding("BindingContext.EditRecipeCommand", source: pageSource));
                editButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                editButton.Style = (Style)GetResource("SmallButton");
                editButton.Text = "✏\uFE0F";
                editButton.WidthRequest = 42;

                var deleteButton = new Button();
                // Same wiring as the edit button, pointing at DeleteRecipeCommand.
                deleteButton.SetBinding(Button.CommandProperty,
                    new Binding("BindingContext.DeleteRecipeCommand", source: pageSource));
                deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                deleteButton.Style = (Style)GetResource("DangerButton");
                deleteButton.Text = "🗑\uFE0F";
                deleteButton.WidthRequest = 42;

                var buttons = new HorizontalStackLayout
                {
                    Margin = new Thickness(0, 6, 0, 0),
                    Spacing = 6,
                    Children = { editButton, deleteButton }
                };

                var details = new VerticalStackLayout
                {
                    Padding = new Thickness(12),
                    Spacing = 4,
                    Children = { nameLabel, itemCountLabel, pricesGrid, buttons }
                };

                var content = new VerticalStackLayout
                {
                    Spacing = 0,
                    Children = { imageGrid, details }
                };

                // Margin and Padding are set locally and so take precedence over those properties
                // in the CardFrame style. The zero padding lets the image reach the frame's edges.
                return new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Style = (Style)GetResource("CardFrame"),
                    Content = content
                };
            });
        }
    }
}
