/*
 * Shows saved orders and one order at a time in detail. LoadAsync replaces the list from
 * DatabaseService, ViewOrder and CloseDetail set or clear SelectedOrder, and deleting asks first,
 * then reloads.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiridorApp.Models;
using MiridorApp.Services;
using System.Collections.ObjectModel;

namespace MiridorApp.ViewModels;

public partial class OrdersViewModel : BaseViewModel
{
    private readonly DatabaseService _db;

    [ObservableProperty] private ObservableCollection<Order> orders = new();
    /// <summary>
    /// A selected order opens the page's detail overlay; null closes it.
    /// </summary>
    [ObservableProperty] private Order? selectedOrder;

    public OrdersViewModel(DatabaseService db)
    {
        _db = db;
        Title = "سجل الطلبات";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // GetOrdersAsync returns the newest first, each with its products.
        var list = await _db.GetOrdersAsync();
        // Assigning a new collection raises a change for Orders.
        Orders = new ObservableCollection<Order>(list);
    }

    [RelayCommand]
    private void ViewOrder(Order order) => SelectedOrder = order;

    [RelayCommand]
    private void CloseDetail() => SelectedOrder = null;

    [RelayCommand]
    private async Task DeleteOrderAsync(Order order)
    {
        // Answering لا leaves the order and the list untouched.
        if (!await BaseViewModel.ConfirmAsync("هل تريد حذف هذا الطلب؟")) return;
        await _db.DeleteOrderAsync(order);
        await LoadAsync();
    }
}
