using ArticlesApi;
using DraneRia.Shared.Enums;
using MauiHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.Devices;

// The app's statics (Application.Current, Shell.Current, the Essentials defaults) are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MAUIQuaneMex.Tests;

/// <summary>
/// The articles API stand-in on a free loopback port, and the app started on the host stand-in as
/// the README starts it.
/// </summary>
sealed class Running : IDisposable
{
    readonly WebApplication _api;

    public Host Host { get; }
    public string Preferences { get; }

    public Running(IReadOnlyList<Article> articles, string platform = "Android", string? preferences = null)
    {
        _api = StartApi(articles);
        // Must be set before Host is built, since MauiProgram reads it while building the app
        // inside the Host constructor.
        Environment.SetEnvironmentVariable("ARTICLES_API_URL", _api.Urls.First());
        // A new temporary folder keeps one test's saved culture from reaching another.
        Preferences = preferences ?? Directory.CreateTempSubdirectory().FullName;
        Host = new Host(DevicePlatform.Create(platform), Preferences);
    }

    public string Run(string command) => Host.Run(command);

    public void StopApi() => _api.StopAsync().GetAwaiter().GetResult();

    public static WebApplication StartApi(IReadOnlyList<Article> articles)
    {
        // Port 0 lets the server choose a free port; after start, Urls holds the bound address
        // read above.
        var api = ArticlesServer.Build(articles, "http://127.0.0.1:0");
        api.StartAsync().GetAwaiter().GetResult();
        return api;
    }

    /// <summary>
    /// The slug is derived from the id, so article 2 is slug-2, which the share and details tests
    /// expect.
    /// </summary>
    public static Article Article(int id, string culture, ArticleCategory category, string title, string date,
        string content = "<p>Some words.</p>") =>
        new(id, title, $"slug-{id}", $"Summary {id}", content, DateTime.Parse(date), culture, category, null);

    /// <summary>
    /// Two en articles and one pt, dated so that newest first gives 2 then 1. Each call returns a
    /// new list, so a test may add to it.
    /// </summary>
    public static List<Article> Sample() =>
    [
        Article(1, "en", ArticleCategory.Algoritmos, "Binary search", "2026-08-15"),
        Article(2, "en", ArticleCategory.ArquiteturaDeSoftware, "Clean layers", "2026-10-02"),
        Article(3, "pt", ArticleCategory.Jogos, "Jogos antigos", "2026-09-10"),
    ];

    public void Dispose()
    {
        Host.Dispose();
        _api.StopAsync().GetAwaiter().GetResult();
    }
}
