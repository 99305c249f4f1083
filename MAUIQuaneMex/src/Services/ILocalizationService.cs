using DraneRia.Shared.Enums;

namespace MAUIQuaneMex.Services;

public interface ILocalizationService
{
    string this[string key] { get; }
    string CurrentCulture { get; }
    void SetCulture(string culture);
    /// <summary>
    /// Name follows CurrentCulture, so re-read after CultureChanged.
    /// </summary>
    string GetCategory(ArticleCategory category); // retorna o nome da categoria no idioma atual
    event EventHandler CultureChanged;            // avisa a UI se precisar
}
