namespace MiridorApp;

// The class name must match the x:Class in AppShell.xaml (partial class)
public partial class AppShell : Shell
{
    public AppShell()
    {
        // Loads the flyout menu, header and footer declared in AppShell.xaml.
        InitializeComponent();
    }
}
