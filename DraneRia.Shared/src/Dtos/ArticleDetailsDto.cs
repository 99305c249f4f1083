/*
 * Carries one article's full data, including Content, with category and culture as strings.
 */
namespace DraneRia.Shared.Dtos;

using DraneRia.Shared.Enums;

public record ArticleDetailsDto(
    int Id,
    string Title,
    string Slug,
    string Summary,
    string Content,
    DateTime PublishedDate,
    string Culture,
    string Category,
    string? ThumbnailUrl
);
