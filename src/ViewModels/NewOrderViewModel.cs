/*
 * Builds one order in memory and saves it. LoadAsync fills the recipe choices. AddProduct turns
 * the selected recipe, quantity and profit percent into an OrderProduct line. SaveOrderAsync sums
 * the lines into an Order for DatabaseService and then resets the form. The three total displays
 * are recomputed from Products whenever a line is added or removed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiridorApp.Models;
using MiridorApp.Services;
using System.Collections.ObjectModel;

namespace MiridorApp.ViewModels;

public partial class NewOrderViewModel : BaseViewModel
{
    private readonly DatabaseService _db;

    [ObservableProperty] private string customerName = string.Empty;
    /// <summary>
    /// The "/" in this custom format is replaced by the current culture's date separator, so the
    /// text follows the device's culture.
    /// </summary>
    [ObservableProperty] private string orderDate = DateTime.Now.ToString("yyyy/MM/dd");
    [ObservableProperty] private string? deliveryDate;
    [ObservableProperty] private string? note;
    [ObservableProperty] private ObservableCollection<Recipe> availableRecipes = new();
    [ObservableProperty] private Recipe? selectedRecipe;
    [ObservableProperty] private string productQty = "1";
    [ObservableProperty] private string profitPercent = "30";

    /// <summary>
    /// Get-only and never replaced, so the CollectionChanged handler hooked in the constructor
    /// stays attached; ResetForm clears it instead.
    /// </summary>
    public ObservableCollection<OrderProduct> Products { get; } = new();

    public string TotalCostDisplay => $"{Products.Sum(p => p.LineCost):F2} دج";
    public string TotalSellingDisplay => $"{Products.Sum(p => p.LineTotal):F2} دج";
    public string TotalProfitDisplay => $"{Products.Sum(p => p.LineProfit):F2} دج";

    public NewOrderViewModel(DatabaseService db)
    {
        _db = db;
        Title = "طلب جديد";
        // The totals follow every product added or removed.
        Products.CollectionChanged += (_, _) =>
        {
            OnPropertyChanged(nameof(TotalCostDisplay));
            OnPropertyChanged(nameof(TotalSellingDisplay));
            OnPropertyChanged(nameof(TotalProfitDisplay));
        };
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // GetRecipesAsync fills each recipe's TotalCost from current ingredient prices.
        var recipes = await _db.GetRecipesAsync();
        AvailableRecipes = new ObservableCollection<Recipe>(recipes);
    }

    [RelayCommand]
    private void AddProduct()
    {
        // Missing recipe, unparsable text or a quantity of zero or less is silently ignored.
        if (SelectedRecipe == null || !double.TryParse(ProductQty, out double qty) || qty <= 0
            || !double.TryParse(ProfitPercent, out double percent)) return;
        // Cost and price are copied from the recipe now, so later ingredient price changes do not
        // alter lines already added. Example: TotalCost 200 with percent 30 gives UnitSelling 200
        // × 1.3 = 260.
        Products.Add(new OrderProduct
        {
            RecipeId = SelectedRecipe.Id,
            RecipeName = SelectedRecipe.Name,
            Quantity = qty,
            ProfitPercent = percent,
            UnitCost = SelectedRecipe.TotalCost,
            UnitSelling = SelectedRecipe.TotalCost * (1 + percent / 100)
        });
    }

    [RelayCommand]
    private void RemoveProduct(OrderProduct product) => Products.Remove(product);

    [RelayCommand]
    private async Task SaveOrderAsync()
    {
        if (string.IsNullOrWhiteSpace(CustomerName))
        {
            await Shell.Current.DisplayAlert("خطأ", "يرجى إدخال اسم الزبون", "حسناً");
            return;
        }
        if (Products.Count == 0)
        {
            await Shell.Current.DisplayAlert("خطأ", "يرجى إضافة منتج واحد على الأقل", "حسناً");
            return;
        }
        // Totals are summed again here, not read from the display strings, which are rounded to
        // two decimals. ToList copies the lines into a new list, so the Products.Clear in
        // ResetForm leaves the saved order's list intact.
        var order = new Order
        {
            CustomerName = CustomerName.Trim(),
            Date = OrderDate,
            DeliveryDate = DeliveryDate,
            Note = Note,
            TotalCost = Products.Sum(p => p.LineCost),
            TotalSelling = Products.Sum(p => p.LineTotal),
            TotalProfit = Products.Sum(p => p.LineProfit),
            Products = Products.ToList()
        };
        await _db.SaveOrderAsync(order);
        await Shell.Current.DisplayAlert("✓", "تم حفظ الطلب بنجاح", "حسناً");
        // Reached only after the save and its alert finish; a save that throws leaves the form as
        // it was.
        ResetForm();
    }

    [RelayCommand]
    private void ResetForm()
    {
        CustomerName = string.Empty;
        OrderDate = DateTime.Now.ToString("yyyy/MM/dd");
        DeliveryDate = null;
        Note = null;
        // AvailableRecipes is kept, so a new order can start without reloading.
        SelectedRecipe = null;
        ProductQty = "1";
        ProfitPercent = "30";
        Products.Clear();
    }
}
