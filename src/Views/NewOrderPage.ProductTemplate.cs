/*
 * Builds, in code, the visual for one product row of the order list: a two-column grid holding
 * bound product details beside a remove button. Every binding expects the row's BindingContext to
 * be an OrderProduct. Colors and the button style come from FindTemplateResource, which checks the
 * page's resources before the application's.
 */
using MiridorApp.Models;

namespace MiridorApp.Views;

public partial class NewOrderPage : ContentPage
{
    private View LoadProductTemplate()
    {
        // The star column takes all width the button doesn't need, so the details stack absorbs
        // the space and the button keeps its size at the right edge.
        var grid = new Grid
        {
            Padding = new Thickness(16, 10),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var details = new VerticalStackLayout { Spacing = 3 };
        Grid.SetColumn(details, 0);

        var nameLabel = new Label { FontFamily = "CairoBold", FontSize = 14 };
        nameLabel.SetBinding(Label.TextProperty, nameof(OrderProduct.RecipeName));
        // The color is looked up once, when the row is built, and stored as a plain value rather
        // than as a resource reference.
        nameLabel.SetValue(Label.TextColorProperty, FindTemplateResource("Text"));
        details.Children.Add(nameLabel);

        var infoLabel = new Label { FontSize = 12 };
        infoLabel.SetValue(Label.TextColorProperty, FindTemplateResource("Text3"));

        // A formatted string lets fixed text and three bound values share one label, each value
        // with its own color and weight.
        var infoText = new FormattedString();
        infoText.Spans.Add(new Span { Text = "الكمية: " });

        var quantitySpan = new Span { FontAttributes = FontAttributes.Bold };
        quantitySpan.SetBinding(Span.TextProperty, nameof(OrderProduct.Quantity));
        quantitySpan.SetValue(Span.TextColorProperty, FindTemplateResource("Text2"));
        infoText.Spans.Add(quantitySpan);

        infoText.Spans.Add(new Span { Text = "  ·  وحدة: " });

        var unitPriceSpan = new Span { FontAttributes = FontAttributes.Bold };
        unitPriceSpan.SetBinding(Span.TextProperty, nameof(OrderProduct.UnitSellingDisplay));
        unitPriceSpan.SetValue(Span.TextColorProperty, FindTemplateResource("Gold2"));
        infoText.Spans.Add(unitPriceSpan);

        infoText.Spans.Add(new Span { Text = "  ·  ربح: " });

        var profitSpan = new Span { FontAttributes = FontAttributes.Bold };
        profitSpan.SetBinding(Span.TextProperty, nameof(OrderProduct.ProfitPercentDisplay));
        profitSpan.SetValue(Span.TextColorProperty, FindTemplateResource("Green2"));
        infoText.Spans.Add(profitSpan);

        infoLabel.FormattedText = infoText;
        details.Children.Add(infoLabel);

        var totalLabel = new Label { FontFamily = "CairoBold", FontSize = 13 };
        totalLabel.SetBinding(Label.TextProperty, nameof(OrderProduct.LineTotalDisplay));
        totalLabel.SetValue(Label.TextColorProperty, FindTemplateResource("Gold2"));
        details.Children.Add(totalLabel);

        grid.Children.Add(details);

        var removeButton = new Button { Padding = new Thickness(0) };
        Grid.SetColumn(removeButton, 1);
        // The row's context is the product itself, so the command is taken from the BindingContext
        // of the enclosing ContentPage instead.
        removeButton.SetBinding(Button.CommandProperty, new Binding(
            "BindingContext.RemoveProductCommand",
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
        // Passing the whole bound product tells the page's command which row to remove.
        removeButton.SetBinding(Button.CommandParameterProperty, ".");
        removeButton.HeightRequest = 36;
        removeButton.SetValue(VisualElement.StyleProperty, FindTemplateResource("DangerButton"));
        removeButton.Text = "✕";
        removeButton.VerticalOptions = LayoutOptions.Center;
        removeButton.WidthRequest = 36;
        grid.Children.Add(removeButton);

        return grid;
    }

    /// <summary>
    /// A key present in the page's resources wins over the same key at application level.
    /// </summary>
    private object FindTemplateResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current!.Resources[key];
    }
}
