/*
 * Builds relative /api/articles URLs, escapes the culture and slug values, and reads JSON replies
 * through the injected HttpClient, so that client's base address must already point at the server.
 */
using DraneRia.Shared.Dtos;
using DraneRia.Shared.Enums;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

namespace MAUIQuaneMex.Services;

public class ArticleApiClient : IArticleApiClient
{
    HttpClient _http;
    public ArticleApiClient(HttpClient http) { _http = http; }
    public async Task<IReadOnlyList<ArticleListItemDto>> GetAsync(string culture, ArticleCategory? category, CancellationToken ct = default)
    {
        var url = $"/api/articles?culture={Uri.EscapeDataString(culture)}";
        // The enum is formatted by its default ToString, so the query carries the member name, not
        // its number.
        if (category.HasValue) url += $"&category={category.Value}";
        // A JSON null body becomes an empty list, so callers never receive null here.
        return await _http.GetFromJsonAsync<List<ArticleListItemDto>>(url, ct) ?? new();
    }

    public async Task<IReadOnlyList<ArticleListItemDto>> GetLatestAsync(string culture, CancellationToken ct = default)
        => await _http.GetFromJsonAsync<List<ArticleListItemDto>>($"/api/articles/latest?culture={Uri.EscapeDataString(culture)}", ct) ?? new();

    public async Task<ArticleDetailsDto?> GetBySlugAsync(string slug, CancellationToken ct = default)
    {
        try
        {
            return await _http.GetFromJsonAsync<ArticleDetailsDto?>($"/api/articles/{Uri.EscapeDataString(slug)}", ct);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            // Only a 404 maps to null; other HTTP failures still throw to the caller.
            return null;
        }
    }
}
