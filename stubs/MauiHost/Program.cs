// The platform host stand-in's console: starts the app, then reads one command a line.
using MauiHost;
using Microsoft.Maui.Devices;

string Option(string name, string fallback) =>
    Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;

// The platform comes from a flag, not from the device; any value but WinUI gives Android.
var platform = Option("--platform", "Android") == "WinUI" ? DevicePlatform.WinUI : DevicePlatform.Android;
var preferences = Option("--preferences",
    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MAUIQuaneMex"));

using var host = new Host(platform, preferences);
Console.WriteLine(host.Show());
while (Console.ReadLine() is { } line && line.Trim() != "quit")
{
    try { Console.WriteLine(host.Run(line)); }
    catch (InvalidOperationException e) { Console.WriteLine(e.Message); }
}
