/*
 * One ingredient line of a recipe: its quantity is converted into the ingredient's usage unit,
 * then priced at the ingredient's cost per usage unit. Ingredient is not stored and must be
 * attached before LineCost gives anything but 0.
 */
using SQLite;

namespace MiridorApp.Models;

[Table("RecipeItems")]
public class RecipeItem
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public int RecipeId { get; set; }
    public int IngredientId { get; set; }
    public double Quantity { get; set; }
    public string Unit { get; set; } = string.Empty;

    [Ignore]
    public Ingredient? Ingredient { get; set; }

    [Ignore]
    public string IngredientName => Ingredient?.Name ?? string.Empty;

    [Ignore]
    public double LineCost
    {
        get
        {
            if (Ingredient == null) return 0;
            var usageQty = CalculateUsageQty();
            return usageQty * Ingredient.CostPerUsageUnit;
        }
    }

    [Ignore]
    public string LineCostDisplay => $"{LineCost:F2} دج";

    public double CalculateUsageQty()
    {
        if (Ingredient == null) return Quantity;
        if (Unit == Ingredient.UsageUnit) return Quantity;

        var converted = ConvertUnit(Quantity, Unit, Ingredient.UsageUnit);
        // Units that cannot be converted fall back to the raw quantity unchanged.
        return converted ?? Quantity;
    }

    private static double? ConvertUnit(double qty, string from, string to)
    {
        if (from == to) return qty;
        var weightMap = new Dictionary<string, double> { ["غ"] = 1, ["كغ"] = 1000 };
        var volumeMap = new Dictionary<string, double> { ["مل"] = 1, ["لتر"] = 1000 };

        // Each map scales to a base unit, then to the target: 2 of the 1000-factor weight unit
        // into the 1-factor one is 2 * 1000 / 1 = 2000. Mixing weight with volume, or an unknown
        // unit, returns null.
        if (weightMap.TryGetValue(from, out var f1) && weightMap.TryGetValue(to, out var f2))
            return qty * f1 / f2;
        if (volumeMap.TryGetValue(from, out var v1) && volumeMap.TryGetValue(to, out var v2))
            return qty * v1 / v2;
        return null;
    }
}
