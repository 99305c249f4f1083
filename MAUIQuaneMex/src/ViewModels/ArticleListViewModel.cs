/*
 * Drives an article list screen by filling a category picker with localized names and reloading
 * articles when the picked category or the language changes. Each load cancels the previous one,
 * so only the newest reply reaches Articles. The picker holds display text, so the chosen label is
 * mapped back to an ArticleCategory by comparing localized names.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DraneRia.Shared.Dtos;
using DraneRia.Shared.Enums;
using MAUIQuaneMex.Services;

namespace MAUIQuaneMex.ViewModels;

public partial class ArticleListViewModel : ObservableObject
{
    private readonly IArticleApiClient _api;
    private readonly ILocalizationService _loc;
    /// <summary>
    /// A new source is created on every load, and cancelling the old one is how stale requests are
    /// discarded.
    /// </summary>
    private CancellationTokenSource _cts = new();

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasNoArticles))]
    ObservableCollection<ArticleListItemDto> articles = new();

    [ObservableProperty]
    string? selectedCategory;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasNoArticles))]
    bool isBusy;

    [ObservableProperty]
    IReadOnlyList<string> categories = Array.Empty<string>();

    [ObservableProperty]
    string allCategoriesLabel = string.Empty;

    [ObservableProperty]
    string noArticlesLabel = string.Empty;

    [ObservableProperty]
    string articlesLabel = string.Empty;

    [ObservableProperty]
    string currentLanguage = string.Empty;

    /// <summary>
    /// This stays false while a load runs, so the empty-state text does not flash during a fetch.
    /// </summary>
    public bool HasNoArticles => !IsBusy && Articles.Count == 0;

    public ArticleListViewModel(IArticleApiClient api, ILocalizationService loc)
    {
        _api = api;
        _loc = loc;

        // RefreshStrings sets SelectedCategory from null to a label, which fires
        // OnSelectedCategoryChanged, so construction already starts the first load.
        RefreshStrings();
        loc.CultureChanged += (_, _) =>
        {
            RefreshStrings();
            // RefreshStrings may already have started a load through the selection change, and
            // this call cancels that load and starts over.
            _ = LoadAsync();
        };
    }

    private void RefreshStrings()
    {
        AllCategoriesLabel = _loc["AllCategories"];
        NoArticlesLabel = _loc["NoArticles"];
        ArticlesLabel = _loc["Articles"];
        CurrentLanguage = _loc.CurrentCulture.ToUpperInvariant();
        var list = new List<string> { AllCategoriesLabel };
        list.AddRange(Enum.GetValues<ArticleCategory>()
            .Select(c => _loc.GetCategory(c)));
        Categories = list;
        // Reset filter so UI stays coherent with new language
        SelectedCategory = AllCategoriesLabel;
    }

    partial void OnSelectedCategoryChanged(string? value) => _ = LoadAsync();

    [RelayCommand]
    async Task LoadAsync()
    {
        _cts.Cancel();
        _cts = new CancellationTokenSource();
        var token = _cts.Token;

        IsBusy = true;
        Articles = new ObservableCollection<ArticleListItemDto>();
        try
        {
            // The Cast to ArticleCategory? makes FirstOrDefault yield null when no localized name
            // matches, which fetches every category. A label equal to GetCategory of a member
            // selects that member.
            var selectedCategoryEnum = SelectedCategory == null || SelectedCategory == AllCategoriesLabel
                ? null
                : Enum.GetValues<ArticleCategory>().Cast<ArticleCategory?>()
                    .FirstOrDefault(c => _loc.GetCategory(c!.Value) == SelectedCategory);
            var items = await _api.GetAsync(_loc.CurrentCulture, selectedCategoryEnum, token);
            // The token is checked again because a newer load may have started while this request
            // finished, and an old reply must not overwrite the new list.
            token.ThrowIfCancellationRequested();
            Articles = new ObservableCollection<ArticleListItemDto>(items);
        }
        catch (OperationCanceledException) { /* ignored */ }
        // An unreachable server leaves the list empty, which shows the no-articles text.
        catch (Exception) { }
        finally
        {
            // A cancelled load leaves IsBusy alone, because the newer load that cancelled it owns
            // the flag.
            if (!token.IsCancellationRequested) IsBusy = false;
        }
    }

    [RelayCommand]
    Task OpenArticleAsync(ArticleListItemDto? item)
    {
        if (item is null) return Task.CompletedTask;
        return Shell.Current.GoToAsync($"details?slug={Uri.EscapeDataString(item.Slug)}");
    }

    [RelayCommand]
    void ToggleLanguage()
    {
        // Any language other than "en" switches to "en".
        _loc.SetCulture(_loc.CurrentCulture == "en" ? "pt" : "en");
    }
}
