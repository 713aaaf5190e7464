/*
 * Wraps one lazily opened SQLite connection and offers async load, save and delete calls for
 * ingredients, recipes, orders and settings. Every public call first awaits EnsureInitAsync, which
 * runs InitAsync to create the tables, the settings row and the seed ingredients. Recipes and
 * orders are saved as a parent row whose child rows are deleted and reinserted each time; reads
 * rebuild those child lists in memory.
 */
using MiridorApp.Models;
using SQLite;
using System.Text.Json;

namespace MiridorApp.Services;

public class DatabaseService
{
    private SQLiteAsyncConnection? _db;
    private Task? _init;
    private readonly string _dbPath;

    public DatabaseService()
    {
        _dbPath = System.IO.Path.Combine(FileSystem.AppDataDirectory, "miridor.db3");
    }

    public async Task InitAsync()
    {
        // Returns early once a connection exists, so calling InitAsync again after a successful
        // run does nothing.
        if (_db != null) return;

        _db = new SQLiteAsyncConnection(_dbPath,
            SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);

        await _db.CreateTableAsync<Ingredient>();
        await _db.CreateTableAsync<Recipe>();
        await _db.CreateTableAsync<RecipeItem>();
        await _db.CreateTableAsync<Order>();
        await _db.CreateTableAsync<OrderProduct>();
        await _db.CreateTableAsync<ShopSettings>();

        var settings = await _db.FindAsync<ShopSettings>(1);
        // Row 1 is the settings row that GetSettingsAsync and SaveSettingsAsync use.
        if (settings == null)
            await _db.InsertAsync(new ShopSettings());

        var ingredientCount = await _db.Table<Ingredient>().CountAsync();
        // Seeding runs whenever the ingredient table is empty at init, so deleting every
        // ingredient brings the seed list back on the next initialization.
        if (ingredientCount == 0)
        {
            var seedIngredients = await GetSeedIngredientsAsync();
            await _db.InsertAllAsync(seedIngredients);
        }
    }

    private async Task EnsureInitAsync()
    {
        // Calls that start together await the same initialization; after a failed one the next
        // call starts it again.
        if (_init == null || _init.IsFaulted)
        {
            // InitAsync skips its work when _db is set, so a failed run must clear it or the retry
            // would use a connection whose tables may not exist.
            _db = null;
            _init = InitAsync();
        }
        await _init;
    }

    public async Task<List<Ingredient>> GetIngredientsAsync()
    {
        await EnsureInitAsync();
        return await _db!.Table<Ingredient>().ToListAsync();
    }

    public async Task<int> SaveIngredientAsync(Ingredient ingredient)
    {
        await EnsureInitAsync();
        // Id 0 marks a new row; the call returns the affected row count, not the id.
        if (ingredient.Id == 0)
            return await _db!.InsertAsync(ingredient);
        return await _db!.UpdateAsync(ingredient);
    }

    public async Task<int> DeleteIngredientAsync(Ingredient ingredient)
    {
        await EnsureInitAsync();
        // Recipe items that point to this ingredient stay; GetRecipesAsync then leaves their
        // Ingredient null and they cost 0.
        return await _db!.DeleteAsync(ingredient);
    }

    public async Task<List<Recipe>> GetRecipesAsync()
    {
        await EnsureInitAsync();
        // Three full table reads, then an in-memory join; an item whose ingredient is missing
        // keeps a null Ingredient.
        var recipes = await _db!.Table<Recipe>().ToListAsync();
        var allItems = await _db.Table<RecipeItem>().ToListAsync();
        var allIngredients = await _db.Table<Ingredient>().ToListAsync();

        foreach (var recipe in recipes)
        {
            recipe.Items = allItems.Where(i => i.RecipeId == recipe.Id).ToList();
            foreach (var item in recipe.Items)
                item.Ingredient = allIngredients.FirstOrDefault(i => i.Id == item.IngredientId);
            recipe.TotalCost = recipe.Items.Sum(i => i.LineCost);
        }
        return recipes;
    }

    public async Task<int> SaveRecipeAsync(Recipe recipe)
    {
        await EnsureInitAsync();
        int recipeId;
        if (recipe.Id == 0)
        {
            await _db!.InsertAsync(recipe);
            // Insert writes the new auto-increment key back into recipe.Id, so it can be stamped
            // on the items.
            recipeId = recipe.Id;
        }
        else
        {
            await _db!.UpdateAsync(recipe);
            recipeId = recipe.Id;
        }

        // All stored items for the recipe are removed and the current list reinserted, so items no
        // longer in the list disappear and each save rewrites every line.
        await _db.ExecuteAsync("DELETE FROM RecipeItems WHERE RecipeId = ?", recipeId);
        foreach (var item in recipe.Items)
        {
            item.RecipeId = recipeId;
            await _db.InsertAsync(item);
        }
        return recipeId;
    }

    public async Task<int> DeleteRecipeAsync(Recipe recipe)
    {
        await EnsureInitAsync();
        await _db!.ExecuteAsync("DELETE FROM RecipeItems WHERE RecipeId = ?", recipe.Id);
        return await _db.DeleteAsync(recipe);
    }

    public async Task<List<Order>> GetOrdersAsync()
    {
        await EnsureInitAsync();
        // Newest first by Id; stored totals are read as saved, not recomputed from the products.
        var orders = await _db!.Table<Order>().OrderByDescending(o => o.Id).ToListAsync();
        var allProducts = await _db.Table<OrderProduct>().ToListAsync();

        foreach (var order in orders)
        {
            order.Products = allProducts.Where(p => p.OrderId == order.Id).ToList();
        }
        return orders;
    }

    public async Task<int> GetOrdersCountAsync()
    {
        await EnsureInitAsync();
        return await _db!.Table<Order>().CountAsync();
    }

    public async Task<int> GetRecipesCountAsync()
    {
        await EnsureInitAsync();
        return await _db!.Table<Recipe>().CountAsync();
    }

    public async Task<int> SaveOrderAsync(Order order)
    {
        await EnsureInitAsync();
        int orderId;
        if (order.Id == 0)
        {
            await _db!.InsertAsync(order);
            orderId = order.Id;
        }
        else
        {
            await _db!.UpdateAsync(order);
            orderId = order.Id;
        }

        // Products are replaced wholesale, as with recipe items.
        await _db.ExecuteAsync("DELETE FROM OrderProducts WHERE OrderId = ?", orderId);
        foreach (var product in order.Products)
        {
            product.OrderId = orderId;
            await _db.InsertAsync(product);
        }
        return orderId;
    }

    public async Task<int> DeleteOrderAsync(Order order)
    {
        await EnsureInitAsync();
        // Child rows go first so none are left pointing at a deleted order.
        await _db!.ExecuteAsync("DELETE FROM OrderProducts WHERE OrderId = ?", order.Id);
        return await _db.DeleteAsync(order);
    }

    public async Task<ShopSettings> GetSettingsAsync()
    {
        await EnsureInitAsync();
        // A missing row returns fresh defaults without saving them.
        return await _db!.FindAsync<ShopSettings>(1) ?? new ShopSettings();
    }

    public async Task SaveSettingsAsync(ShopSettings settings)
    {
        await EnsureInitAsync();
        // Forcing Id 1 keeps a single settings row; InsertOrReplace creates it or overwrites it.
        settings.Id = 1;
        await _db!.InsertOrReplaceAsync(settings);
    }

    public async Task<(int totalOrders, double totalSelling, double totalProfit, double totalCost)> GetStatsAsync()
    {
        await EnsureInitAsync();
        var orders = await _db!.Table<Order>().ToListAsync();
        // Sums the stored order totals; an empty table gives zero for every figure.
        return (
            orders.Count,
            orders.Sum(o => o.TotalSelling),
            orders.Sum(o => o.TotalProfit),
            orders.Sum(o => o.TotalCost));
    }

    internal static async Task<List<Ingredient>> GetSeedIngredientsAsync()
    {
        using var stream = await FileSystem.OpenAppPackageFileAsync("ingredients.json");
        using var reader = new StreamReader(stream);
        var json = await reader.ReadToEndAsync();
        // Reads ingredients.json from the app package; a JSON null yields an empty list rather
        // than null.
        return JsonSerializer.Deserialize<List<Ingredient>>(json) ?? new List<Ingredient>();
    }
}
