/*
 * A single settings row for the shop; Id defaults to 1, the only key DatabaseService reads or
 * writes.
 */
using SQLite;

namespace MiridorApp.Models;

[Table("ShopSettings")]
public class ShopSettings
{
    [PrimaryKey]
    public int Id { get; set; } = 1;

    public string ShopName { get; set; } = "حلوياتي";
    public string Address { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public string? LogoBase64 { get; set; }
}
