/*
 * Builds the page from its markup, then binds it to the injected view model.
 */
using MiridorApp.ViewModels;

namespace MiridorApp.Views;

public partial class DashboardPage : ContentPage
{
    public DashboardPage(DashboardViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
