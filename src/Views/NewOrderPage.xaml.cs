/*
 * Builds the new-order form in code and binds its inputs, picker, buttons and totals to the
 * NewOrderViewModel passed to the constructor, reloading it whenever the page appears.
 */
using MiridorApp.ViewModels;
using MiridorApp.Models;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MiridorApp.Views;

public partial class NewOrderPage : ContentPage
{
public NewOrderPage(NewOrderViewModel vm)
{
// Controls are built before BindingContext is set; their path bindings resolve once the next line
// assigns the view model.
InitializeComponent();
BindingContext = vm;
}

protected override void OnAppearing()
{
    base.OnAppearing();
    (BindingContext as NewOrderViewModel)?.LoadCommand.Execute(null);
}

/// <summary>
/// A missing key or mismatched type throws instead of returning a default.
/// </summary>
private static T Resource<T>(string key) => (T)Application.Current!.Resources[key];

private static Label SubLabel(string text) => new Label { Style = Resource<Style>("SubLabel"), Text = text };

private static Entry InputEntry(string path, string? placeholder, bool numeric = false)
{
var entry = new Entry
{
BackgroundColor = Resource<Color>("Bg3"),
TextColor = Resource<Color>("Text")
};
if (numeric)
entry.Keyboard = Keyboard.Numeric;
if (placeholder != null)
{
entry.Placeholder = placeholder;
entry.PlaceholderColor = Resource<Color>("Text3");
}
entry.SetBinding(Entry.TextProperty, path);
return entry;
}

private static Grid SectionHeader(string text) => new Grid
{
Padding = new Thickness(16, 12),
BackgroundColor = Resource<Color>("Card2"),
Children = { new Label { Style = Resource<Style>("SectionTitle"), Text = text } }
};

private static Grid TwoColumns() => new Grid
{
ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto))
};

private void InitializeComponent()
{
Title = "طلب جديد";
BackgroundColor = Resource<Color>("Bg");

// Customer details card
var orderDateStack = new VerticalStackLayout
{
Spacing = 4,
Children = { SubLabel("تاريخ الطلب"), InputEntry("OrderDate", null) }
};
Grid.SetColumn(orderDateStack, 0);
var deliveryDateStack = new VerticalStackLayout
{
Spacing = 4,
Children = { SubLabel("تاريخ التسليم"), InputEntry("DeliveryDate", "اختياري") }
};
Grid.SetColumn(deliveryDateStack, 1);
var datesGrid = new Grid
{
ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)),
ColumnSpacing = 10,
Children = { orderDateStack, deliveryDateStack }
};

var noteEditor = new Editor
{
AutoSize = EditorAutoSizeOption.TextChanges,
BackgroundColor = Resource<Color>("Bg3"),
MinimumHeightRequest = 60,
Placeholder = "أي ملاحظات إضافية...",
PlaceholderColor = Resource<Color>("Text3"),
TextColor = Resource<Color>("Text")
};
noteEditor.SetBinding(Editor.TextProperty, "Note");

var customerCard = new Frame
{
Padding = new Thickness(0),
Style = Resource<Style>("CardFrame"),
Content = new VerticalStackLayout
{
Spacing = 0,
Children =
{
SectionHeader("👤 بيانات الزبون"),
new VerticalStackLayout
{
Padding = new Thickness(16),
Spacing = 12,
Children =
{
new VerticalStackLayout
{
Spacing = 4,
Children = { SubLabel("اسم الزبون"), InputEntry("CustomerName", "أدخل اسم الزبون") }
},
datesGrid,
new VerticalStackLayout
{
Spacing = 4,
Children = { SubLabel("ملاحظة (اختياري)"), noteEditor }
}
}
}
}
}
};

// Add product card
var recipePicker = new Picker
{
Title = "اختر وصفة...",
BackgroundColor = Resource<Color>("Bg3"),
ItemDisplayBinding = new Binding("Name"),
TextColor = Resource<Color>("Text")
};
recipePicker.SetBinding(Picker.ItemsSourceProperty, "AvailableRecipes");
recipePicker.SetBinding(Picker.SelectedItemProperty, "SelectedRecipe");

var qtyStack = new VerticalStackLayout
{
Spacing = 4,
Children = { SubLabel("الكمية"), InputEntry("ProductQty", "1", true) }
};
Grid.SetColumn(qtyStack, 0);
var profitStack = new VerticalStackLayout
{
Spacing = 4,
Children = { SubLabel("نسبة الربح (%)"), InputEntry("ProfitPercent", "30", true) }
};
Grid.SetColumn(profitStack, 1);
var addButton = new Button
{
Style = Resource<Style>("PrimaryButton"),
Text = "➕",
VerticalOptions = LayoutOptions.End,
WidthRequest = 50
};
addButton.SetBinding(Button.CommandProperty, "AddProductCommand");
Grid.SetColumn(addButton, 2);

var addProductCard = new Frame
{
Padding = new Thickness(0),
Style = Resource<Style>("CardFrame"),
Content = new VerticalStackLayout
{
Spacing = 0,
Children =
{
SectionHeader("🍮 إضافة منتج للطلب"),
new VerticalStackLayout
{
Padding = new Thickness(16),
Spacing = 12,
Children =
{
new VerticalStackLayout
{
Spacing = 4,
Children = { SubLabel("اختر وصفة"), recipePicker }
},
new Grid
{
ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)),
ColumnSpacing = 10,
Children = { qtyStack, profitStack, addButton }
}
}
}
}
}
};

// Products card with totals
var productsList = new CollectionView
{
Margin = new Thickness(0, 4, 0, 0),
ItemTemplate = new DataTemplate(LoadProductTemplate)
};
productsList.SetBinding(ItemsView.ItemsSourceProperty, "Products");

var costGrid = TwoColumns();
var costLabel = new Label { Style = Resource<Style>("BodyLabel"), Text = "تكلفة الإنتاج" };
Grid.SetColumn(costLabel, 0);
var costValue = new Label { Style = Resource<Style>("RoseValue") };
costValue.SetBinding(Label.TextProperty, "TotalCostDisplay");
Grid.SetColumn(costValue, 1);
costGrid.Children.Add(costLabel);
costGrid.Children.Add(costValue);

var sellingGrid = TwoColumns();
var sellingLabel = new Label { Style = Resource<Style>("BodyLabel"), Text = "إجمالي المبيعات" };
Grid.SetColumn(sellingLabel, 0);
var sellingValue = new Label { Style = Resource<Style>("GoldValue") };
sellingValue.SetBinding(Label.TextProperty, "TotalSellingDisplay");
Grid.SetColumn(sellingValue, 1);
sellingGrid.Children.Add(sellingLabel);
sellingGrid.Children.Add(sellingValue);

var profitGrid = TwoColumns();
var profitLabel = new Label
{
FontFamily = "CairoBold",
FontSize = 16,
Text = "الربح الصافي",
TextColor = Resource<Color>("Text")
};
Grid.SetColumn(profitLabel, 0);
var profitValue = new Label
{
FontFamily = "CairoBold",
FontSize = 18,
TextColor = Resource<Color>("Green2")
};
profitValue.SetBinding(Label.TextProperty, "TotalProfitDisplay");
Grid.SetColumn(profitValue, 1);
profitGrid.Children.Add(profitLabel);
profitGrid.Children.Add(profitValue);

var totalsFrame = new Frame
{
Margin = new Thickness(0),
Padding = new Thickness(16),
BackgroundColor = Resource<Color>("Bg3"),
BorderColor = Resource<Color>("Gold"),
CornerRadius = 0,
Content = new VerticalStackLayout
{
Spacing = 8,
Children =
{
costGrid,
sellingGrid,
new BoxView { HeightRequest = 1, Color = Resource<Color>("Border") },
profitGrid
}
}
};

var productsCard = new Frame
{
Padding = new Thickness(0),
Style = Resource<Style>("CardFrame"),
Content = new VerticalStackLayout
{
Spacing = 0,
Children = { SectionHeader("🛒 المنتجات"), productsList, totalsFrame }
}
};
productsCard.SetBinding(IsVisibleProperty, new Binding("Products.Count", converter: Resource<IValueConverter>("IntToZeroBoolConverter"), converterParameter: "invert"));

// Actions
var saveButton = new Button { Style = Resource<Style>("PrimaryButton"), Text = "💾 حفظ الطلب" };
saveButton.SetBinding(Button.CommandProperty, "SaveOrderCommand");
var resetButton = new Button { Style = Resource<Style>("SecondaryButton"), Text = "🔄 مسح" };
resetButton.SetBinding(Button.CommandProperty, "ResetFormCommand");

Content = new ScrollView
{
Content = new VerticalStackLayout
{
Padding = new Thickness(16),
Spacing = 14,
Children =
{
new Label { Margin = new Thickness(0, 8, 0, 0), Style = Resource<Style>("PageTitle"), Text = "➕ طلب جديد" },
new Label { HorizontalOptions = LayoutOptions.Center, Style = Resource<Style>("SubLabel"), Text = "إنشاء طلب زبون جديد مع تاريخ التسليم" },
customerCard,
addProductCard,
productsCard,
new HorizontalStackLayout
{
Margin = new Thickness(0, 4, 0, 24),
Spacing = 10,
Children = { saveButton, resetButton }
}
}
}
};
}
}
