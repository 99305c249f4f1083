/*
 * Declares the article fetching calls: lists by culture with an optional category, the latest list
 * by culture, and one article's details by slug, which may be null.
 */
using DraneRia.Shared.Dtos;
using DraneRia.Shared.Enums;

namespace MAUIQuaneMex.Services;

public interface IArticleApiClient
{
    Task<IReadOnlyList<ArticleListItemDto>> GetAsync(string culture, ArticleCategory? category, CancellationToken ct = default);
    Task<IReadOnlyList<ArticleListItemDto>> GetLatestAsync(string culture, CancellationToken ct = default);
    Task<ArticleDetailsDto?> GetBySlugAsync(string slug, CancellationToken ct = default);
}
