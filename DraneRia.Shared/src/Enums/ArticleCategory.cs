/*
 * Lists article categories with English labels in Display attributes; the extension reads a
 * category's label by reflection, falling back to its enum name.
 */
namespace DraneRia.Shared.Enums;

using System.ComponentModel.DataAnnotations;
using System.Reflection;

public enum ArticleCategory
{
    [Display(Name = "Information Technology")]
    TecnologiaDaInformacao,

    [Display(Name = "Artificial Intelligence")]
    InteligenciaArtificial,

    [Display(Name = "Software Architecture")]
    ArquiteturaDeSoftware,

    [Display(Name = "Algorithms")]
    Algoritmos,

    [Display(Name = "Politics")]
    Politica,

    [Display(Name = "Statistics")]
    Estatistica,

    [Display(Name = "Games")]
    Jogos,

    [Display(Name = "Movies")]
    Filmes,

    [Display(Name = "Life in General")]
    VidaEmGeral,
}

public static class ArticleCategoryExtensions
{
    public static string DisplayName(this ArticleCategory category)
    {
        // An undefined value like (ArticleCategory)42 becomes "42", matches no member, and so
        // returns "42".
        var member = typeof(ArticleCategory).GetMember(category.ToString()).FirstOrDefault();
        // For example, Algoritmos returns Algorithms.
        return member?.GetCustomAttribute<DisplayAttribute>()?.Name ?? category.ToString();
    }
}
