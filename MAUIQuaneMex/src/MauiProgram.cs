using MAUIQuaneMex.Pages;
using MAUIQuaneMex.Services;
using MAUIQuaneMex.ViewModels;

namespace MAUIQuaneMex;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        // The articles API's address is one setting; the local articles API stand-in listens on the default.
        var apiUrl = Environment.GetEnvironmentVariable("ARTICLES_API_URL") ?? "http://localhost:5080";
        builder.Services.AddSingleton(new HttpClient { BaseAddress = new Uri(apiUrl) });
        builder.Services.AddSingleton<IArticleApiClient, ArticleApiClient>();
        builder.Services.AddSingleton<ILocalizationService, LocalizationService>();

        // Both list pages share one view model, so the list survives the page that shows it.
        builder.Services.AddSingleton<ArticleListViewModel>();
        builder.Services.AddSingleton<ArticleListPage>();
        builder.Services.AddSingleton<ArticleListPageWin>();

        // Each navigation to an article gets a new page and view model.
        builder.Services.AddTransient<ArticleDetailsViewModel>();
        builder.Services.AddTransient<ArticleDetailsPage>();

        return builder.Build();
    }
}
