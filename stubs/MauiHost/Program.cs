// Stand-in for the phone platform: starts the app headless on a data folder and reads commands
// from standard input (see README).
using MauiHost;

var dataFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
using var host = new Host(dataFolder, Console.In, Console.Out);
host.Start();
while (Console.ReadLine() is { } line)
{
    try
    {
        if (!host.Execute(line))
            break;
    }
    catch (Exception e)
    {
        Console.WriteLine($"[error] {e.Message}");
    }
}
