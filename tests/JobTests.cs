using System.Net;
using ArticlesApi;
using DraneRia.Shared.Enums;
using MAUIQuaneMex.Services;
using MAUIQuaneMex.ViewModels;
using static MAUIQuaneMex.Tests.Running;

namespace MAUIQuaneMex.Tests;

/// <summary>
/// One test for each job of the app, driven through the host stand-in as a person would.
/// </summary>
public class JobTests
{
    [Fact]
    public void PhoneListShowsTheCultureArticlesAndTheMailLinkOpensMail()
    {
        using var app = new Running(Sample());
        var shown = app.Host.Show();
        // Each card lists category, date, title and summary in that order. Article 1 (Algoritmos,
        // 2026-08-15) shows as "Algorithms" and "Aug 15, 2026"; the pt article stays hidden under
        // the default culture.
        Assert.Contains("label: Algorithms\nlabel: Aug 15, 2026\nlabel: Binary search\nlabel: Summary 1\n", shown);
        Assert.DoesNotContain("Jogos antigos", shown);

        // tap picks the first visible element whose text contains the words, so the address must
        // be shown as label text.
        app.Run("tap contact@author.example");
        Assert.Equal("mailto:contact@author.example", app.Host.MailLauncher.LastOpened?.ToString());
    }

    [Fact]
    public void WindowsListShowsTheCardsOrTheNoArticlesText()
    {
        using (var app = new Running(Sample(), "WinUI"))
        {
            var shown = app.Host.Show();
            Assert.Contains("label: → Articles", shown);
            Assert.Contains("label: Binary search", shown);
            Assert.DoesNotContain("No articles found.", shown);

            // The Windows layout shows its own contact address, different from the phone list's.
            app.Run("tap contact@lumenforge.example");
            Assert.Equal("mailto:contact@lumenforge.example", app.Host.MailLauncher.LastOpened?.ToString());
        }
        // An API with no articles at all must give the no-articles text on first load.
        using var empty = new Running([], "WinUI");
        Assert.Contains("label: No articles found.", empty.Host.Show());

        // With the API stopped, the reload below can only fail at the HTTP request.
        empty.StopApi();
        // The list view model is registered as a singleton, so this is the same instance behind
        // the shown page.
        var list = Application.Current!.Handler!.MauiContext!.Services.GetRequiredService<ArticleListViewModel>();
        empty.Host.Ui.Invoke(() => list.LoadCommand.Execute(null));
        empty.Host.WaitIdle();
        // The failed request must not fault the command, and the page keeps its no-articles text.
        Assert.True(list.LoadCommand.ExecutionTask!.IsCompletedSuccessfully);
        Assert.Contains("label: No articles found.", empty.Host.Show());
    }

    [Theory]
    [InlineData("Android")]
    [InlineData("WinUI")]
    public void TappingACardOpensThatArticle(string platform)
    {
        using var app = new Running(Sample(), platform);
        // Article 2's content "<p>Some words.</p>" has two words, lifted to 1 min read. The same
        // tap opens it on both layouts.
        Assert.Contains("label: Software Architecture  •  1 min read  •  Oct 02, 2026", app.Run("tap Clean layers"));
    }

    [Fact]
    public void DetailsShowTheArticleHtmlOrTheNotFoundText()
    {
        using var app = new Running(Sample());
        var shown = app.Run("tap Binary search");
        Assert.Contains("label: Algorithms  •  1 min read  •  Aug 15, 2026", shown);
        Assert.DoesNotContain("Article not found", shown);
        // The page is expected to wrap the article content in an HTML document whose body starts
        // with it.
        var source = (HtmlWebViewSource)app.Host.Page.FindByName<WebView>("webView").Source;
        Assert.Contains("<body>\n<p>Some words.</p>", source.Html);

        // No card shows this slug, so the test navigates directly; the API answers 404 for it.
        app.Host.Ui.Invoke(() => { _ = Shell.Current.GoToAsync("details?slug=missing"); });
        app.Host.WaitIdle();
        Assert.Contains("label: Article not found", app.Host.Show());

        // With the API down, even an existing slug must end in the not-found text rather than an
        // error.
        app.StopApi();
        app.Host.Ui.Invoke(() => { _ = Shell.Current.GoToAsync("details?slug=slug-2"); });
        app.Host.WaitIdle();
        Assert.Contains("label: Article not found", app.Host.Show());
    }

    [Fact]
    public void ScrollingReportsProgressAndCollapsesTheHero()
    {
        using var app = new Running(Sample());
        app.Run("tap Binary search");

        var shown = app.Run("url app://s/50");
        Assert.Contains("progress: 0.50", shown);
        Assert.DoesNotContain("min read", shown);

        // Scrolling back near the top, at 3, shows the metadata line again.
        shown = app.Run("url app://s/3");
        Assert.Contains("progress: 0.03", shown);
        Assert.Contains("min read", shown);

        // The report must be cancelled so the web view never leaves the article.
        var report = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "app://s/10");
        app.Host.Ui.Invoke(() => ((IWebViewController)app.Host.Page.FindByName<WebView>("webView")).SendNavigating(report));
        Assert.True(report.Cancel);
    }

    [Fact]
    public void BookmarkFlips()
    {
        using var app = new Running(Sample());
        app.Run("tap Binary search");
        // Each tap on the heart flips the bookmark between the empty and filled glyph.
        Assert.Contains("label: ♥", app.Run("tap ♡"));
        Assert.Contains("label: ♡", app.Run("tap ♥"));
    }

    [Fact]
    public void ShareHandsOverTheTitleAndLink()
    {
        using var app = new Running(Sample());
        app.Run("tap Clean layers");
        app.Run("tap Share");
        Assert.Equal("Clean layers", app.Host.ShareSheet.LastRequest?.Title);
        // The shared text is the title, a newline, then the article link built from slug-2.
        Assert.Equal("Clean layers\nhttps://blog.example/articles/slug-2", app.Host.ShareSheet.LastRequest?.Text);
    }

    [Fact]
    public void BackReturnsToTheListWithoutLoadingItAgain()
    {
        var articles = Sample();
        using var app = new Running(articles);
        app.Run("tap Binary search");
        articles.Add(Article(4, "en", ArticleCategory.Filmes, "Added later", "2026-12-01"));

        var shown = app.Run("tap Back to articles");
        Assert.Contains("label: Binary search", shown);
        Assert.DoesNotContain("Added later", shown);

        app.Run("tap Clean layers");
        // The platform back button must also return to the unchanged list.
        Assert.Contains("label: Binary search", app.Run("back"));
    }

    [Fact]
    public void LanguageSwitchesToPortugueseAndIsRestored()
    {
        string preferences;
        using (var app = new Running(Sample()))
        {
            // Tapping EN switches to Portuguese; the toolbar then offers PT, and the page title
            // and picker are translated.
            var shown = app.Run("tap EN");
            Assert.Contains("page: Artigos\ntoolbar: PT\npicker: Todas as categorias\n", shown);
            Assert.Contains("label: Jogos antigos", shown);
            Assert.DoesNotContain("Binary search", shown);
            // The picker's category names are translated too.
            Assert.Contains("Inteligência Artificial", app.Host.Page.GetVisualTreeDescendants().OfType<Picker>().Single().Items);
            preferences = app.Preferences;
        }
        // A new run reading the same preferences folder must start in Portuguese.
        using var again = new Running(Sample(), preferences: preferences);
        var restored = again.Host.Show();
        Assert.Contains("toolbar: PT", restored);
        Assert.Contains("label: Jogos antigos", restored);
    }

    [Fact]
    public void PickingACategoryFiltersTheList()
    {
        using var app = new Running(Sample());
        // pick selects the first picker item containing the text, here filtering to article 1.
        var shown = app.Run("pick Algorithms");
        Assert.Contains("label: Binary search", shown);
        Assert.DoesNotContain("Clean layers", shown);

        // Picking "All categories" clears the filter, so both en articles return.
        shown = app.Run("pick All categories");
        Assert.Contains("label: Binary search", shown);
        Assert.Contains("label: Clean layers", shown);
    }

    [Fact]
    public async Task ApiClientGivesTheLatestAndNullOnlyForAMissingSlug()
    {
        var articles = Sample();
        articles.Add(Article(4, "en", ArticleCategory.Filmes, "Newest", "2026-12-01"));
        await using var api = StartApi(articles);
        var client = new ArticleApiClient(new HttpClient { BaseAddress = new Uri(api.Urls.First()) });

        // en articles newest first are 4 (Dec 1), 2 (Oct 2) and 1 (Aug 15); article 3 is pt and
        // left out.
        Assert.Equal([4, 2, 1], (await client.GetLatestAsync("en")).Select(a => a.Id));
        Assert.Equal("Clean layers", (await client.GetBySlugAsync("slug-2"))?.Title);
        // A 404 for an unknown slug gives null instead of throwing.
        Assert.Null(await client.GetBySlugAsync("missing"));

        // Any other failing status, here 500, must surface as HttpRequestException.
        var failing = new ArticleApiClient(new HttpClient(new Answering(HttpStatusCode.InternalServerError))
            { BaseAddress = new Uri("http://localhost") });
        await Assert.ThrowsAsync<HttpRequestException>(() => failing.GetBySlugAsync("slug-2"));
    }

    [Fact]
    public void CategoryDisplayNameFallsBackToTheNumber()
    {
        Assert.Equal("Artificial Intelligence", ArticleCategory.InteligenciaArtificial.DisplayName());
        // A value with no defined member gives its number as text.
        Assert.Equal("99", ((ArticleCategory)99).DisplayName());
    }

    /// <summary>
    /// Answers every request with the given status and an empty body, without any network.
    /// </summary>
    sealed class Answering(HttpStatusCode status) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
            Task.FromResult(new HttpResponseMessage(status));
    }
}
