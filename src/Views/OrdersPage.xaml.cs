/*
 * Builds the orders page in code: a scrolling list bound to the view model's Orders, plus a detail
 * overlay whose visibility follows SelectedOrder. LoadCommand runs each time the page appears.
 */
using MiridorApp.ViewModels;

namespace MiridorApp.Views;

public partial class OrdersPage : ContentPage
{
    public OrdersPage(OrdersViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        // The `as` cast yields null if BindingContext is not an OrdersViewModel, which skips the
        // load instead of throwing.
        base.OnAppearing();
        (BindingContext as OrdersViewModel)?.LoadCommand.Execute(null);
    }

    private static object? Res(string key)
    {
        var resources = Application.Current?.Resources;
        // A missing application or key gives null rather than an exception.
        return resources != null && resources.TryGetValue(key, out var value) ? value : null;
    }

    private static ColumnDefinitionCollection StarAutoColumns() =>
        new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto));

    private void InitializeComponent()
    {
        Title = "سجل الطلبات";
        SetValue(VisualElement.BackgroundColorProperty, Res("Bg"));

        // Order list
        var listStack = new VerticalStackLayout { Padding = new Thickness(16), Spacing = 14 };

        var titleLabel = new Label { Margin = new Thickness(0, 8, 0, 0), Style = (Style?)Res("PageTitle"), Text = "📦 سجل الطلبات" };
        listStack.Children.Add(titleLabel);

        var subtitleLabel = new Label { HorizontalOptions = LayoutOptions.Center, Style = (Style?)Res("SubLabel"), Text = "جميع طلبات الزبائن" };
        listStack.Children.Add(subtitleLabel);

        var emptyFrame = new Frame();
        emptyFrame.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("Orders.Count", converter: (IValueConverter?)Res("IntToZeroBoolConverter")));
        emptyFrame.Style = (Style?)Res("CardFrame");
        var emptyStack = new VerticalStackLayout { Padding = new Thickness(20), HorizontalOptions = LayoutOptions.Center };
        emptyStack.Children.Add(new Label { FontSize = 48, HorizontalOptions = LayoutOptions.Center, Opacity = 0.4, Text = "📭" });
        emptyStack.Children.Add(new Label { HorizontalOptions = LayoutOptions.Center, Style = (Style?)Res("SubLabel"), Text = "لا توجد طلبات بعد" });
        emptyFrame.Content = emptyStack;
        listStack.Children.Add(emptyFrame);

        var ordersView = new CollectionView();
        ordersView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Orders"));
        ordersView.ItemTemplate = new DataTemplate(LoadOrderCardTemplate);
        listStack.Children.Add(ordersView);

        listStack.Children.Add(new BoxView { HeightRequest = 40, Color = Colors.Transparent });

        var listScroll = new ScrollView { Content = listStack };

        // Order detail overlay
        var overlay = new Grid { BackgroundColor = new Color(0f, 0f, 0f, 0.8f) };
        overlay.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("SelectedOrder", converter: (IValueConverter?)Res("NotNullBoolConverter")));

        var detailFrame = new Frame { Margin = new Thickness(12), Padding = new Thickness(0) };
        detailFrame.SetValue(VisualElement.BackgroundColorProperty, Res("Bg2"));
        detailFrame.SetValue(Microsoft.Maui.Controls.Frame.BorderColorProperty, Res("Border"));
        detailFrame.CornerRadius = 16f;
        detailFrame.MaximumHeightRequest = 600;
        detailFrame.VerticalOptions = LayoutOptions.Center;

        var detailStack = new VerticalStackLayout { Spacing = 0 };

        var headerGrid = new Grid { Padding = new Thickness(16, 14) };
        headerGrid.SetValue(VisualElement.BackgroundColorProperty, Res("Card2"));
        headerGrid.ColumnDefinitions = StarAutoColumns();

        var headerLabel = new Label { FontFamily = "CairoBold", FontSize = 16, Text = "🧾 تفاصيل الطلب" };
        Grid.SetColumn(headerLabel, 0);
        headerLabel.SetValue(Label.TextColorProperty, Res("Gold2"));
        headerGrid.Children.Add(headerLabel);

        var closeButton = new Button { Padding = new Thickness(0) };
        Grid.SetColumn(closeButton, 1);
        closeButton.SetBinding(Button.CommandProperty, new Binding("CloseDetailCommand"));
        closeButton.HeightRequest = 36;
        closeButton.Style = (Style?)Res("SmallButton");
        closeButton.Text = "✕";
        closeButton.WidthRequest = 36;
        headerGrid.Children.Add(closeButton);
        detailStack.Children.Add(headerGrid);

        var bodyStack = new VerticalStackLayout { Padding = new Thickness(16), Spacing = 12 };

        var customerLabel = new Label { FontFamily = "CairoBold", FontSize = 16 };
        customerLabel.SetBinding(Label.TextProperty, new Binding("SelectedOrder.CustomerName", stringFormat: "👤 {0}"));
        customerLabel.SetValue(Label.TextColorProperty, Res("Text"));
        bodyStack.Children.Add(customerLabel);

        var datesLabel = new Label { FontSize = 12 };
        datesLabel.SetValue(Label.TextColorProperty, Res("Text3"));
        var dates = new FormattedString();
        dates.Spans.Add(new Span { Text = "تاريخ الطلب: " });
        var orderDateSpan = new Span();
        orderDateSpan.SetBinding(Span.TextProperty, new Binding("SelectedOrder.Date"));
        orderDateSpan.SetValue(Span.TextColorProperty, Res("Text2"));
        dates.Spans.Add(orderDateSpan);
        dates.Spans.Add(new Span { Text = "   تسليم: " });
        var deliveryDateSpan = new Span();
        deliveryDateSpan.SetBinding(Span.TextProperty, new Binding("SelectedOrder.DeliveryDateDisplay"));
        deliveryDateSpan.SetValue(Span.TextColorProperty, Res("Text2"));
        dates.Spans.Add(deliveryDateSpan);
        datesLabel.FormattedText = dates;
        bodyStack.Children.Add(datesLabel);

        var topDivider = new BoxView { HeightRequest = 1 };
        topDivider.SetValue(BoxView.ColorProperty, Res("Border"));
        bodyStack.Children.Add(topDivider);

        var productsTitle = new Label { FontSize = 14, Style = (Style?)Res("SectionTitle"), Text = "المنتجات" };
        bodyStack.Children.Add(productsTitle);

        var productsView = new CollectionView();
        productsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("SelectedOrder.Products"));
        productsView.ItemTemplate = new DataTemplate(LoadProductTemplate);
        bodyStack.Children.Add(productsView);

        var bottomDivider = new BoxView { HeightRequest = 1 };
        bottomDivider.SetValue(BoxView.ColorProperty, Res("Border"));
        bodyStack.Children.Add(bottomDivider);

        var costGrid = new Grid { ColumnDefinitions = StarAutoColumns() };
        var costCaption = new Label { Style = (Style?)Res("BodyLabel"), Text = "تكلفة الإنتاج" };
        Grid.SetColumn(costCaption, 0);
        costGrid.Children.Add(costCaption);
        var costValue = new Label { Style = (Style?)Res("RoseValue") };
        Grid.SetColumn(costValue, 1);
        costValue.SetBinding(Label.TextProperty, new Binding("SelectedOrder.TotalCostDisplay"));
        costGrid.Children.Add(costValue);
        bodyStack.Children.Add(costGrid);

        var sellingGrid = new Grid { ColumnDefinitions = StarAutoColumns() };
        var sellingCaption = new Label { Style = (Style?)Res("BodyLabel"), Text = "إجمالي المبيعات" };
        Grid.SetColumn(sellingCaption, 0);
        sellingGrid.Children.Add(sellingCaption);
        var sellingValue = new Label { Style = (Style?)Res("GoldValue") };
        Grid.SetColumn(sellingValue, 1);
        sellingValue.SetBinding(Label.TextProperty, new Binding("SelectedOrder.TotalSellingDisplay"));
        sellingGrid.Children.Add(sellingValue);
        bodyStack.Children.Add(sellingGrid);

        var profitGrid = new Grid { ColumnDefinitions = StarAutoColumns() };
        var profitCaption = new Label { FontFamily = "CairoBold", FontSize = 16, Text = "الربح الصافي" };
        Grid.SetColumn(profitCaption, 0);
        profitCaption.SetValue(Label.TextColorProperty, Res("Text"));
        profitGrid.Children.Add(profitCaption);
        var profitValue = new Label { FontFamily = "CairoBold", FontSize = 18 };
        Grid.SetColumn(profitValue, 1);
        profitValue.SetBinding(Label.TextProperty, new Binding("SelectedOrder.TotalProfitDisplay"));
        profitValue.SetValue(Label.TextColorProperty, Res("Green2"));
        profitGrid.Children.Add(profitValue);
        bodyStack.Children.Add(profitGrid);

        var noteLabel = new Label { FontSize = 12 };
        noteLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("SelectedOrder.Note", converter: (IValueConverter?)Res("NotNullBoolConverter")));
        noteLabel.SetBinding(Label.TextProperty, new Binding("SelectedOrder.Note", stringFormat: "📝 {0}"));
        noteLabel.SetValue(Label.TextColorProperty, Res("Text3"));
        bodyStack.Children.Add(noteLabel);

        detailStack.Children.Add(bodyStack);
        detailFrame.Content = new ScrollView { Content = detailStack };
        overlay.Children.Add(detailFrame);

        var rootGrid = new Grid();
        rootGrid.Children.Add(listScroll);
        rootGrid.Children.Add(overlay);
        Content = rootGrid;
    }
}
