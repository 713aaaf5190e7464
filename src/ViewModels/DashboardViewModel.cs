/*
 * Fills dashboard bindings: one load command pulls order totals, ingredient and recipe counts and
 * recent orders from the database service, and a second command passes a route string to Shell
 * navigation. Money totals are kept as formatted dinar strings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiridorApp.Models;
using MiridorApp.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace MiridorApp.ViewModels;

public partial class DashboardViewModel : BaseViewModel
{
    private readonly DatabaseService _db;

    [ObservableProperty] private int totalOrders;
    [ObservableProperty] private string totalRevenue = "0 دج";
    [ObservableProperty] private string totalProfit = "0 دج";
    [ObservableProperty] private string totalCost = "0 دج";
    [ObservableProperty] private int ingredientCount;
    [ObservableProperty] private int recipeCount;
    [ObservableProperty] private ObservableCollection<Order> recentOrders = new();

    public DashboardViewModel(DatabaseService db)
    {
        _db = db;
        Title = "لوحة التحكم";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Repeated calls are dropped while a load is running, and the finally block clears the
        // flag even when a query throws.
        if (IsBusy) return;
        IsBusy = true;
        try
        {
            var (orders, revenue, profit, cost) = await _db.GetStatsAsync();
            TotalOrders = orders;
            // N0 rounds to whole units with group separators, so 12345.6 shows as "12,346 دج"
            // under en-US.
            TotalRevenue = $"{revenue:N0} دج";
            TotalProfit = $"{profit:N0} دج";
            TotalCost = $"{cost:N0} دج";

            var ings = await _db.GetIngredientsAsync();
            IngredientCount = ings.Count;

            var recs = await _db.GetRecipesAsync();
            RecipeCount = recs.Count;

            var recent = await _db.GetOrdersAsync();
            // Takes the first five in service order; assigning a new collection raises one
            // property change instead of many item events.
            RecentOrders = new ObservableCollection<Order>(recent.Take(5));
        }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    private async Task NavigateTo(string route)
    {
        await Shell.Current.GoToAsync(route);
    }
}
