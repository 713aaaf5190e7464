// Stand-in for the phone platform's Essentials: preferences kept in a file of the data folder,
// the file system of the data folder and the output folder, and a file picker that asks for a path.
using HarmonyLib;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json;

namespace MauiHost;

public sealed class FilePreferences(string path) : IPreferences
{
    private readonly Dictionary<string, string> _values = File.Exists(path)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))!
        : new();

    public bool ContainsKey(string key, string? sharedName = null) => _values.ContainsKey(key);

    public void Remove(string key, string? sharedName = null) => Write(() => _values.Remove(key));

    public void Clear(string? sharedName = null) => Write(_values.Clear);

    public void Set<T>(string key, T value, string? sharedName = null) =>
        Write(() => _values[key] = Convert.ToString(value, CultureInfo.InvariantCulture)!);

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        _values.TryGetValue(key, out var value)
            ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
            : defaultValue;

    private void Write(Action change)
    {
        change();
        File.WriteAllText(path, JsonSerializer.Serialize(_values));
    }
}

public sealed class DataFileSystem(string dataFolder) : IFileSystem
{
    public string CacheDirectory => Path.Combine(dataFolder, "cache");

    public string AppDataDirectory => dataFolder;

    // The app's packaged files are copied beside the program.
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>
/// Asks for a path where a phone shows its picker; an empty answer cancels.
/// </summary>
public sealed class PathFilePicker(Host host) : IFilePicker
{
    public Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        var path = host.Ask($"[pick] {options?.PickerTitle}: path?");
        return Task.FromResult(string.IsNullOrWhiteSpace(path) ? null : CreateFile(Path.GetFullPath(path)));
    }

    public Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null) => throw new NotSupportedException();

    /// <summary>
    /// FilePickerFileType's static fields (Images, Png...) come from private Platform*FileType
    /// methods that each platform's build supplies and MAUI's net10.0 build throws in; this gives
    /// them file types with no extensions, before anything reads the fields.
    /// </summary>
    public static void InstallFileTypes()
    {
        var harmony = new Harmony("MauiHost.FileTypes");
        var noTypes = new HarmonyMethod(typeof(PathFilePicker).GetMethod(nameof(NoFileTypes), BindingFlags.Static | BindingFlags.NonPublic));
        foreach (var method in typeof(FilePickerFileType).GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
                     .Where(method => method.Name.StartsWith("Platform") && method.Name.EndsWith("FileType")))
            harmony.Patch(method, prefix: noTypes);
    }

    private static bool NoFileTypes(ref FilePickerFileType __result)
    {
        __result = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>());
        return false;
    }

    public static Task<Stream> ReadFile(string path) => Task.FromResult<Stream>(new MemoryStream(File.ReadAllBytes(path)));

    private static readonly Func<string, FileResult> CreateFile = BuildFileType();

    /// <summary>
    /// FileResult opens its file through FileBase's internal PlatformOpenReadAsync, which each
    /// platform's build supplies; this builds a FileResult type whose override calls ReadFile.
    /// </summary>
    private static Func<string, FileResult> BuildFileType()
    {
        var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("MauiHost.PickedFiles"), AssemblyBuilderAccess.Run);
        assembly.SetCustomAttribute(new CustomAttributeBuilder(
            typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor([typeof(string)])!,
            ["Microsoft.Maui.Essentials"]));
        var type = assembly.DefineDynamicModule("MauiHost.PickedFiles")
            .DefineType("PickedFile", TypeAttributes.Public | TypeAttributes.Sealed, typeof(FileResult));

        var constructor = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [typeof(string)]);
        var il = constructor.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor([typeof(string)])!);
        il.Emit(OpCodes.Ret);

        var platformOpen = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic)!;
        var open = type.DefineMethod(platformOpen.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig,
            typeof(Task<Stream>), Type.EmptyTypes);
        il = open.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath))!.GetMethod!);
        il.Emit(OpCodes.Call, typeof(PathFilePicker).GetMethod(nameof(ReadFile))!);
        il.Emit(OpCodes.Ret);
        type.DefineMethodOverride(open, platformOpen);

        var created = type.CreateType();
        return path => (FileResult)Activator.CreateInstance(created, path)!;
    }
}
