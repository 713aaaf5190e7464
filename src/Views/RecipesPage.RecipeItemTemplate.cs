/*
 * Builds the recipes page around a view model passed into the constructor, sets it as the binding
 * context, and runs its load command each time the page appears. A static factory builds, in code,
 * the row template for recipe items. Each row is a framed two-column grid holding the ingredient
 * name, a detail line with quantity, unit and line cost, and a remove button. Colours and the
 * button style are looked up by key in the application resources at the moment each row is
 * created.
 */
using MiridorApp.Services;
using MiridorApp.ViewModels;

namespace MiridorApp.Views;

public partial class RecipesPage : ContentPage
{
    public RecipesPage(RecipesViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    /// <summary>
    /// Loading runs on every appearance, not just the first, so coming back to the page reloads its
    /// data. If the binding context is not a RecipesViewModel, the call is skipped.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        (BindingContext as RecipesViewModel)?.LoadCommand.Execute(null);
    }

    /// <summary>
    /// Returns null instead of throwing when there is no running application or the key is absent.
    /// </summary>
    private static object? FindResource(string key) =>
        Application.Current?.Resources.TryGetValue(key, out var value) == true ? value : null;

    private static DataTemplate CreateRecipeItemTemplate() => new DataTemplate(() =>
    {
        var frame = new Frame
        {
            Margin = new Thickness(0, 3),
            Padding = new Thickness(12),
            CornerRadius = 10f
        };
        // These values are copied with SetValue when each row is built, so a later change to a
        // resource does not reach rows that already exist.
        frame.SetValue(VisualElement.BackgroundColorProperty, FindResource("Bg3"));
        frame.SetValue(Microsoft.Maui.Controls.Frame.BorderColorProperty, FindResource("Border"));

        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var info = new VerticalStackLayout { Spacing = 2 };
        Grid.SetColumn(info, 0);

        var nameLabel = new Label
        {
            FontFamily = "CairoBold",
            FontSize = 13
        };
        nameLabel.SetBinding(Label.TextProperty, "IngredientName");
        nameLabel.SetValue(Label.TextColorProperty, FindResource("Text"));
        info.Children.Add(nameLabel);

        var detailLabel = new Label { FontSize = 11 };
        detailLabel.SetValue(Label.TextColorProperty, FindResource("Text3"));

        // With Quantity 2, Unit kg and LineCostDisplay 15, the line reads "2 kg  ·  تكلفة: 15".
        // The literal spans provide the spacing between the bound parts.
        var formatted = new FormattedString();

        var quantitySpan = new Span();
        quantitySpan.SetBinding(Span.TextProperty, "Quantity");
        formatted.Spans.Add(quantitySpan);

        formatted.Spans.Add(new Span { Text = " " });

        var unitSpan = new Span();
        unitSpan.SetBinding(Span.TextProperty, "Unit");
        formatted.Spans.Add(unitSpan);

        formatted.Spans.Add(new Span { Text = "  ·  تكلفة: " });

        var costSpan = new Span { FontAttributes = FontAttributes.Bold };
        costSpan.SetBinding(Span.TextProperty, "LineCostDisplay");
        costSpan.SetValue(Span.TextColorProperty, FindResource("Rose2"));
        formatted.Spans.Add(costSpan);

        detailLabel.FormattedText = formatted;
        info.Children.Add(detailLabel);
        grid.Children.Add(info);

        var removeButton = new Button
        {
            Padding = new Thickness(0),
            HeightRequest = 36,
            Text = "✕",
            WidthRequest = 36
        };
        Grid.SetColumn(removeButton, 1);
        // A row's binding context is its own item, so the command is taken from the binding
        // context of the nearest ContentPage ancestor. The "." parameter passes the row's item to
        // that command.
        removeButton.SetBinding(Button.CommandProperty, new Binding(
            "BindingContext.RemoveItemCommand",
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
        removeButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
        removeButton.SetValue(VisualElement.StyleProperty, FindResource("DangerButton"));
        grid.Children.Add(removeButton);

        frame.Content = grid;
        return frame;
    });
}
