using MiridorApp.Services;
using MiridorApp.ViewModels;
using MiridorApp.Views;

namespace MiridorApp;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        // No font file ships: the pages' "CairoBold" alias falls back to the platform font.
        builder.UseMauiApp<App>();

        builder.Services.AddSingleton<DatabaseService>();

        // Shell's DataTemplates build each page through these registrations, with its view model.
        builder.Services.AddTransient<DashboardViewModel>();
        builder.Services.AddTransient<IngredientsViewModel>();
        builder.Services.AddTransient<RecipesViewModel>();
        builder.Services.AddTransient<NewOrderViewModel>();
        builder.Services.AddTransient<OrdersViewModel>();
        builder.Services.AddTransient<SettingsViewModel>();

        builder.Services.AddTransient<DashboardPage>();
        builder.Services.AddTransient<IngredientsPage>();
        builder.Services.AddTransient<RecipesPage>();
        builder.Services.AddTransient<NewOrderPage>();
        builder.Services.AddTransient<OrdersPage>();
        builder.Services.AddTransient<SettingsPage>();
        builder.Services.AddTransient<About>();

        return builder.Build();
    }
}
