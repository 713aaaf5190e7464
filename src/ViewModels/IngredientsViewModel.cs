/*
 * Keeps the ingredient list and one add-or-edit form whose fields are plain strings, parsed only
 * on save. ShowEdit copies an ingredient into the form and remembers its id. SaveAsync checks the
 * text, hands an Ingredient with that id to DatabaseService, then clears the form and reloads.
 * ResetForm puts back the starting values. Deleting asks first and then reloads, so the list shown
 * is replaced, not changed in place.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiridorApp.Models;
using MiridorApp.Services;
using System.Collections.ObjectModel;

namespace MiridorApp.ViewModels;

public partial class IngredientsViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    /// <summary>
    /// Id of the ingredient being edited, written into the saved Ingredient's Id. It is zero while
    /// the form is for a new ingredient, set by ShowEdit and cleared by ResetForm.
    /// </summary>
    private int _editingId;

    /// <summary>
    /// Weights and volumes convert in recipes (RecipeItem); كيس and حبة are bought or counted as they are.
    /// </summary>
    public static List<string> Units { get; } = new() { "غ", "كغ", "مل", "لتر", "كيس", "حبة" };

    [ObservableProperty] private ObservableCollection<Ingredient> ingredients = new();
    /// <summary>
    /// Changing this also raises a change for FormButtonLabel, so the button text follows the mode.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FormButtonLabel))]
    private bool isEditing;
    [ObservableProperty] private string formName = string.Empty;
    [ObservableProperty] private string formPurchasePrice = string.Empty;
    [ObservableProperty] private string formPurchaseQuantity = "1";
    [ObservableProperty] private string formPurchaseUnit = "كغ";
    [ObservableProperty] private string formUsageUnit = "غ";
    [ObservableProperty] private string formEquivalent = string.Empty;

    public string FormButtonLabel => IsEditing ? "💾 حفظ التعديل" : "➕ إضافة المكون";

    public IngredientsViewModel(DatabaseService db)
    {
        _db = db;
        Title = "المكونات";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        var list = await _db.GetIngredientsAsync();
        // A new collection is assigned, which raises a change for Ingredients itself, instead of
        // the old one being edited.
        Ingredients = new ObservableCollection<Ingredient>(list);
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        if (string.IsNullOrWhiteSpace(FormName))
        {
            await Shell.Current.DisplayAlert("خطأ", "يرجى إدخال اسم المكون", "حسناً");
            return;
        }
        // A price of zero passes; only negative or unparsable text is refused. Parsing uses the
        // current culture, the same one ShowEdit's ToString writes with, so edited values read
        // back.
        if (!double.TryParse(FormPurchasePrice, out double price) || price < 0)
        {
            await Shell.Current.DisplayAlert("خطأ", "يرجى إدخال سعر شراء صحيح", "حسناً");
            return;
        }
        // Quantity and equivalent share one message: either being unparsable, zero or negative
        // stops the save. For example, quantity "1" with an empty equivalent fails on the
        // equivalent.
        if (!double.TryParse(FormPurchaseQuantity, out double quantity) || quantity <= 0
            || !double.TryParse(FormEquivalent, out double equivalent) || equivalent <= 0)
        {
            await Shell.Current.DisplayAlert("خطأ", "يرجى إدخال كمية أكبر من صفر", "حسناً");
            return;
        }
        await _db.SaveIngredientAsync(new Ingredient
        {
            Id = _editingId,
            Name = FormName.Trim(),
            PurchasePrice = price,
            PurchaseQuantity = quantity,
            PurchaseUnit = FormPurchaseUnit,
            UsageUnit = FormUsageUnit,
            EquivalentUsageQuantity = equivalent
        });
        // The form is cleared before the reload; if the save throws, neither happens and the typed
        // values stay.
        ResetForm();
        await LoadAsync();
    }

    [RelayCommand]
    private void ResetForm()
    {
        _editingId = 0;
        IsEditing = false;
        FormName = string.Empty;
        FormPurchasePrice = string.Empty;
        FormPurchaseQuantity = "1";
        FormPurchaseUnit = "كغ";
        FormUsageUnit = "غ";
        FormEquivalent = string.Empty;
    }

    [RelayCommand]
    private void ShowEdit(Ingredient ingredient)
    {
        // Only the id and the form text are kept, not the object, so edits reach the list only
        // through SaveAsync's reload.
        _editingId = ingredient.Id;
        FormName = ingredient.Name;
        FormPurchasePrice = ingredient.PurchasePrice.ToString();
        FormPurchaseQuantity = ingredient.PurchaseQuantity.ToString();
        FormPurchaseUnit = ingredient.PurchaseUnit;
        FormUsageUnit = ingredient.UsageUnit;
        FormEquivalent = ingredient.EquivalentUsageQuantity.ToString();
        IsEditing = true;
    }

    [RelayCommand]
    private async Task DeleteAsync(Ingredient ingredient)
    {
        // Answering لا skips both the delete and the reload.
        if (!await BaseViewModel.ConfirmAsync("هل تريد حذف هذا المكون؟")) return;
        await _db.DeleteIngredientAsync(ingredient);
        await LoadAsync();
    }
}
