/*
 * Binds a licence to this device: a random 12-character ID is created once and kept in
 * Preferences, and the app counts as activated when the stored licence equals that ID passed
 * through SimpleCrypt.Encrypt. App reads this state at startup, and Activate saves the value when
 * an entered key matches.
 */
using MiridorApp.Services;
namespace MiridorApp;

public partial class App : Application
{
    /// <summary>
    /// Read from the stored licence when the app starts; LicenseService.Activate sets it after a
    /// key is accepted, and the recipes' trial check reads it.
    /// </summary>
    public bool Activated { get; set; }

    public App()
    {
        InitializeComponent();
        Activated = LicenseService.IsActivated();
    }

    protected override Window CreateWindow(IActivationState? activationState) => new(new AppShell());
}


public static class DeviceService
{
    private const string DeviceKey = "DEVICE_ID";

    public static string GetDeviceId()
    {
        string id = Preferences.Get(DeviceKey, string.Empty);

        if (string.IsNullOrEmpty(id))
        {
            // An ID is generated only when none is stored, so later calls return the same ID and
            // the expected key stays stable.
            id = GenerateShortId(12);
            Preferences.Set(DeviceKey, id);
        }

        return id;
    }

    private static string GenerateShortId(int length)
    {
        byte[] bytes = System.Security.Cryptography.RandomNumberGenerator.GetBytes(length);
        char[] result = new char[length];

        for (int i = 0; i < length; i++)
        {
            // The alphabet has 32 characters, so byte 200 maps to index 8 ('J'); 256 divides
            // evenly by 32, so each character is equally likely.
            result[i] = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[bytes[i] % "ABCDEFGHJKLMNPQRSTUVWXYZ23456789".Length];
        }

        return new string(result);
    }
}
public static class LicenseService
{
    private const string LicenseKey = "APP_LICENSE";

    public static string EncryptSTR(string s)
    {
        return SimpleCrypt.Encrypt(s);
    }

    public static bool IsActivated()
    {
        string device = DeviceService.GetDeviceId();

        string savedKey = Preferences.Get(LicenseKey, "");

        if (string.IsNullOrEmpty(savedKey))
            return false;

        // Accept ONLY exact match
        return savedKey == LicenseService.EncryptSTR(device);
    }




    public static bool Activate(string key)
    {
        string device = LicenseService.EncryptSTR(DeviceService.GetDeviceId());

        if (string.IsNullOrWhiteSpace(key))
            return false;

        // Must match exactly
        if (key.Trim() == device)
        {
            // Stores the computed value rather than the entered text, so whitespace around the key
            // is not saved.
            Preferences.Set(LicenseKey, device);

            // Updates the running App so the change applies without a restart.
            if (Application.Current is App app)
                app.Activated = true;

            return true;
        }

        return false;
    }
}
