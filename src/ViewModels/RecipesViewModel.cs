/*
 * Backs a recipe editor screen. LoadAsync fills the recipe list and the full ingredient list from
 * DatabaseService. A shared form state (name, image, items, edit id, cost) is filled by
 * OpenNewRecipe or EditRecipe, changed by the item commands, and then saved or discarded.
 * FilteredIngredients is rebuilt from AvailableIngredients minus the ingredients already in
 * RecipeItems, so an ingredient can be added to a recipe only once. Whenever either source
 * collection is replaced, the change handler must be attached to the new instance and the filter
 * rebuilt.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiridorApp.Models;
using MiridorApp.Services;
using System.Collections.ObjectModel;

namespace MiridorApp.ViewModels;

public partial class RecipesViewModel : BaseViewModel
{
    private readonly DatabaseService _db;

    [ObservableProperty] private ObservableCollection<Recipe> recipes = new();
    /// <summary>
    /// Holds every ingredient from the database and is the source that FilteredIngredients is
    /// derived from.
    /// </summary>
    [ObservableProperty] private ObservableCollection<Ingredient> availableIngredients = new(); // complete list
    [ObservableProperty] private ObservableCollection<Ingredient> filteredIngredients = new(); // filtered list
    [ObservableProperty] private string recipeName = string.Empty;
    [ObservableProperty] private string? recipeImageBase64;
    [ObservableProperty] private ObservableCollection<RecipeItem> recipeItems = new();
    [ObservableProperty] private bool isEditingRecipe;
    /// <summary>
    /// Holds 0 while the form describes a new recipe and is copied into Recipe.Id on save.
    /// </summary>
    [ObservableProperty] private int editingRecipeId;
    [ObservableProperty] private Ingredient? selectedIngredient;
    [ObservableProperty] private string itemQty = string.Empty;
    [ObservableProperty] private string itemUnit = string.Empty;
    [ObservableProperty] private ObservableCollection<string> unitOptions = new();
    [ObservableProperty] private bool showForm;
    [ObservableProperty] private double formTotalCost;

    public RecipesViewModel(DatabaseService db)
    {
        _db = db;
        Title = "الوصفات";
        // These subscriptions cover only the initial collections. Each later replacement of either
        // collection attaches the handler again itself.
        AvailableIngredients.CollectionChanged += OnCollectionsChanged;
        RecipeItems.CollectionChanged += OnCollectionsChanged;
    }

    private void OnCollectionsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateFilteredIngredients();
    }

    private void UpdateFilteredIngredients()
    {
        // A rebuild with 10 available ingredients, 3 of which are in RecipeItems, leaves 7 to
        // choose from. The check is linear per ingredient, so the rebuild costs available times
        // items.
        FilteredIngredients = new ObservableCollection<Ingredient>(
            AvailableIngredients.Where(i => RecipeItems.All(r => r.IngredientId != i.Id)));
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // A call made while a load is running returns at once without reloading.
        if (IsBusy) return;
        IsBusy = true;
        try
        {
            var list = await _db.GetRecipesAsync();
            Recipes = new ObservableCollection<Recipe>(list);

            var ingredients = await _db.GetIngredientsAsync();
            AvailableIngredients = new ObservableCollection<Ingredient>(ingredients);
            // Assigning a new collection raises no CollectionChanged, so the handler is attached
            // to the new instance and the filter is rebuilt explicitly.
            AvailableIngredients.CollectionChanged += OnCollectionsChanged;
            UpdateFilteredIngredients();
        }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    private void OpenNewRecipe()
    {
        ResetRecipeForm();
        ShowForm = true;
    }

    [RelayCommand]
    private void EditRecipe(Recipe recipe)
    {
        RecipeName = recipe.Name;
        RecipeImageBase64 = recipe.ImageBase64;
        // Copies the recipe's items into a new collection, so adds and removes change the form's
        // list and not recipe.Items.
        RecipeItems = new ObservableCollection<RecipeItem>(recipe.Items);
        RecipeItems.CollectionChanged += OnCollectionsChanged;
        EditingRecipeId = recipe.Id;
        IsEditingRecipe = true;
        RecalcCost();
        UpdateFilteredIngredients();
        ShowForm = true;
    }

    [RelayCommand]
    private async Task DeleteRecipeAsync(Recipe recipe)
    {
        if (!await BaseViewModel.ConfirmAsync("هل تريد حذف هذه الوصفة؟")) return;
        await _db.DeleteRecipeAsync(recipe);
        // Reloads so the list no longer shows the deleted recipe.
        await LoadAsync();
    }

    [RelayCommand]
    private void AddItemToRecipe()
    {
        // Silently ignores input when no ingredient is selected or the quantity is not a positive
        // number. For example, "abc", "0" and "-2" all leave the form unchanged.
        if (SelectedIngredient == null || !double.TryParse(ItemQty, out double qty) || qty <= 0) return;
        if (RecipeItems.Any(i => i.IngredientId == SelectedIngredient.Id)) return;
        var item = new RecipeItem
        {
            IngredientId = SelectedIngredient.Id,
            Ingredient = SelectedIngredient,
            Quantity = qty,
            Unit = ItemUnit
        };
        // Adding the item raises CollectionChanged, which removes this ingredient from
        // FilteredIngredients.
        RecipeItems.Add(item);
        // Clearing the selection runs OnSelectedIngredientChanged, which empties UnitOptions.
        SelectedIngredient = null;
        ItemQty = string.Empty;
        // The cost is recomputed explicitly here and in RemoveItem, because the collection handler
        // only refreshes the filter.
        RecalcCost();
    }

    [RelayCommand]
    private void RemoveItem(RecipeItem item)
    {
        RecipeItems.Remove(item);
        RecalcCost();
    }

    [RelayCommand]
    private async Task SaveRecipeAsync()
    {
        if (string.IsNullOrWhiteSpace(RecipeName))
        {
            await Shell.Current.DisplayAlert("خطأ", "يرجى إدخال اسم الوصفة", "حسناً");
            return;
        }
        var recipe = new Recipe
        {
            Id = EditingRecipeId,
            Name = RecipeName.Trim(),
            ImageBase64 = RecipeImageBase64,
            Items = RecipeItems.ToList()
        };
        // نسخة تجريبية
        if (!((Application.Current as App)?.Activated ?? false) && await _db.GetRecipesCountAsync() >= 1)
        {
            await Shell.Current.DisplayAlert("نسخة تجريبية", "يجب تفعيل التطبيق للاستمرار", "حسناً");
            return;
        }
        await _db.SaveRecipeAsync(recipe);
        ShowForm = false;
        ResetRecipeForm();
        await LoadAsync();
    }

    [RelayCommand]
    private async Task PickRecipeImageAsync()
    {
        var file = await FilePicker.PickAsync(new PickOptions
        {
            PickerTitle = "اختر صورة الوصفة",
            FileTypes = FilePickerFileType.Images
        });
        // Null means the picker was cancelled, so the current image is kept.
        if (file is null) return;
        await using var stream = await file.OpenReadAsync();
        using var ms = new MemoryStream();
        await stream.CopyToAsync(ms);
        // Reads the whole image into memory and stores it as a Base64 string on the form.
        RecipeImageBase64 = Convert.ToBase64String(ms.ToArray());
    }

    [RelayCommand]
    private void CancelForm()
    {
        ShowForm = false;
        ResetRecipeForm();
    }

    private void ResetRecipeForm()
    {
        RecipeName = string.Empty;
        RecipeImageBase64 = null;
        // A fresh collection drops the edited recipe's items, and it needs its own handler
        // subscription.
        RecipeItems = new ObservableCollection<RecipeItem>();
        RecipeItems.CollectionChanged += OnCollectionsChanged;
        EditingRecipeId = 0;
        IsEditingRecipe = false;
        SelectedIngredient = null;
        ItemQty = string.Empty;
        FormTotalCost = 0;
        UpdateFilteredIngredients();
    }

    private void RecalcCost()
    {
        // Sums each item's LineCost. Two items costing 1.5 and 2.25 give 3.75.
        FormTotalCost = RecipeItems.Sum(i => i.LineCost);
    }

    private static ObservableCollection<string> GetUnitOptions(Ingredient ing)
    {
        var usage = ing.UsageUnit;
        // Mass and volume ingredients may be entered in either unit of their pair, listed smaller
        // unit first. Any other usage unit is offered alone.
        if (usage == "غ" || usage == "كغ")
            return new ObservableCollection<string> { "غ", "كغ" };

        if (usage == "مل" || usage == "لتر")
            return new ObservableCollection<string> { "مل", "لتر" };

        return new ObservableCollection<string> { usage };
    }

    partial void OnSelectedIngredientChanged(Ingredient? value)
    {
        if (value == null)
        {
            UnitOptions = new ObservableCollection<string>();
            return;
        }

        UnitOptions = GetUnitOptions(value);
        // Defaults the unit to the first option, which is the smaller unit for the paired cases.
        // The quantity is cleared so a value typed for the previous ingredient is not reused.
        ItemUnit = UnitOptions.FirstOrDefault() ?? value.UsageUnit;
        ItemQty = string.Empty;
    }
}
