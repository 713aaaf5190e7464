// Stand-in for the phone platform's handlers: the window and the Shell get one, so that MAUI finds
// the app's services through its MauiContext and the Shell can show alerts. Nothing is drawn.
using Microsoft.Maui.Handlers;

namespace MauiHost;

public sealed class HostHandler(IMauiContext context) : IWindowHandler, IViewHandler
{
    public IMauiContext? MauiContext { get; private set; } = context;

    public IElement? VirtualView { get; private set; }

    public object PlatformView => this;

    IWindow IWindowHandler.VirtualView => (IWindow)VirtualView!;

    IView? IViewHandler.VirtualView => VirtualView as IView;

    public bool HasContainer { get; set; }

    public object? ContainerView => null;

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

    public void SetVirtualView(IElement view) => VirtualView = view;

    public void UpdateValue(string property) { }

    public void Invoke(string command, object? args = null) { }

    public void DisconnectHandler() => VirtualView = null;

    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;

    public void PlatformArrange(Rect frame) { }
}
