/*
 * One line of an order, keeping the recipe name and unit prices as its own columns beside an
 * optional RecipeId; line totals are derived, not stored.
 */
using SQLite;

namespace MiridorApp.Models;

[Table("OrderProducts")]
public class OrderProduct
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public int OrderId { get; set; }
    public int? RecipeId { get; set; }
    public string RecipeName { get; set; } = string.Empty;
    public double Quantity { get; set; } = 1;
    public double UnitCost { get; set; }
    public double UnitSelling { get; set; }
    public double ProfitPercent { get; set; }

    [Ignore]
    public double LineTotal => UnitSelling * Quantity;

    [Ignore]
    public double LineCost => UnitCost * Quantity;

    /// <summary>
    /// With UnitCost 100, UnitSelling 130 and Quantity 2: total 260, cost 200, profit 60.
    /// ProfitPercent is stored as given, not derived from these.
    /// </summary>
    [Ignore]
    public double LineProfit => LineTotal - LineCost;

    [Ignore]
    public string LineTotalDisplay => $"{LineTotal:F2} دج";

    [Ignore]
    public string UnitCostDisplay => $"{UnitCost:F2} دج";

    [Ignore]
    public string UnitSellingDisplay => $"{UnitSelling:F2} دج";

    [Ignore]
    public string ProfitPercentDisplay => $"{ProfitPercent:F0}%";
}
