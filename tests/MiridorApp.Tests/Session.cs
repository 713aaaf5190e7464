using MauiHost;

// MAUI's statics (Application.Current, Preferences, FileSystem) are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiridorApp.Tests;

/// <summary>
/// The app started through stubs/MauiHost on a data folder, driven by the host's commands; the
/// answers a test queues are what the user types at the host's questions (alerts, file picker).
/// </summary>
public sealed class Session : IDisposable
{
    private readonly Answers _answers = new();
    private readonly StringWriter _output = new();
    private readonly Host _host;

    public Session(string? dataFolder = null)
    {
        DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "miridor-tests", Guid.NewGuid().ToString("N"));
        _host = new Host(DataFolder, _answers, _output);
        _host.Start();
        Started = _output.ToString();
    }

    public string DataFolder { get; }

    /// <summary>
    /// What the host showed when the app started.
    /// </summary>
    public string Started { get; }

    /// <summary>
    /// Runs the commands in order and returns what the host printed for them.
    /// </summary>
    public string Do(params string[] commands)
    {
        var start = _output.GetStringBuilder().Length;
        foreach (var command in commands)
            _host.Execute(command);
        return _output.ToString()[start..];
    }

    /// <summary>
    /// The number of the first button with this text shown after the given row text.
    /// </summary>
    public static string ButtonAfter(string shown, string row, string button)
    {
        var at = shown.LastIndexOf(row, StringComparison.Ordinal);
        Assert.True(at >= 0, $"{row} is not shown");
        return System.Text.RegularExpressions.Regex.Match(shown[at..], $@"\[button (\d+)\] {button}").Groups[1].Value;
    }

    public Session Answer(params string[] answers)
    {
        foreach (var answer in answers)
            _answers.Lines.Enqueue(answer);
        return this;
    }

    public void Dispose()
    {
        _host.Dispose();
        Assert.Empty(_answers.Lines);
    }

    private sealed class Answers : TextReader
    {
        public Queue<string> Lines { get; } = new();

        public override string? ReadLine() => Lines.TryDequeue(out var line) ? line : null;
    }
}
