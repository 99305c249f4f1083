// Stand-in for the platform host (what src/WinUI/App is on Windows): starts the app as a platform
// does and acts on the shown page's visual tree as a person would.
using System.Diagnostics;
using System.Reflection;
using System.Text;
using MAUIQuaneMex;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace MauiHost;

public sealed class Host : IDisposable
{
    static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(500);

    readonly ActivityListener _http;
    int _requests;
    long _lastRequestEnd;
    MauiApp? _mauiApp;

    public UiThread Ui { get; } = new();
    public PrintingShare ShareSheet { get; } = new();
    public PrintingLauncher MailLauncher { get; } = new();
    public Window Window { get; private set; } = null!;
    public Page Page => Ui.Invoke(() => ((Shell)Window.Page!).CurrentPage);

    public Host(DevicePlatform platform, string preferencesFolder)
    {
        DispatcherProvider.SetCurrent(Ui);
        Essentials.Plug(typeof(Preferences), "SetDefault", new FilePreferences(preferencesFolder));
        Essentials.Plug(typeof(Share), "SetDefault", ShareSheet);
        Essentials.Plug(typeof(Launcher), "SetDefault", MailLauncher);
        Essentials.Plug(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo(platform));

        // HTTP requests in flight keep the UI from counting as idle.
        _http = new ActivityListener
        {
            ShouldListenTo = source => source.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
            ActivityStarted = _ => Interlocked.Increment(ref _requests),
            ActivityStopped = _ => { _lastRequestEnd = Environment.TickCount64; Interlocked.Decrement(ref _requests); },
        };
        ActivitySource.AddActivityListener(_http);

        Ui.Invoke(Start);
        WaitIdle();
    }

    void Start()
    {
        _mauiApp = MauiProgram.CreateMauiApp();
        var app = (Application)_mauiApp.Services.GetRequiredService<IApplication>();
        app.Handler = new StandInHandler(new MauiContext(_mauiApp.Services));
        Window = (Window)((IApplication)app).CreateWindow(new ActivationState(app.Handler.MauiContext!));
        Window.Handler = new StandInHandler(new MauiContext(_mauiApp.Services.CreateScope().ServiceProvider));
        ((IShellContentController)((Shell)Window.Page!).CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
    }

    // A response body is read after its request's activity stops, so the quiet time also counts
    // from the last request's end.
    public void WaitIdle() => Ui.WaitIdle(Quiet,
        () => _requests > 0 || Environment.TickCount64 - _lastRequestEnd < Quiet.TotalMilliseconds);

    /// <summary>
    /// Runs one typed command, waits for the UI to settle and returns what the page then shows.
    /// </summary>
    public string Run(string command)
    {
        var words = command.Trim().Split(' ', 2);
        var text = words.ElementAtOrDefault(1) ?? "";
        Action? act = words[0] switch
        {
            "show" => () => { },
            "tap" => () => Tap(text),
            "pick" => () => Pick(text),
            "url" => () => ((IWebViewController)Find<WebView>(Page))
                .SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, text)),
            "back" => () => ((IWindow)Window).BackButtonClicked(),
            _ => null,
        };
        if (act is null)
            return "commands: show, tap TEXT, pick TEXT, url URL, back, quit";
        Ui.Invoke(act);
        WaitIdle();
        return Show();
    }

    public string Show() => Ui.Invoke(() =>
    {
        var page = Page;
        var shown = new StringBuilder($"page: {page.Title}\n");
        foreach (var item in page.ToolbarItems)
            shown.Append($"toolbar: {item.Text}\n");
        foreach (var element in Visible(page))
        {
            if (element is ProgressBar bar)
                shown.Append($"progress: {bar.Progress:0.00}\n");
            else if (TextOf(element) is { } text)
                shown.Append($"{element.GetType().Name.ToLowerInvariant()}: {text}\n");
        }
        return shown.ToString();
    });

    void Tap(string text)
    {
        var page = Page;
        if (page.ToolbarItems.FirstOrDefault(i => i.Text?.Contains(text) == true) is { } item)
        {
            ((IMenuItemController)item).Activate();
            return;
        }
        var target = Visible(page).FirstOrDefault(e => TextOf(e)?.Contains(text) == true)
            ?? throw new InvalidOperationException($"nothing shows '{text}'");
        if (target is Button button)
        {
            ((IButtonController)button).SendClicked();
            return;
        }
        for (Element? e = target; e is not null; e = e.Parent)
        {
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
            {
                // Only the platform's gesture handling raises Tapped.
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!
                    .Invoke(tap, [view, null]);
                return;
            }
        }
    }

    void Pick(string text)
    {
        var picker = Find<Picker>(Page);
        picker.SelectedIndex = picker.Items.IndexOf(picker.Items.First(i => i.Contains(text)));
    }

    static T Find<T>(Element root) where T : Element =>
        Visible(root, all: true).OfType<T>().FirstOrDefault() ?? throw new InvalidOperationException($"no {typeof(T).Name} shown");

    /// <summary>
    /// The page's elements in visual order, each CollectionView's items realized from its ItemTemplate.
    /// </summary>
    static IEnumerable<Element> Visible(Element element, bool all = false)
    {
        if (!all && element is VisualElement { IsVisible: false })
            yield break;
        if (element is ItemsView items)
            Realize(items);
        yield return element;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().ToList())
            foreach (var shown in Visible(child, all))
                yield return shown;
    }

    /// <summary>
    /// Creates a cell from ItemTemplate for every item in ItemsSource at once, dropping the cells
    /// of any earlier call. A platform CollectionView instead creates cells only for the items in
    /// view.
    /// </summary>
    static void Realize(ItemsView view)
    {
        view.ClearLogicalChildren();
        foreach (var item in view.ItemsSource ?? Array.Empty<object>())
        {
            var cell = (Element)view.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            view.AddLogicalChild(cell);
        }
    }

    static string? TextOf(Element element) => element switch
    {
        Label label => label.Text ?? label.FormattedText?.ToString(),
        Button button => button.Text,
        Picker picker => picker.SelectedItem?.ToString() ?? picker.Title,
        _ => null,
    };

    public void Dispose()
    {
        _http.Dispose();
        _mauiApp?.Dispose();
    }

    /// <summary>
    /// Gives an element a MauiContext over the app's services, as a platform handler does; it draws nothing.
    /// </summary>
    sealed class StandInHandler(IMauiContext context) : IElementHandler
    {
        public IMauiContext? MauiContext { get; private set; } = context;
        public IElement? VirtualView { get; private set; }
        /// <summary>
        /// A platform handler holds a native view and passes property changes and commands on to
        /// it. Here there is no native view, and UpdateValue and Invoke do nothing.
        /// </summary>
        public object? PlatformView => null;
        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object? args = null) { }
        public void DisconnectHandler() => VirtualView = null;
    }
}
