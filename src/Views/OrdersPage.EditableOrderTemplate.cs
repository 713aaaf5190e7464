/*
 * Builds the item template for a list of orders, stacking two-way entries for customer name and
 * date, read-only labels for delivery date and totals, and two buttons that carry the item itself
 * as their command parameter.
 */
using MiridorApp.Models;
using MiridorApp.Services;
using MiridorApp.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace MiridorApp.Views;

public partial class OrdersPage : ContentPage
{
    private static DataTemplate CreateOrderTemplate()
    {
        // The factory lambda runs once per realised item, so each order gets its own fresh set of
        // controls.
        return new DataTemplate(() =>
        {
            var customerNameEntry = new Entry();
            // TwoWay makes typing in the entry write back to CustomerName on the bound item.
            customerNameEntry.SetBinding(Entry.TextProperty, new Binding(nameof(Order.CustomerName), BindingMode.TwoWay));

            var dateEntry = new Entry();
            dateEntry.SetBinding(Entry.TextProperty, new Binding(nameof(Order.Date), BindingMode.TwoWay));

            var deliveryDateLabel = new Label();
            // Default mode for Label.Text is one-way, so this display property is only read.
            deliveryDateLabel.SetBinding(Label.TextProperty, new Binding(nameof(Order.DeliveryDateDisplay)));

            var firstActionButton = new Button();
            // The "." path binds to the whole item, so any command receives the order itself.
            firstActionButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

            var secondActionButton = new Button();
            secondActionButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

            var totalCostLabel = new Label();
            totalCostLabel.SetBinding(Label.TextProperty, new Binding(nameof(Order.TotalCostDisplay)));

            var totalSellingLabel = new Label();
            totalSellingLabel.SetBinding(Label.TextProperty, new Binding(nameof(Order.TotalSellingDisplay)));

            var totalProfitLabel = new Label();
            totalProfitLabel.SetBinding(Label.TextProperty, new Binding(nameof(Order.TotalProfitDisplay)));

            // Children appear top to bottom in this order.
            return new VerticalStackLayout
            {
                Children =
                {
                    customerNameEntry,
                    dateEntry,
                    deliveryDateLabel,
                    firstActionButton,
                    secondActionButton,
                    totalCostLabel,
                    totalSellingLabel,
                    totalProfitLabel
                }
            };
        });
    }
}
