using CommunityToolkit.Mvvm.ComponentModel;

namespace MiridorApp.ViewModels;

public partial class BaseViewModel : ObservableObject
{
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string title = string.Empty;

    /// <summary>
    /// Asks a yes/no question; true only when the user answers نعم.
    /// </summary>
    public static Task<bool> ConfirmAsync(string message) =>
        Shell.Current.DisplayAlert("تأكيد", message, "نعم", "لا");
}
