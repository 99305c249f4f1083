/*
 * Carries the details record's fields minus Content, for listing articles.
 */
namespace DraneRia.Shared.Dtos;

public record ArticleListItemDto(
    int Id,
    string Title,
    string Slug,
    string Summary,
    DateTime PublishedDate,
    string Culture,
    string Category,
    string? ThumbnailUrl
);
