/*
 * A recipe row plus Items and TotalCost, which SQLite ignores and DatabaseService.GetRecipesAsync
 * fills in.
 */
using SQLite;

namespace MiridorApp.Models;

[Table("Recipes")]
public class Recipe
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [NotNull]
    public string Name { get; set; } = string.Empty;

    public string? ImageBase64 { get; set; }

    [Ignore]
    public double TotalCost { get; set; }

    [Ignore]
    public string TotalCostDisplay => $"{TotalCost:F2} دج";

    /// <summary>
    /// Price with a fixed 30% markup on cost: a TotalCost of 100 shows 130.00.
    /// </summary>
    [Ignore]
    public string SellingPrice30Display => $"{TotalCost * 1.3:F2} دج";

    [Ignore]
    public int ItemCount => Items.Count;

    [Ignore]
    public bool HasImage => !string.IsNullOrEmpty(ImageBase64);

    [Ignore]
    public List<RecipeItem> Items { get; set; } = new();
}
