/*
 * Builds an order card in code. It is a Frame with a header row and a totals row. The header holds
 * the customer name, the order and delivery dates, and view and delete buttons. The totals row
 * shows cost, selling and profit figures in three columns. Every value is bound to the card's
 * inherited BindingContext, which is an order item. The buttons bind to commands on the enclosing
 * page's BindingContext. Styles and colors come from FindPageResource.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace MiridorApp.Views;

public partial class OrdersPage : ContentPage
{
	/// <summary>
	/// Each call creates a new set of controls, so no control is shared between cards. The returned
	/// Frame has no BindingContext of its own and takes one from wherever it is placed.
	/// </summary>
	object LoadOrderCardTemplate()
	{
		var card = new Frame
		{
			Margin = new Thickness(0, 0, 0, 10),
			Padding = new Thickness(0),
		};
		// When the key is found nowhere, FindPageResource returns null, and the frame is left
		// without the shared card style.
		card.SetValue(VisualElement.StyleProperty, FindPageResource("CardFrame"));

		var cardStack = new VerticalStackLayout { Spacing = 0 };

		// The star column gives the name and dates all the width the Auto column, sized to the two
		// buttons, leaves over.
		var headerGrid = new Grid
		{
			Padding = new Thickness(16, 12),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto),
			},
		};
		headerGrid.SetValue(VisualElement.BackgroundColorProperty, FindPageResource("Card2"));

		var infoStack = new VerticalStackLayout { Spacing = 2 };
		Grid.SetColumn(infoStack, 0);

		var customerLabel = new Label
		{
			FontFamily = "CairoBold",
			FontSize = 14,
		};
		customerLabel.SetBinding(Label.TextProperty, new Binding("CustomerName", stringFormat: "👤 {0}"));
		customerLabel.SetValue(Label.TextColorProperty, FindPageResource("Text"));
		infoStack.Children.Add(customerLabel);

		var datesLabel = new Label { FontSize = 11 };
		datesLabel.SetValue(Label.TextColorProperty, FindPageResource("Text3"));

		// The label is split into four spans so that only the two date values are bound while the
		// titles stay fixed. Every span takes the label's size and color.
		var orderDateTitle = new Span { Text = "الطلب: " };
		var orderDateValue = new Span();
		orderDateValue.SetBinding(Span.TextProperty, new Binding("Date"));
		var deliveryDateTitle = new Span { Text = "  |  تسليم: " };
		var deliveryDateValue = new Span();
		deliveryDateValue.SetBinding(Span.TextProperty, new Binding("DeliveryDateDisplay"));

		var datesText = new FormattedString();
		datesText.Spans.Add(orderDateTitle);
		datesText.Spans.Add(orderDateValue);
		datesText.Spans.Add(deliveryDateTitle);
		datesText.Spans.Add(deliveryDateValue);
		datesLabel.FormattedText = datesText;
		infoStack.Children.Add(datesLabel);
		headerGrid.Children.Add(infoStack);

		var actionsStack = new HorizontalStackLayout { Spacing = 6 };
		Grid.SetColumn(actionsStack, 1);

		var viewButton = new Button
		{
			Padding = new Thickness(0),
			HeightRequest = 36,
			WidthRequest = 40,
		};
		// The card's own BindingContext is the order item, so the command is looked up on the
		// nearest ContentPage ancestor's BindingContext. Outside such a page the binding finds no
		// command.
		viewButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewOrderCommand",
			source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
		// "." passes the whole bound item as the parameter, so the page command receives the order
		// itself.
		viewButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
		viewButton.SetValue(VisualElement.StyleProperty, FindPageResource("SmallButton"));
		// U+FE0F asks for the emoji presentation of the preceding symbol.
		viewButton.Text = "👁\uFE0F";
		actionsStack.Children.Add(viewButton);

		var deleteButton = new Button
		{
			Padding = new Thickness(0),
			HeightRequest = 36,
			WidthRequest = 40,
		};
		deleteButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DeleteOrderCommand",
			source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
		deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
		deleteButton.SetValue(VisualElement.StyleProperty, FindPageResource("DangerButton"));
		deleteButton.Text = "🗑\uFE0F";
		actionsStack.Children.Add(deleteButton);

		headerGrid.Children.Add(actionsStack);
		cardStack.Children.Add(headerGrid);

		// Three equal star columns hold cost, selling and profit. Their stacks are aligned start,
		// center and end, so the figures spread across the full row.
		var totalsGrid = new Grid
		{
			Padding = new Thickness(16, 10),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
			},
		};

		var costStack = new VerticalStackLayout { Spacing = 2 };
		Grid.SetColumn(costStack, 0);
		var costTitle = new Label();
		costTitle.SetValue(VisualElement.StyleProperty, FindPageResource("SubLabel"));
		costTitle.Text = "التكلفة";
		costStack.Children.Add(costTitle);
		var costValue = new Label { FontSize = 13 };
		costValue.SetValue(VisualElement.StyleProperty, FindPageResource("RoseValue"));
		costValue.SetBinding(Label.TextProperty, new Binding("TotalCostDisplay"));
		costStack.Children.Add(costValue);
		totalsGrid.Children.Add(costStack);

		// The stack is centered in its column, and its labels are centered too, so the title and
		// value line up.
		var sellingStack = new VerticalStackLayout
		{
			HorizontalOptions = LayoutOptions.Center,
			Spacing = 2,
		};
		Grid.SetColumn(sellingStack, 1);
		var sellingTitle = new Label { HorizontalOptions = LayoutOptions.Center };
		sellingTitle.SetValue(VisualElement.StyleProperty, FindPageResource("SubLabel"));
		sellingTitle.Text = "المبيعات";
		sellingStack.Children.Add(sellingTitle);
		var sellingValue = new Label
		{
			FontSize = 13,
			HorizontalOptions = LayoutOptions.Center,
		};
		sellingValue.SetValue(VisualElement.StyleProperty, FindPageResource("GoldValue"));
		sellingValue.SetBinding(Label.TextProperty, new Binding("TotalSellingDisplay"));
		sellingStack.Children.Add(sellingValue);
		totalsGrid.Children.Add(sellingStack);

		var profitStack = new VerticalStackLayout
		{
			HorizontalOptions = LayoutOptions.End,
			Spacing = 2,
		};
		Grid.SetColumn(profitStack, 2);
		var profitTitle = new Label { HorizontalOptions = LayoutOptions.End };
		profitTitle.SetValue(VisualElement.StyleProperty, FindPageResource("SubLabel"));
		profitTitle.Text = "الربح";
		profitStack.Children.Add(profitTitle);
		var profitValue = new Label
		{
			FontSize = 13,
			HorizontalOptions = LayoutOptions.End,
		};
		profitValue.SetValue(VisualElement.StyleProperty, FindPageResource("GreenValue"));
		profitValue.SetBinding(Label.TextProperty, new Binding("TotalProfitDisplay"));
		profitStack.Children.Add(profitValue);
		totalsGrid.Children.Add(profitStack);

		cardStack.Children.Add(totalsGrid);
		card.Content = cardStack;
		return card;
	}

	/// <summary>
	/// Looks in the page's own Resources first, then in the application's. It returns null when
	/// neither holds the key or when there is no current Application.
	/// </summary>
	object FindPageResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
