// Stand-in for the phone platform: starts the app without a screen, shows its current page as
// text and acts on it as a user's taps and typing would.
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using MiridorApp;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MauiHost;

public sealed class Host : IPlatformApplication, IDisposable
{
    private readonly TextReader _input;
    private readonly TextWriter _output;
    private readonly MainLoop _loop = new();
    private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _rows = new();
    private static int s_fileTypesInstalled;
    private MauiApp? _mauiApp;
    private Page? _shown;

    public Host(string dataFolder, TextReader input, TextWriter output)
    {
        _input = input;
        _output = output;
        Directory.CreateDirectory(dataFolder);
        DispatcherProvider.SetCurrent(_loop);
        SynchronizationContext.SetSynchronizationContext(_loop);
        // MAUI's net10.0 build has no platform behind these; a platform installs its own the same way.
        Install(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(dataFolder, "preferences.json")));
        Install(typeof(FileSystem), "SetCurrent", new DataFileSystem(dataFolder));
        Install(typeof(FilePicker), "SetDefault", new PathFilePicker(this));
        if (Interlocked.Exchange(ref s_fileTypesInstalled, 1) == 0)
            PathFilePicker.InstallFileTypes();
    }

    public IServiceProvider Services => _mauiApp!.Services;

    public IApplication Application { get; private set; } = null!;

    private static void Install(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);

    /// <summary>
    /// Builds the app, opens its window and shows the first page.
    /// </summary>
    public void Start()
    {
        _mauiApp = MauiProgram.CreateMauiApp();
        IPlatformApplication.Current = this;
        var context = new MauiContext(new ServicesWithAlerts(_mauiApp.Services, Alert));
        Application = _mauiApp.Services.GetRequiredService<IApplication>();
        var window = (Window)Application.CreateWindow(new ActivationState(context));
        window.Handler = new HostHandler(context);
        window.Page!.Handler = new HostHandler(context);
        Settle();
        Show();
    }

    /// <summary>
    /// Runs one command; false for quit.
    /// </summary>
    public bool Execute(string line)
    {
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "quit":
                return false;
            case "show":
                Show();
                break;
            case "go":
                Settle(Shell.Current.GoToAsync("//" + words[1]));
                Show();
                break;
            case "type":
                Find<InputView>(words[1]).Text = words.Length > 2 ? words[2] : string.Empty;
                Settle();
                break;
            case "choose":
                Find<Picker>(words[1]).SelectedIndex = int.Parse(words[2]) - 1;
                Settle();
                break;
            case "tap":
                ((IButtonController)Find<Button>(words[1])).SendClicked();
                Settle();
                break;
            default:
                _output.WriteLine("commands: go ROUTE, show, type N TEXT, choose N K, tap N, quit");
                break;
        }
        return true;
    }

    /// <summary>
    /// Asks the user on standard input, as a dialog would.
    /// </summary>
    public string? Ask(string prompt)
    {
        _output.WriteLine(prompt);
        return _input.ReadLine();
    }

    /// <summary>
    /// Unlike a platform dialog, the alert is printed and the answer read from input. Only an
    /// answer starting with y accepts; any other text, or end of input, gives false. An alert with
    /// no accept button returns false without asking.
    /// </summary>
    private Task<bool> Alert(Page page, AlertArguments alert)
    {
        _output.WriteLine($"[alert] {alert.Title}: {alert.Message}");
        if (alert.Accept == null)
            return Task.FromResult(false);
        var answer = Ask($"{alert.Accept} (y) / {alert.Cancel} (n)?");
        return Task.FromResult(answer?.Trim().StartsWith('y') == true);
    }

    /// <summary>
    /// Lets the app finish its work, then gives the page now on top its Appearing.
    /// </summary>
    private void Settle(Task? task = null)
    {
        // Pages get Appearing here, only after queued work has run, rather than when a platform
        // would show them.
        _loop.RunUntilIdle(task);
        var content = Shell.Current.CurrentItem.CurrentItem.CurrentItem;
        var root = ((IShellContentController)content).GetOrCreateContent();
        var page = Shell.Current.CurrentPage ?? root;
        if (page == _shown)
            return;
        ((IPageController?)_shown)?.SendDisappearing();
        _shown = page;
        ((IPageController)page).SendAppearing();
        _loop.RunUntilIdle(null);
    }

    private void Show()
    {
        int entries = 0, pickers = 0, buttons = 0;
        _output.WriteLine($"== {_shown!.Title} ==");
        foreach (var element in Visible(_shown))
        {
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText is { } formatted
                        ? string.Concat(formatted.Spans.Select(span => span.Text))
                        : label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                        _output.WriteLine(text);
                    break;
                case InputView input:
                    _output.WriteLine($"[entry {++entries}] {input.Placeholder}: {input.Text}");
                    break;
                case Picker picker:
                    var choices = string.Join(" | ", picker.Items.Select((item, i) => $"{i + 1}. {item}"));
                    var chosen = picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "";
                    _output.WriteLine($"[picker {++pickers}] {picker.Title}: {chosen} ({choices})");
                    break;
                case Button button:
                    _output.WriteLine($"[button {++buttons}] {button.Text}");
                    break;
                case Image:
                    _output.WriteLine("[image]");
                    break;
            }
        }
    }

    private T Find<T>(string number) where T : Element =>
        Visible(_shown!).OfType<T>().ElementAtOrDefault(int.Parse(number) - 1)
        ?? throw new ArgumentException($"no {typeof(T).Name} {number} on this page");

    /// <summary>
    /// The page's visible elements in drawing order; a list draws each item through its template.
    /// </summary>
    private List<Element> Visible(Element root)
    {
        var found = new List<Element>();
        if (root is VisualElement { IsVisible: false })
            return found;
        found.Add(root);
        if (root is Label)
            return found;
        var children = root is ItemsView list ? Rows(list) : ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>();
        foreach (var child in children.ToList())
            found.AddRange(Visible(child));
        return found;
    }

    /// <summary>
    /// One view per item, kept while the item stays in the list, with the item as BindingContext
    /// and the list as Parent so that the rows' RelativeSource bindings reach the page.
    /// </summary>
    private IEnumerable<View> Rows(ItemsView list)
    {
        var rows = _rows.GetValue(list, _ => new Dictionary<object, View>(ReferenceEqualityComparer.Instance));
        var items = list.ItemsSource?.Cast<object>().ToList() ?? [];
        foreach (var gone in rows.Keys.Except(items, ReferenceEqualityComparer.Instance).ToList())
        {
            rows[gone].Parent = null;
            rows.Remove(gone);
        }
        foreach (var item in items.Where(item => !rows.ContainsKey(item)))
        {
            // Unlike a platform list, every item gets its own row, built once and kept; nothing is
            // recycled or skipped for being off screen.
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = item;
            row.Parent = list;
            rows[item] = row;
        }
        return items.Select(item => rows[item]);
    }

    public void Dispose()
    {
        _mauiApp?.Dispose();
        IPlatformApplication.Current = null;
        DispatcherProvider.SetCurrent(null);
    }
}
