/*
 * Shows the ingredient list page. The constructor takes the view model as its binding context, and
 * each time the page appears it runs that view model's load command. The nested row template
 * builds one list row in code: a grid with the ingredient name, a line with the purchase summary
 * and cost, edit and delete buttons, and a thin separator. The row buttons reach the page's
 * commands through an ancestor binding and pass the row's ingredient as the parameter. Colors and
 * styles come from FindResource, which checks the parent elements' resources before the
 * application's.
 */
namespace MiridorApp.Views
{
    using MiridorApp.Models;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using MiridorApp.ViewModels;

    public partial class IngredientsPage : ContentPage
    {
        public IngredientsPage(IngredientsViewModel viewModel)
        {
            InitializeComponent();
            // The binding context is set after InitializeComponent, so the page's bindings resolve
            // against the injected view model.
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            // Loading runs on every appearance, so returning to the page reloads the list. The
            // `as` cast with `?.` skips loading if the binding context is not an
            // IngredientsViewModel.
            base.OnAppearing();
            (BindingContext as IngredientsViewModel)?.LoadCommand.Execute(null);
        }

        private sealed partial class IngredientRowTemplate
        {
            /// <summary>
            /// FindResource checks these elements in order. When the array is null, only
            /// application resources are used.
            /// </summary>
            private object[]? parentValues;

            internal object LoadDataTemplate()
            {
                // Column 0 stretches to hold the text and column 1 sizes to fit the buttons. The
                // rows hold the name, the info line and the separator.
                var root = new Grid
                {
                    Padding = new Thickness(16, 10),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto),
                    },
                    ColumnSpacing = 8,
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                    },
                    RowSpacing = 4,
                };

                var nameLabel = new Label
                {
                    FontFamily = "CairoBold",
                    FontSize = 14,
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                // Binding paths are relative to the row's binding context, which is the Ingredient
                // item.
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(Ingredient.Name)));
                nameLabel.SetValue(Label.TextColorProperty, FindResource("Text"));
                root.Children.Add(nameLabel);

                var summarySpan = new Span { FontSize = 12 };
                summarySpan.SetBinding(Span.TextProperty, new Binding(nameof(Ingredient.PurchaseSummary)));
                summarySpan.SetValue(Span.TextColorProperty, FindResource("Text3"));

                var separatorSpan = new Span
                {
                    FontSize = 12,
                    Text = "  ·  ",
                };
                separatorSpan.SetValue(Span.TextColorProperty, FindResource("Text3"));

                var costSpan = new Span
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                };
                costSpan.SetBinding(Span.TextProperty, new Binding(nameof(Ingredient.CostPerUsageUnitDisplay)));
                costSpan.SetValue(Span.TextColorProperty, FindResource("Gold2"));

                // The three spans form one label, shown as summary, then "  ·  ", then the cost in
                // bold with the Gold2 color.
                var infoText = new FormattedString();
                infoText.Spans.Add(summarySpan);
                infoText.Spans.Add(separatorSpan);
                infoText.Spans.Add(costSpan);

                var infoLabel = new Label { FormattedText = infoText };
                Grid.SetRow(infoLabel, 1);
                Grid.SetColumn(infoLabel, 0);
                root.Children.Add(infoLabel);

                var actionsStack = new HorizontalStackLayout
                {
                    Spacing = 6,
                    VerticalOptions = LayoutOptions.Center,
                };
                // The actions span rows 0 and 1, so the buttons sit centered beside both text
                // lines.
                Grid.SetRow(actionsStack, 0);
                Grid.SetRowSpan(actionsStack, 2);
                Grid.SetColumn(actionsStack, 1);

                var editButton = new Button();
                // The row's context is the ingredient, so the command path goes through the
                // nearest ContentPage ancestor's BindingContext to reach the page's commands.
                // Binding "." passes the ingredient itself as the parameter.
                editButton.SetBinding(Button.CommandProperty, new Binding(
                    "BindingContext.EditIngredientCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                editButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                editButton.SetValue(VisualElement.StyleProperty, FindResource("SmallButton"));
                editButton.Text = "✏️";
                actionsStack.Children.Add(editButton);

                var deleteButton = new Button();
                deleteButton.SetBinding(Button.CommandProperty, new Binding(
                    "BindingContext.DeleteIngredientCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                deleteButton.SetValue(VisualElement.StyleProperty, FindResource("DangerButton"));
                deleteButton.Text = "🗑️";
                actionsStack.Children.Add(deleteButton);

                root.Children.Add(actionsStack);

                var separatorLine = new BoxView
                {
                    HeightRequest = 1,
                    Opacity = 0.5,
                };
                // The separator spans both columns in the last row, beneath the text and buttons.
                Grid.SetRow(separatorLine, 2);
                Grid.SetColumnSpan(separatorLine, 2);
                separatorLine.SetValue(BoxView.ColorProperty, FindResource("Border"));
                root.Children.Add(separatorLine);

                return root;
            }

            /// <summary>
            /// The first match wins: first the earliest element in parentValues whose own Resources
            /// holds the key, then the application's resources. Returns null if neither has it.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not a VisualElement are skipped.
                        if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                // Application.Current may be null, so it is checked before the lookup.
                var application = Application.Current;
                if (application != null && application.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                return null;
            }
        }
    }
}
