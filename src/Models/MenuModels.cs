/*
 * Defines the menu data shapes and a second, file-based store for them. Category and MenuItem are
 * SQLite table rows with auto-incremented Id keys, while CartItem lives only in memory or inside
 * the JSON file. DataStore holds whole lists of categories, items and cart lines. It loads them
 * from a JSON file in the app data folder, falls back to a built-in default menu, and writes
 * everything back in one piece with Save.
 */
using MiridorApp.Helpers;
using Microsoft.Maui.Storage;
using SQLite;
using System.Collections.Generic;

namespace MiridorApp.Models
{
    public class Category
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public string Emoji { get; set; } = "";
        public string Description { get; set; } = "";
        /// <summary>
        /// The table does not keep this value current; DatabaseService recomputes it on the objects
        /// it returns when listing categories.
        /// </summary>
        public int ItemsCount { get; set; }
        public bool IsActive { get; set; }
    }

    public class MenuItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public double Price { get; set; }
        /// <summary>
        /// Holds a category Name, not an Id, and this string is what links an item to its category.
        /// </summary>
        public string Category { get; set; } = "";
        public string Badge { get; set; } = "";
        public bool IsAvailable { get; set; } = true;
    }

    public class CartItem
    {
        public int ItemId { get; set; }
        public string Name { get; set; } = "";
        public double Price { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Computed on each read and not stored; for example, Price 80 with Quantity 3 gives 240.
        /// </summary>
        public double Total => Price * Quantity;
    }

    public class DataStore
    {
        private static string DbPath => Path.Combine(
            FileSystem.AppDataDirectory, "miridor.crdownload");

        public List<Category> Categories { get; set; } = new();
        public List<MenuItem> Items { get; set; } = new();
        public List<CartItem> Cart { get; set; } = new();

        /// <summary>
        /// Falls back to CreateDefault when the file is missing, when its contents deserialize to
        /// null, or when reading or parsing throws. The empty catch swallows those exceptions, so
        /// read or parse errors never reach the caller.
        /// </summary>
        public static DataStore Load()
        {
            try
            {
                if (File.Exists(DbPath))
                {
                    var json = File.ReadAllText(DbPath);
                    return System.Text.Json.JsonSerializer.Deserialize<DataStore>(json)
                           ?? CreateDefault();
                }
            }
            catch { }
            return CreateDefault();
        }

        /// <summary>
        /// Overwrites the whole file with every list, cart included, and merges nothing with what
        /// is already on disk. Write exceptions are not caught here.
        /// </summary>
        public void Save()
        {
            var json = System.Text.Json.JsonSerializer.Serialize(this);
            File.WriteAllText(DbPath, json);
        }

        /// <summary>
        /// Returns a fresh store holding the seed menu. Only the first category is marked active,
        /// and its ItemsCount of 2 matches the two items that name it. All Ids stay 0 because these
        /// objects never pass through the database.
        /// </summary>
        public static DataStore CreateDefault()
        {
            return new DataStore
            {
                Categories = new()
                {
                    new() { Name = "حلويات شرقية", Emoji = "🍯", IsActive = true, ItemsCount = 2,
                            Description = "حلويات شرقية أصيلة نظن بعناية" },
                    new() { Name = "قوالب وتفاصين", Emoji = "🧁", ItemsCount = 0,
                            Description = "للمناسبات والاحتفالات" },
                    new() { Name = "بسكويت وسوداني", Emoji = "🥜", ItemsCount = 0
                            , Description = "بسكويت وسوداني طازج" },
                    new() { Name = "سكب وزلابيا", Emoji = "🥤", ItemsCount = 0
                            , Description = "سكب منعش وزلابيا طازجة" },
                    new() { Name = "قهوة وشاي", Emoji = "☕", ItemsCount = 0
                            , Description = "قهوة وشاي مختصة" },
                    new() { Name = "مافنز", Emoji = "🧁", ItemsCount = 0
                            , Description = "مافنز بألذ النكهات" },
                },
                Items = new()
                {
                    new() { Name = "هريسة بالجوز", Price = 225, Category = "حلويات شرقية",
                            Description = "هريسة بالجوز التمر الحقيقي",
                            IsAvailable = true, Badge = "الأكثر طلباً" },
                    new() { Name = "بقلاوة بالفستق", Price = 180, Category = "حلويات شرقية",
                            Description = "بقلاوة بالفستق الأخضر والعسل الصافي",
                            IsAvailable = true, Badge = "طازج" },
                    new() { Name = "سكب مشكلة", Price = 80, Category = "سكب وزلابيا",
                            IsAvailable = true, Description = "سكب بالنكهات المشكلة" },
                    new() { Name = "قهوة تركي", Price = 60, Category = "قهوة وشاي",
                            IsAvailable = true, Description = "قهوة تركية أصيلة" },
                },
                Cart = new()
            };
        }
    }
}
