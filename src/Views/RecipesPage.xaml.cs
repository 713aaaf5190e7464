/*
 * Builds the recipes page in code, binding its controls to binding-context properties and
 * commands; the image button instead calls the view model's command directly.
 */
using MiridorApp.ViewModels;
using Microsoft.Maui.Controls.Shapes;

namespace MiridorApp.Views;

public partial class RecipesPage : ContentPage
{
    public RecipesPage()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        Title = "الوصفات";
        BackgroundColor = Res<Color>("Bg");

        var titleLabel = new Label
        {
            Margin = new Thickness(0, 8, 0, 0),
            Style = Res<Style>("PageTitle"),
            Text = "📋 الوصفات"
        };

        var subtitleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Style = Res<Style>("SubLabel"),
            Text = "وصفات الحلويات مع تكاليف الإنتاج"
        };

        var newRecipeButton = new Button
        {
            HorizontalOptions = LayoutOptions.Start,
            Style = Res<Style>("PrimaryButton"),
            Text = "➕ وصفة جديدة"
        };
        newRecipeButton.SetBinding(Button.CommandProperty, new Binding("OpenNewRecipeCommand"));
        newRecipeButton.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("ShowForm", converter: Res<IValueConverter>("InverseBoolConverter")));

        // Form header
        var formTitleLabel = new Label { Style = Res<Style>("SectionTitle") };
        formTitleLabel.SetBinding(Label.TextProperty,
            new Binding("IsEditingRecipe",
                converter: Res<IValueConverter>("BoolToStringConverter"),
                converterParameter: "✏\uFE0F تعديل الوصفة|🍮 وصفة جديدة",
                stringFormat: "{0}"));

        var formHeader = new Grid
        {
            Padding = new Thickness(16, 12),
            BackgroundColor = Res<Color>("Card2"),
            Children = { formTitleLabel }
        };

        // Recipe name
        var nameEntry = new Entry
        {
            BackgroundColor = Res<Color>("Bg3"),
            Placeholder = "مثال: كيك شوكولا، قريوش، مقروط...",
            PlaceholderColor = Res<Color>("Text3"),
            TextColor = Res<Color>("Text")
        };
        nameEntry.SetBinding(Entry.TextProperty, new Binding("RecipeName"));

        var nameSection = new VerticalStackLayout
        {
            Spacing = 4,
            Children =
            {
                new Label { Style = Res<Style>("SubLabel"), Text = "اسم الحلوى" },
                nameEntry
            }
        };

        // Recipe image
        var pickImageButton = new Button
        {
            HorizontalOptions = LayoutOptions.Start,
            Style = Res<Style>("SecondaryButton"),
            Text = "📷 اختر صورة"
        };
        pickImageButton.Clicked += OnPickRecipeImage;

        var recipeImage = new Image
        {
            Aspect = Aspect.AspectFill,
            HeightRequest = 120,
            HorizontalOptions = LayoutOptions.Start,
            WidthRequest = 120,
            Clip = new RoundRectangleGeometry(new CornerRadius(10), new Rect(0, 0, 120, 120))
        };
        recipeImage.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("RecipeImageBase64", converter: Res<IValueConverter>("NotNullBoolConverter")));
        recipeImage.SetBinding(Image.SourceProperty,
            new Binding("RecipeImageBase64", converter: Res<IValueConverter>("Base64ToImageConverter")));

        var imageSection = new VerticalStackLayout
        {
            Spacing = 6,
            Children =
            {
                new Label { Style = Res<Style>("SubLabel"), Text = "صورة الوصفة" },
                pickImageButton,
                recipeImage
            }
        };

        var separator = new BoxView
        {
            HeightRequest = 1,
            Color = Res<Color>("Border")
        };

        var addIngredientTitle = new Label
        {
            FontSize = 15,
            Style = Res<Style>("SectionTitle"),
            Text = "🧂 إضافة مكون للوصفة"
        };

        // Ingredient and quantity
        var ingredientPicker = new Picker
        {
            Title = "اختر مكوناً...",
            BackgroundColor = Res<Color>("Bg3"),
            ItemDisplayBinding = new Binding("Name"),
            TextColor = Res<Color>("Text")
        };
        ingredientPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("FilteredIngredients"));
        ingredientPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedIngredient"));

        var ingredientColumn = new VerticalStackLayout
        {
            Spacing = 4,
            Children =
            {
                new Label { Style = Res<Style>("SubLabel"), Text = "المكون" },
                ingredientPicker
            }
        };
        Grid.SetColumn(ingredientColumn, 0);

        var quantityEntry = new Entry
        {
            BackgroundColor = Res<Color>("Bg3"),
            Keyboard = Keyboard.Numeric,
            Placeholder = "0",
            PlaceholderColor = Res<Color>("Text3"),
            TextColor = Res<Color>("Text")
        };
        quantityEntry.SetBinding(Entry.TextProperty, new Binding("ItemQty"));

        var quantityColumn = new VerticalStackLayout
        {
            Spacing = 4,
            Children =
            {
                new Label { Style = Res<Style>("SubLabel"), Text = "الكمية" },
                quantityEntry
            }
        };
        Grid.SetColumn(quantityColumn, 1);

        var ingredientGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 10,
            Children = { ingredientColumn, quantityColumn }
        };

        // Unit and add button
        var unitPicker = new Picker
        {
            Title = "الوحدة",
            BackgroundColor = Res<Color>("Bg3"),
            TextColor = Res<Color>("Text")
        };
        unitPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("UnitOptions"));
        unitPicker.SetBinding(Picker.SelectedItemProperty, new Binding("ItemUnit"));

        var unitColumn = new VerticalStackLayout
        {
            Spacing = 4,
            Children =
            {
                new Label { Style = Res<Style>("SubLabel"), Text = "وحدة الوصفة" },
                unitPicker
            }
        };
        Grid.SetColumn(unitColumn, 0);

        var addItemButton = new Button
        {
            Style = Res<Style>("PrimaryButton"),
            Text = "➕ إضافة",
            VerticalOptions = LayoutOptions.End
        };
        addItemButton.SetBinding(Button.CommandProperty, new Binding("AddItemToRecipeCommand"));
        Grid.SetColumn(addItemButton, 1);

        var unitGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 10,
            Children = { unitColumn, addItemButton }
        };

        // Items of the recipe
        var recipeItemsView = new CollectionView
        {
            ItemTemplate = CreateRecipeItemTemplate()
        };
        recipeItemsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("RecipeItems"));

        // Total cost
        var totalCostCaption = new Label
        {
            Style = Res<Style>("BodyLabel"),
            Text = "تكلفة الإنتاج الإجمالية"
        };
        Grid.SetColumn(totalCostCaption, 0);

        var totalCostLabel = new Label
        {
            FontFamily = "CairoBold",
            FontSize = 16,
            TextColor = Res<Color>("Rose2")
        };
        totalCostLabel.SetBinding(Label.TextProperty, new Binding("FormTotalCost", stringFormat: "{0:F2} دج"));
        Grid.SetColumn(totalCostLabel, 1);

        var totalCostFrame = new Frame
        {
            Padding = new Thickness(14),
            BackgroundColor = Res<Color>("Bg3"),
            BorderColor = Res<Color>("Gold"),
            CornerRadius = 10,
            Content = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                },
                Children = { totalCostCaption, totalCostLabel }
            }
        };
        totalCostFrame.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("RecipeItems.Count",
                converter: Res<IValueConverter>("IntToZeroBoolConverter"),
                converterParameter: "invert"));

        // Save / cancel
        var saveButton = new Button
        {
            Style = Res<Style>("PrimaryButton"),
            Text = "💾 حفظ الوصفة"
        };
        saveButton.SetBinding(Button.CommandProperty, new Binding("SaveRecipeCommand"));

        var cancelButton = new Button
        {
            Style = Res<Style>("SecondaryButton"),
            Text = "إلغاء"
        };
        cancelButton.SetBinding(Button.CommandProperty, new Binding("CancelFormCommand"));

        var actionsRow = new HorizontalStackLayout
        {
            Spacing = 10,
            Children = { saveButton, cancelButton }
        };

        var formBody = new VerticalStackLayout
        {
            Padding = new Thickness(16),
            Spacing = 12,
            Children =
            {
                nameSection,
                imageSection,
                separator,
                addIngredientTitle,
                ingredientGrid,
                unitGrid,
                recipeItemsView,
                totalCostFrame,
                actionsRow
            }
        };

        var formFrame = new Frame
        {
            Padding = new Thickness(0),
            Style = Res<Style>("CardFrame"),
            Content = new VerticalStackLayout
            {
                Spacing = 0,
                Children = { formHeader, formBody }
            }
        };
        formFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowForm"));

        // Empty state
        var emptyFrame = new Frame
        {
            Style = Res<Style>("CardFrame"),
            Content = new VerticalStackLayout
            {
                Padding = new Thickness(20),
                HorizontalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label
                    {
                        FontSize = 48,
                        HorizontalOptions = LayoutOptions.Center,
                        Opacity = 0.4,
                        Text = "🍰"
                    },
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        Style = Res<Style>("SubLabel"),
                        Text = "لا توجد وصفات بعد. أضف وصفتك الأولى!"
                    }
                }
            }
        };
        emptyFrame.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("Recipes.Count", converter: Res<IValueConverter>("IntToZeroBoolConverter")));

        // Recipes grid
        var recipesView = new CollectionView
        {
            ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                HorizontalItemSpacing = 10,
                Span = 2,
                VerticalItemSpacing = 10
            },
            ItemTemplate = CreateRecipeCardTemplate()
        };
        recipesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Recipes"));

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = new Thickness(16),
                Spacing = 14,
                Children =
                {
                    titleLabel,
                    subtitleLabel,
                    newRecipeButton,
                    formFrame,
                    emptyFrame,
                    recipesView
                }
            }
        };
    }

    /// <summary>
    /// Returns null when there is no current application, the key is absent, or the resource is not
    /// a T.
    /// </summary>
    private static T Res<T>(string key) where T : class =>
        (Application.Current?.Resources.TryGetValue(key, out var value) == true ? value as T : null)!;

    private void OnPickRecipeImage(object? sender, EventArgs e)
    {
        if (BindingContext is RecipesViewModel vm)
            _ = vm.PickRecipeImageCommand.ExecuteAsync(null);
    }
}
