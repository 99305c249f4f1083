using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DraneRia.Shared.Dtos;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using MAUIQuaneMex.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MAUIQuaneMex.ViewModels;

[QueryProperty(nameof(Slug), "slug")]
public partial class ArticleDetailsViewModel : ObservableObject
{
    IArticleApiClient          _api;
    ILocalizationService _localization;
    /// <summary>
    /// Holds the article content as received. ReadingTime reads it, but because it is a plain
    /// field, assigning it raises no change notification by itself.
    /// </summary>
    string                     _rawContent = string.Empty;

    [ObservableProperty]
    string  slug;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(MetadataLine))]
    string  title = string.Empty;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(MetadataLine))]
    DateTime publishedDate;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(MetadataLine))]
    string  category = string.Empty;

    [ObservableProperty]
    string  contentHtml = string.Empty;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasThumbnail)), NotifyPropertyChangedFor(nameof(HasNoThumbnail))]
    string thumbnailUrl;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsContentVisible))]
    bool isBusy;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsContentVisible))]
    bool notFound;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsHeroExpanded))]
    bool isHeroCollapsed;

    [ObservableProperty]
    double readingProgress;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(BookmarkIcon)), NotifyPropertyChangedFor(nameof(BookmarkBgColor))]
    bool isBookmarked;

    public string BackLabel => _localization["BackToArticles"];
    public string ArticleNotFoundLabel => _localization["ArticleNotFound"]; 
    public bool HasThumbnail    => !string.IsNullOrEmpty(thumbnailUrl);
    public bool HasNoThumbnail  =>  string.IsNullOrEmpty(thumbnailUrl);
    /// <summary>
    /// Content shows only when loading has finished and an article was found, so a failed or empty
    /// fetch never reveals stale fields.
    /// </summary>
    public bool IsContentVisible => !isBusy && !notFound;
    public bool IsHeroExpanded  => !isHeroCollapsed;
    public string BookmarkIcon => isBookmarked ? "♥" : "♡";
    public Color  BookmarkBgColor => isBookmarked ? Color.FromArgb("#CAF2C9") : Color.FromArgb("#1e2d3d");

    public string ReadingTime
    {
        get
        {
            if (string.IsNullOrEmpty(_rawContent)) return string.Empty;
            // Tags are replaced with a space rather than removed, so "<p>one</p><p>two</p>" counts
            // as two words instead of merging into "onetwo".
            var plain = Regex.Replace(_rawContent, "<[^>]+>", " ");
            // A null separator splits on any white space, line breaks and tabs included.
            var words = plain.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Length;
            // The estimate assumes 238 words per minute, rounded, with a floor of one minute. For
            // example, 500 words gives 2.1, which becomes 2 min, and 100 words gives 0.42, which
            // rounds to 0 and is raised to 1.
            var minutes = Math.Max(1, (int)Math.Round(words / 238.0));
            return $"{minutes} min read";
        }
    }

    /// <summary>
    /// Stays empty while category is empty, so nothing shows before an article loads. The date part
    /// renders as a short month name, a two-digit day and a four-digit year.
    /// </summary>
    public string MetadataLine =>
        string.IsNullOrEmpty(category) ? string.Empty
        : $"{category}  •  {ReadingTime}  •  {publishedDate:MMM dd, yyyy}";

    public ArticleDetailsViewModel(IArticleApiClient api, ILocalizationService loc)
    {
        _api = api;
        _localization = loc;
    }

    [RelayCommand]
    Task GoBackAsync() => Shell.Current.GoToAsync("..");

    [RelayCommand]
    async Task ShareAsync()
    {
        // Without a slug there is no address to build, so sharing is skipped.
        if (string.IsNullOrEmpty(slug)) return;
        await Share.Default.RequestAsync(new ShareTextRequest
        {
            Title = title,
            Text  = $"{title}\nhttps://blog.example/articles/{slug}"
        });
    }

    [RelayCommand]
    void ToggleBookmark() => IsBookmarked = !IsBookmarked;

    /// <summary>
    /// Generated hook that runs whenever Slug is set, including through the query attribute. A
    /// blank or whitespace value returns early and leaves the previous article's state in place.
    /// </summary>
    async partial void OnSlugChanged(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) return;

        IsBusy   = true;
        // Cleared first so that a not-found result from an earlier slug does not hide the new
        // article.
        NotFound = false;

        try
        {
            var dto = await _api.GetBySlugAsync(value);
            if (dto is null) { NotFound = true; return; }

            Title         = dto.Title;
            PublishedDate = dto.PublishedDate;
            Category      = dto.Category;
            ThumbnailUrl  = dto.ThumbnailUrl;
            _rawContent   = dto.Content;
            // ReadingTime and MetadataLine both depend on _rawContent, which raises no
            // notification. When Category was assigned above, MetadataLine was refreshed while the
            // old content was still in place, so both are raised again here.
            OnPropertyChanged(nameof(ReadingTime));
            OnPropertyChanged(nameof(MetadataLine));
            ContentHtml   = BuildHtml(dto.Content);
        }
        // An async void method must not let a failure escape; an unreachable server shows the not-found text.
        catch (Exception) { NotFound = true; }
        finally { IsBusy = false; }
    }

    static string BuildHtml(string content) => $@"<!DOCTYPE html>
<html>
<head>
  <meta charset=""utf-8"" />
  <meta name=""viewport"" content=""width=device-width,initial-scale=1,maximum-scale=1"" />
  <style>
    * {{ box-sizing: border-box; margin: 0; padding: 0; }}

    body {{
      font-family: -apple-system, 'Segoe UI', Roboto, 'Helvetica Neue', sans-serif;
      background: #0f1923;
      color: #cbd5e1;
      font-size: 18px;
      line-height: 1.75;
      padding: 24px 24px 100px;
      max-width: 700px;
      margin: 0 auto;
    }}

    h1, h2, h3, h4, h5, h6 {{
      color: #f1f5f9;
      font-weight: 700;
      line-height: 1.3;
      margin: 2.25rem 0 .75rem;
    }}
    h1 {{ font-size: 2em; }}
    h2 {{ font-size: 1.45em; padding-bottom: .4em; border-bottom: 1px solid #1e2d3d; }}
    h3 {{ font-size: 1.2em; color: #93c5fd; }}
    h4 {{ font-size: 1em; color: #94a3b8; text-transform: uppercase; letter-spacing: .05em; }}

    p      {{ margin-bottom: 1.5rem; }}
    strong {{ color: #f1f5f9; font-weight: 600; }}
    a      {{ color: #60a5fa; text-decoration: none; }}
    ul, ol {{ margin: 0 0 1.5rem 1.5rem; }}
    li     {{ margin-bottom: .5rem; }}
    hr     {{ border: none; border-top: 1px solid #1e2d3d; margin: 2.5rem 0; }}

    blockquote {{
      border-left: 3px solid #3071F2;
      margin: 2rem 0;
      padding: 1rem 1.25rem;
      background: #1a2433;
      border-radius: 0 8px 8px 0;
      color: #94a3b8;
      font-style: italic;
      font-size: 1.05em;
    }}

    code {{
      font-family: 'Consolas', 'SF Mono', monospace;
      background: #1e2d3d;
      color: #7dd3fc;
      padding: 2px 6px;
      border-radius: 4px;
      font-size: .875em;
    }}

    pre {{
      font-family: 'Consolas', 'SF Mono', monospace;
      background: #131f2e;
      border: 1px solid #1e2d3d;
      border-left: 3px solid #3071F2;
      border-radius: 0 8px 8px 0;
      padding: 20px;
      overflow-x: auto;
      margin: 2rem 0;
      font-size: .875em;
      line-height: 1.65;
      color: #e2e8f0;
    }}
    pre code {{ background: transparent; padding: 0; color: inherit; font-size: inherit; border-radius: 0; }}

    img {{ max-width: 100%; height: auto; border-radius: 10px; margin: 1.5rem 0; display: block; }}

    table {{ border-collapse: collapse; width: 100%; margin: 2rem 0; font-size: .9em; }}
    th {{ background: #1a2433; color: #60a5fa; padding: 10px 14px; text-align: left; font-weight: 600; border-bottom: 1px solid #2a3a4a; }}
    td {{ padding: 10px 14px; border-bottom: 1px solid #1e2d3d; color: #cbd5e1; }}
    tr:last-child td {{ border-bottom: none; }}
  </style>
</head>
<body>
{content}
<script>
(function(){{
  var last=-1,timer=null;
  function report(){{
    var el=document.documentElement;
    var h=el.scrollHeight-el.clientHeight;
    if(h<=0)return;
    var p=Math.round(el.scrollTop/h*100);
    if(p===last)return;
    last=p;
    window.location.href='app://s/'+p;
  }}
  document.addEventListener('scroll',function(){{
    if(timer)clearTimeout(timer);
    timer=setTimeout(report,150);
  }},{{passive:true}});
}})();
</script>
</body>
</html>";
}
