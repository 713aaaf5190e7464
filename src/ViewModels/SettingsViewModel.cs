/*
 * Lets the user view and edit shop settings: LoadAsync copies the stored settings into observable
 * properties for the view, and SaveAsync builds a new settings object from them and saves it
 * through the database service. The logo is kept as a Base64 string, filled from a picked image or
 * cleared to null.
 */
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiridorApp.Models;
using MiridorApp.Services;

namespace MiridorApp.ViewModels;

public partial class SettingsViewModel : BaseViewModel
{
    private readonly DatabaseService _db;

    [ObservableProperty] string shopName = "حلوياتي";
    [ObservableProperty] string address = string.Empty;
    [ObservableProperty] string phone = string.Empty;
    [ObservableProperty] string? logoBase64;

    public SettingsViewModel(DatabaseService db)
    {
        _db = db;
        Title = "إعدادات المحل";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        var s = await _db.GetSettingsAsync();
        ShopName = s.ShopName;
        Address = s.Address;
        Phone = s.Phone;
        LogoBase64 = s.LogoBase64;
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        // Text fields are trimmed before saving; the logo string is passed on unchanged.
        var s = new ShopSettings
        {
            ShopName = ShopName.Trim(),
            Address = Address.Trim(),
            Phone = Phone.Trim(),
            LogoBase64 = LogoBase64
        };
        await _db.SaveSettingsAsync(s);
        await Shell.Current.DisplayAlert("✓", "تم حفظ الإعدادات بنجاح", "حسناً");
    }

    [RelayCommand]
    private async Task PickLogoAsync()
    {
        var file = await FilePicker.PickAsync(new PickOptions
        {
            PickerTitle = "اختر شعار المحل",
            FileTypes = FilePickerFileType.Images
        });
        // A cancelled picker gives null, which leaves the current logo in place.
        if (file is null) return;
        await using var stream = await file.OpenReadAsync();
        // The whole image is copied into memory so it can be encoded in one call.
        using var ms = new MemoryStream();
        await stream.CopyToAsync(ms);
        LogoBase64 = Convert.ToBase64String(ms.ToArray());
    }

    [RelayCommand]
    private void RemoveLogo() => LogoBase64 = null;
}
