/*
 * Checks the rules behind reading time, the metadata line and localization directly, where a test
 * driven through the host would miss a fault. The view model tests read an article from a client
 * that always hands back one article. The localization test takes the service from an app started
 * with no articles, so only its strings matter.
 */
using DraneRia.Shared.Dtos;
using DraneRia.Shared.Enums;
using MAUIQuaneMex.Services;
using MAUIQuaneMex.ViewModels;

namespace MAUIQuaneMex.Tests;

/// <summary>
/// The rules that the jobs rest on, where a fault would not already fail a job's test.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// OneArticle returns this article for any slug; the view model's second constructor argument
    /// is passed as null.
    /// </summary>
    static ArticleDetailsViewModel Opened(string content, string category = "Algorithms") =>
        new(new OneArticle(new ArticleDetailsDto(1, "Title", "slug", "Summary", content,
            new DateTime(2026, 8, 15), "en", category, null)), null!) { Slug = "slug" };

    /// <summary>
    /// Each case joins that many copies of "word" with the separator, so the content holds exactly
    /// that many words: 100 ÷ 238 ≈ 0.42, 595 ÷ 238 = 2.5, 714 ÷ 238 = 3.
    /// </summary>
    [Theory]
    [InlineData(100, " ", "1 min read")]        // under half a minute is lifted to one
    [InlineData(595, " ", "2 min read")]        // 2.5 minutes halves to even
    [InlineData(714, "</p><p>", "3 min read")]  // 238 words a minute; tags separate words
    public void ReadingTime(int words, string separator, string expected) =>
        Assert.Equal(expected, Opened(string.Join(separator, Enumerable.Repeat("word", words))).ReadingTime);

    [Fact]
    public void MetadataLineIsEmptyWithoutACategory() =>
        Assert.Equal("", Opened("<p>word</p>", category: "").MetadataLine);

    [Fact]
    public void EveryStringHasItsEnglishAndPortugueseTextAndAMissingKeyGivesTheKey()
    {
        using var app = new Running([]);
        var localization = Application.Current!.Handler!.MauiContext!.Services.GetRequiredService<ILocalizationService>();
        string[] keys = ["AllCategories", "NoArticles", "Articles", "BackToArticles", "ArticleNotFound",
            .. Enum.GetValues<ArticleCategory>().Select(c => $"Category_{c}")];

        var english = keys.Select(k => localization[k]).ToList();
        // The culture is switched on the UI thread, where the app changes it.
        app.Host.Ui.Invoke(() => localization.SetCulture("pt"));
        var portuguese = keys.Select(k => localization[k]).ToList();

        // A key missing in one language would give the key text in both, so every pair must
        // differ.
        Assert.All(english.Zip(portuguese), text => Assert.NotEqual(text.First, text.Second));
        // Skip(5) passes the fixed keys; the English category texts must match DisplayName in enum
        // order.
        Assert.Equal(Enum.GetValues<ArticleCategory>().Select(c => c.DisplayName()), english.Skip(5));
        Assert.Equal("Missing", localization["Missing"]);
    }

    /// <summary>
    /// Only GetBySlugAsync answers; the list calls throw, so a rule test that reached them would
    /// fail.
    /// </summary>
    sealed class OneArticle(ArticleDetailsDto article) : IArticleApiClient
    {
        public Task<ArticleDetailsDto?> GetBySlugAsync(string slug, CancellationToken ct = default) =>
            Task.FromResult<ArticleDetailsDto?>(article);

        public Task<IReadOnlyList<ArticleListItemDto>> GetAsync(string culture, ArticleCategory? category,
            CancellationToken ct = default) => throw new NotSupportedException();

        public Task<IReadOnlyList<ArticleListItemDto>> GetLatestAsync(string culture, CancellationToken ct = default) =>
            throw new NotSupportedException();
    }
}
