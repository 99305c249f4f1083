// Stand-in for the blog's articles server, which is not part of this project: it serves the three
// routes that ArticleApiClient calls from a JSON file of articles.
using System.Text.Json;
using System.Text.Json.Serialization;
using DraneRia.Shared.Dtos;
using DraneRia.Shared.Enums;

namespace ArticlesApi;

public record Article(int Id, string Title, string Slug, string Summary, string Content,
    DateTime PublishedDate, string Culture, ArticleCategory Category, string? ThumbnailUrl);

public static class ArticlesServer
{
    public const string DefaultUrl = "http://localhost:5080";

    public static async Task Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: ArticlesApi ARTICLES.json [URL]");
            return;
        }
        var app = Build(Load(args[0]), args.Length > 1 ? args[1] : DefaultUrl);
        await app.RunAsync();
    }

    public static IReadOnlyList<Article> Load(string path) =>
        JsonSerializer.Deserialize<List<Article>>(File.ReadAllText(path),
            new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } })!;

    public static WebApplication Build(IReadOnlyList<Article> articles, string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();

        IEnumerable<Article> OfCulture(string culture) =>
            articles.Where(a => a.Culture == culture).OrderByDescending(a => a.PublishedDate);

        app.MapGet("/api/articles", (string culture, ArticleCategory? category) =>
            OfCulture(culture).Where(a => category is null || a.Category == category).Select(ToListItem));
        app.MapGet("/api/articles/latest", (string culture) => OfCulture(culture).Take(3).Select(ToListItem));
        app.MapGet("/api/articles/{slug}", (string slug) =>
            articles.FirstOrDefault(a => a.Slug == slug) is { } a
                ? Results.Ok(new ArticleDetailsDto(a.Id, a.Title, a.Slug, a.Summary, a.Content, a.PublishedDate,
                    a.Culture, a.Category.DisplayName(), a.ThumbnailUrl))
                : Results.NotFound());
        return app;
    }

    static ArticleListItemDto ToListItem(Article a) =>
        new(a.Id, a.Title, a.Slug, a.Summary, a.PublishedDate, a.Culture, a.Category.DisplayName(), a.ThumbnailUrl);
}
