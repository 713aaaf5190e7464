using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using MiridorApp.Models;
using MiridorApp.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace MiridorApp.Views;

public partial class IngredientsPage : ContentPage
{
    public IngredientsPage()
    {
        // ItemTemplate is assigned before InitializeComponent so that any XAML binding to it
        // already finds the template when the markup loads.
        ItemTemplate = BuildItemTemplate();
        InitializeComponent();
        var app = (App)Application.Current!;
        var settings = app.Services.GetRequiredService<SettingsService>();
        var allergies = app.Services.GetRequiredService<AllergyProfileService>();
        Ingredients = app.Services.GetRequiredService<IIngredientRepository>();
        Shopping = app.Services.GetRequiredService<ShoppingRepository>();
        BindingContext = new IngredientsPageModel(settings, allergies, Ingredients, Shopping);

        // Whenever the ingredient list changes, the default shopping list is ensured again without
        // waiting for it to finish.
        if (Shopping is { } repo)
            Ingredients.IngredientsChanged += () => _ = repo.EnsureDefaultListAsync();
    }

    public IIngredientRepository Ingredients { get; }
    public ShoppingRepository? Shopping { get; }

    public DataTemplate ItemTemplate { get; }

    /// <summary>
    /// Each row binds to the Ingredient it shows. The tap and the edit menu both carry that
    /// Ingredient as their parameter through the "." binding.
    /// </summary>
    DataTemplate BuildItemTemplate() => new(() =>
    {
        var name = new Label();
        name.SetBinding(Label.TextProperty, nameof(Ingredient.Name));

        var summary = new Label();
        summary.SetBinding(Label.TextProperty, nameof(Ingredient.PurchaseSummary));

        var cost = new Label();
        cost.SetBinding(Label.TextProperty, nameof(Ingredient.CostPerUsageUnitDisplay));

        var edit = new MenuFlyoutItem { Text = "تعديل" };
        edit.SetBinding(MenuItem.CommandParameterProperty, ".");
        edit.Clicked += OnEdit;

        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        tap.Tapped += OnListTapped;

        var row = new VerticalStackLayout { Children = { name, summary, cost } };
        row.GestureRecognizers.Add(tap);
        FlyoutBase.SetContextFlyout(row, new MenuFlyout { edit });
        return row;
    });

    /// <summary>
    /// Each prompt stops the edit when it is cancelled or given a bad value, so the ingredient is
    /// changed only after all three answers are valid.
    /// </summary>
    async void OnEdit(object? sender, System.EventArgs e)
    {
        if (sender is not MenuFlyoutItem { CommandParameter: Ingredient ing })
            return;
        var name = await DisplayPromptAsync("اسم المكوّن", null, initialValue: ing.Name, maxLength: 120);
        if (string.IsNullOrWhiteSpace(name))
            return;
        var cost = await DisplayPromptAsync(
            "تكلفة التوريد",
            "التكلفة الإجمالية التي دفعتها لهذا المكوّن.",
            initialValue: ing.PurchaseCost.ToString("0.00"));
        // The cost is parsed with the current culture. Zero is accepted but a negative value is
        // not.
        if (string.IsNullOrWhiteSpace(cost) || !decimal.TryParse(cost, out var c) || c < 0)
        {
            await DisplayAlert("تنبيه", "أدخل تكلفة رقمية صحيحة.", "حسناً");
            return;
        }

        var qty = await DisplayPromptAsync(
            "الكمية المشتراة",
            $"الكمية الناتجة عن هذا الشراء (بوحدة {ing.PurchaseUnit.ToDisplay()}).",
            initialValue: ing.PurchaseQuantity.ToString("0.###"));
        // The quantity must be above zero because cost per usage unit is derived from it.
        if (string.IsNullOrWhiteSpace(qty) || !decimal.TryParse(qty, out var q) || q <= 0)
        {
            await DisplayAlert("تنبيه", "أدخل كمية صحيحة أكبر من صفر.", "حسناً");
            return;
        }

        (ing.Name, ing.PurchaseCost, ing.PurchaseQuantity, ing.LastEdited) = (name.Trim(), c, q, DateTimeOffset.UtcNow);
        await Ingredients.SaveAsync(ing);
    }

    /// <summary>
    /// Tapping a row opens AddItemsPage for that ingredient, passing its Id in the query string.
    /// </summary>
    void OnListTapped(object? sender, TappedEventArgs e)
    {
        if (e.Parameter is Ingredient ing)
            Shell.Current.GoToAsync($"{nameof(AddItemsPage)}?ingredientId={ing.Id}");
    }
}

sealed class IngredientsPageModel : ViewModelBase
{
    readonly SettingsService _settings;
    readonly AllergyProfileService _allergies;
    readonly IIngredientRepository? _ingredients;
    readonly ShoppingRepository? _shopping;
    string _limitsSummary = string.Empty;

    public IngredientsPageModel(
        SettingsService settings,
        AllergyProfileService allergies,
        IIngredientRepository? ingredients,
        ShoppingRepository? shopping)
    {
        _settings = settings;
        _allergies = allergies;
        _ingredients = ingredients;
        _shopping = shopping;
        Refresh();
        _settings.LimitsChanged += Refresh;
        _ = LoadAsync();
        _ = _shopping?.EnsureDefaultListAsync();
    }

    public System.Collections.ObjectModel.ObservableCollection<Ingredient> Items { get; } = new();

    public string LimitsSummary
    {
        get => _limitsSummary;
        set => SetProperty(ref _limitsSummary, value);
    }

    /// <summary>
    /// The summary lists the exceeded daily limits joined by " ، ", or shows the default text when
    /// none are exceeded.
    /// </summary>
    public override void Refresh()
    {
        LimitsSummary = _settings.Settings.GetExceededLimits() is { Count: > 0 } exceeded
            ? $"تجاوزت حدود النظام النباتي اليومي: {string.Join(" ، ", exceeded)}"
            : "أكلي نباتي";
    }

    /// <summary>
    /// The list is rebuilt from the repository, and ingredients whose name the allergy profile does
    /// not mark as safe are left out of Items.
    /// </summary>
    protected override async Task ReloadAsync()
    {
        if (_ingredients is null)
            return;
        var list = await _ingredients.GetAsync();
        Items.Clear();
        foreach (var item in list)
            if (_allergies.IsSafe(item.Name))
                Items.Add(item);
    }
}
