/*
 * Opens one SQLite database file in the app data folder on first use. On that first use it creates
 * the category and menu item tables and seeds a starter menu if they are empty. It then serves
 * reads and writes for both tables. Every public method first awaits GetDbAsync, so all calls
 * share the single connection held in _db, guarded by _opening. Menu items point to their category
 * by its name string rather than its Id, and category counts and filters rely on that link.
 */
using MiridorApp.Models;
using SQLite;
using MenuItem = MiridorApp.Models.MenuItem;

namespace MiridorApp.Helpers
{
    public class DatabaseService
    {
        /// <summary>
        /// Stays null until an open succeeds, and is then reused by every method.
        /// </summary>
        private SQLiteAsyncConnection? _db;
        private readonly SemaphoreSlim _opening = new(1, 1);

        /// <summary>
        /// Returns the cached connection or creates it. Opening, table creation and seeding all
        /// happen inside the lock, so no caller receives a connection whose tables are not yet
        /// ready.
        /// </summary>
        private async Task<SQLiteAsyncConnection> GetDbAsync()
        {
            // Calls that start together wait here until the first has created and seeded the tables.
            await _opening.WaitAsync();
            try
            {
                if (_db != null) return _db;
                var dbPath = Path.Combine(FileSystem.AppDataDirectory, "miridor.db");
                _db = new SQLiteAsyncConnection(dbPath);
                await _db.CreateTableAsync<Category>();
                await _db.CreateTableAsync<MenuItem>();
                await SeedDataAsync();
                return _db;
            }
            catch
            {
                // A failed open is tried again by the next call.
                _db = null;
                throw;
            }
            finally
            {
                _opening.Release();
            }
        }

        /// <summary>
        /// This runs only from GetDbAsync while the lock is held, which is why _db is dereferenced
        /// without a check. Seeding depends on the category table alone: if any category row
        /// exists, neither categories nor items are inserted.
        /// </summary>
        private async Task SeedDataAsync()
        {
            if (await _db!.Table<Category>().CountAsync() > 0) return;

            var cats = new List<Category>
            {
                new() { Name = "حلويات شرقية", Emoji = "🍯", ItemsCount = 0,
                        IsActive = true, Description = "حلويات شرقية أصيلة نظن بعناية" },
                new() { Name = "قوالب وتفاصين", Emoji = "🧁", ItemsCount = 0,
                        Description = "للمناسبات والاحتفالات" },
                new() { Name = "بسكويت وسوداني", Emoji = "🥜", ItemsCount = 0,
                        Description = "بسكويت وسوداني طازج" },
                new() { Name = "سكب وزلابيا", Emoji = "🥤", ItemsCount = 0,
                        Description = "سكب منعش وزلابيا طازجة" },
                new() { Name = "قهوة وشاي", Emoji = "☕", ItemsCount = 0,
                        Description = "قهوة وشاي مختصة" },
                new() { Name = "مافنز", Emoji = "🧁", ItemsCount = 0,
                        Description = "مافنز بألذ النكهات" },
            };
            await _db.InsertAllAsync(cats);

            // Each item's Category string must equal a seeded category Name exactly, because
            // counts and filters compare these strings.
            var items = new List<MenuItem>
            {
                new() { Name = "هريسة بالجوز", Description = "هريسة بالجوز التمر الحقيقي",
                        Price = 225, Category = "حلويات شرقية",
                        Badge = "الأكثر طلباً", IsAvailable = true },
                new() { Name = "بقلاوة بالفستق", Description = "بقلاوة بالفستق الأخضر والعسل الصافي",
                        Price = 180, Category = "حلويات شرقية",
                        Badge = "طازج", IsAvailable = true },
                new() { Name = "سكب مشكلة", Description = "سكب بالنكهات المشكلة",
                        Price = 80, Category = "سكب وزلابيا", IsAvailable = true },
                new() { Name = "قهوة تركي", Description = "قهوة تركية أصيلة",
                        Price = 60, Category = "قهوة وشاي", IsAvailable = true },
            };
            await _db.InsertAllAsync(items);
        }

        /// <summary>
        /// The counts come from one extra query per category, matching MenuItem.Category to the
        /// category Name; the six seeded categories need seven queries in all. The counts are set
        /// only on the returned objects and never written back.
        /// </summary>
        public async Task<List<Category>> GetCategoriesAsync()
        {
            var db = await GetDbAsync();
            var cats = await db.Table<Category>().ToListAsync();
            // احسب عدد الأصناف لكل قسم
            foreach (var cat in cats)
            {
                var count = await db.Table<MenuItem>()
                    .Where(i => i.Category == cat.Name).CountAsync();
                cat.ItemsCount = count;
            }
            return cats;
        }

        public async Task<List<MenuItem>> GetAllItemsAsync()
        {
            var db = await GetDbAsync();
            return await db.Table<MenuItem>().ToListAsync();
        }

        /// <summary>
        /// This is an exact string match on the category name, so an unknown name returns an empty
        /// list.
        /// </summary>
        public async Task<List<MenuItem>> GetItemsByCategoryAsync(string category)
        {
            var db = await GetDbAsync();
            return await db.Table<MenuItem>()
                .Where(i => i.Category == category).ToListAsync();
        }

        /// <summary>
        /// Returns the items whose name, description or category name contains the query text.
        /// </summary>
        public async Task<List<MenuItem>> SearchItemsAsync(string query)
        {
            var db = await GetDbAsync();
            return await db.Table<MenuItem>()
                .Where(i => i.Name.Contains(query) ||
                            i.Description.Contains(query) ||
                            i.Category.Contains(query))
                .ToListAsync();
        }

        /// <summary>
        /// The Id column is auto-incremented, so a new row gets its key from the database.
        /// </summary>
        public async Task AddItemAsync(MenuItem item)
        {
            var db = await GetDbAsync();
            await db.InsertAsync(item);
        }

        /// <summary>
        /// Update and delete find the row by the object's Id primary key, so the object must carry
        /// the Id of a stored row.
        /// </summary>
        public async Task UpdateItemAsync(MenuItem item)
        {
            var db = await GetDbAsync();
            await db.UpdateAsync(item);
        }

        public async Task DeleteItemAsync(MenuItem item)
        {
            var db = await GetDbAsync();
            await db.DeleteAsync(item);
        }

        public async Task AddCategoryAsync(Category cat)
        {
            var db = await GetDbAsync();
            await db.InsertAsync(cat);
        }

        public async Task UpdateCategoryAsync(Category cat)
        {
            var db = await GetDbAsync();
            await db.UpdateAsync(cat);
        }

        public async Task DeleteCategoryAsync(Category cat)
        {
            var db = await GetDbAsync();
            await db.DeleteAsync(cat);
        }
    }
}
