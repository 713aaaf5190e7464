/*
 * Holds an order's header row with its totals stored as columns; the Products list is ignored by
 * SQLite and filled from OrderProducts by DatabaseService when orders are loaded.
 */
using SQLite;

namespace MiridorApp.Models;

[Table("Orders")]
public class Order
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public string CustomerName { get; set; } = string.Empty;
    /// <summary>
    /// The default date is set when the object is built and kept as formatted text, not a DateTime.
    /// </summary>
    public string Date { get; set; } = DateTime.Now.ToString("yyyy/MM/dd");
    public string? DeliveryDate { get; set; }
    public string? Note { get; set; }
    public double TotalCost { get; set; }
    public double TotalSelling { get; set; }
    public double TotalProfit { get; set; }

    [Ignore]
    public string TotalCostDisplay => $"{TotalCost:F2} دج";

    [Ignore]
    public string TotalSellingDisplay => $"{TotalSelling:F2} دج";

    [Ignore]
    public string TotalProfitDisplay => $"{TotalProfit:F2} دج";

    [Ignore]
    public string DeliveryDateDisplay => string.IsNullOrEmpty(DeliveryDate) ? "-" : DeliveryDate;

    /// <summary>
    /// Counts only the Products loaded into this object, so it is 0 until that list is filled.
    /// </summary>
    [Ignore]
    public int ProductCount => Products.Count;

    [Ignore]
    public List<OrderProduct> Products { get; set; } = new();
}
