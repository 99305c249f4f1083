/*
 * Looks up UI strings in an embedded resource table for one chosen culture. It stores that choice
 * in app preferences under "culture" and raises CultureChanged so listeners can reload their text.
 */
using System;
using System.Globalization;
using System.Resources;
using DraneRia.Shared.Enums;
using Microsoft.Maui.Storage;

namespace MAUIQuaneMex.Services;

public class LocalizationService : ILocalizationService
{
    private static readonly ResourceManager _rm =
        new("MAUIQuaneMex.Resources.Strings.AppStrings", typeof(LocalizationService).Assembly);

    private CultureInfo _culture;

    public LocalizationService()
    {
        var saved = Preferences.Get("culture", "en");
        _culture = new CultureInfo(saved);
        CultureInfo.CurrentCulture = _culture;
        CultureInfo.CurrentUICulture = _culture;
    }

    public string CurrentCulture => _culture.TwoLetterISOLanguageName;

    /// <summary>
    /// A missing translation returns the key itself, so the UI shows the raw key instead of null.
    /// </summary>
    public string this[string key] => _rm.GetString(key, _culture) ?? key;

    public string GetCategory(ArticleCategory category) =>
        this[$"Category_{category}"];

    public void SetCulture(string culture)
    {
        // Because the comparison uses the two-letter name, asking for the current language does
        // nothing and raises no event.
        if (_culture.TwoLetterISOLanguageName == culture) return;
        _culture = new CultureInfo(culture);
        CultureInfo.CurrentCulture = _culture;
        CultureInfo.CurrentUICulture = _culture;
        Preferences.Set("culture", culture);

        CultureChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler? CultureChanged;
}
