// Stand-ins for the platform services that the app uses, in place of what a platform host
// (Windows App SDK, Android) plugs in.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace MauiHost;

/// <summary>
/// The UI thread: one thread of its own runs all UI work in order, as a platform's main thread does.
/// </summary>
public sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;
    int _pending;
    long _lastWork = Environment.TickCount64;

    public UiThread()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "UI" };
        _thread.Start();
    }

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine(e); }
            _lastWork = Environment.TickCount64;
            Interlocked.Decrement(ref _pending);
        }
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        Interlocked.Increment(ref _pending);
        _queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

    public IDispatcher? GetForCurrentThread() => this;

    public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object? state) => Invoke(() => d(state));

    public void Invoke(Action action) => Invoke(() => { action(); return 0; });

    public T Invoke<T>(Func<T> func)
    {
        if (!IsDispatchRequired)
            return func();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    /// <summary>
    /// Waits until no UI work is queued and none has run for <paramref name="quiet"/>, while no
    /// HTTP request is in flight.
    /// </summary>
    public void WaitIdle(TimeSpan quiet, Func<bool> busy)
    {
        while (_pending > 0 || busy() || Environment.TickCount64 - _lastWork < quiet.TotalMilliseconds)
            Thread.Sleep(10);
    }
}

/// <summary>
/// Preferences kept in a JSON file in a folder of the host's, so they survive a restart.
/// </summary>
public sealed class FilePreferences(string folder) : IPreferences
{
    readonly string _path = Path.Combine(folder, "preferences.json");

    Dictionary<string, JsonElement> Read() => File.Exists(_path)
        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_path))!
        : new();

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        Read().TryGetValue($"{sharedName}:{key}", out var value) ? value.Deserialize<T>()! : defaultValue;

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        var all = Read();
        all[$"{sharedName}:{key}"] = JsonSerializer.SerializeToElement(value);
        Directory.CreateDirectory(folder);
        File.WriteAllText(_path, JsonSerializer.Serialize(all));
    }

    public bool ContainsKey(string key, string? sharedName = null) => throw new NotSupportedException();
    public void Remove(string key, string? sharedName = null) => throw new NotSupportedException();
    public void Clear(string? sharedName = null) => throw new NotSupportedException();
}

/// <summary>
/// The share sheet: prints what it was asked to share and keeps the last request.
/// </summary>
public sealed class PrintingShare : IShare
{
    public ShareTextRequest? LastRequest { get; private set; }

    public Task RequestAsync(ShareTextRequest request)
    {
        LastRequest = request;
        Console.WriteLine($"[share] {request.Title}: {request.Text}");
        return Task.CompletedTask;
    }

    public Task RequestAsync(ShareFileRequest request) => throw new NotSupportedException();
    public Task RequestAsync(ShareMultipleFilesRequest request) => throw new NotSupportedException();
}

/// <summary>
/// The launcher: prints the URI that it was asked to open and keeps the last one.
/// </summary>
public sealed class PrintingLauncher : ILauncher
{
    public Uri? LastOpened { get; private set; }

    public Task<bool> OpenAsync(Uri uri)
    {
        LastOpened = uri;
        Console.WriteLine($"[launch] {uri}");
        return Task.FromResult(true);
    }

    public Task<bool> CanOpenAsync(Uri uri) => throw new NotSupportedException();
    public Task<bool> OpenAsync(OpenFileRequest request) => throw new NotSupportedException();
    public Task<bool> TryOpenAsync(Uri uri) => throw new NotSupportedException();
}

/// <summary>
/// The device: only its platform matters to the app.
/// </summary>
public sealed class HostDeviceInfo(DevicePlatform platform) : IDeviceInfo
{
    public DevicePlatform Platform => platform;
    public string Model => "MauiHost";
    public string Manufacturer => "MauiHost";
    public string Name => "MauiHost";
    public string VersionString => "1.0";
    public Version Version => new(1, 0);
    public DeviceIdiom Idiom => platform == DevicePlatform.WinUI ? DeviceIdiom.Desktop : DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

static class Essentials
{
    /// <summary>
    /// Essentials takes its implementations only through internal setters.
    /// </summary>
    public static void Plug(Type owner, string setter, object implementation) =>
        owner.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [implementation]);
}
