/*
 * Stores an ingredient's purchase price and pack size in SQLite and derives its cost per usage
 * unit and its display strings, which are marked Ignore and so are not columns.
 */
using SQLite;

namespace MiridorApp.Models;

[Table("Ingredients")]
public class Ingredient
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [NotNull]
    public string Name { get; set; } = string.Empty;

    public double PurchasePrice { get; set; }
    public double PurchaseQuantity { get; set; } = 1;
    public string PurchaseUnit { get; set; } = "كغ";
    public string UsageUnit { get; set; } = "غ";
    public double EquivalentUsageQuantity { get; set; } = 1;

    /// <summary>
    /// Cost is price over EquivalentUsageQuantity, not PurchaseQuantity: 500 for a pack worth 1000
    /// usage units gives 0.5; a zero or negative quantity gives 0 instead of dividing.
    /// </summary>
    [Ignore]
    public double CostPerUsageUnit => EquivalentUsageQuantity > 0
        ? PurchasePrice / EquivalentUsageQuantity
        : 0;

    [Ignore]
    public string CostPerUsageUnitDisplay => $"{CostPerUsageUnit:F2} دج/{UsageUnit}";

    [Ignore]
    public string PurchaseSummary => $"{PurchasePrice:F0} دج / {PurchaseQuantity} {PurchaseUnit}";

    [Ignore]
    public string UsageSummary => $"{EquivalentUsageQuantity} {UsageUnit}";
}
