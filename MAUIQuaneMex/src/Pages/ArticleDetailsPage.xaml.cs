using MAUIQuaneMex.ViewModels;

namespace MAUIQuaneMex.Pages;

public partial class ArticleDetailsPage : ContentPage
{
    private readonly ArticleDetailsViewModel _vm;
    /// <summary>
    /// Holds the target of the last animation rather than the live height, so the next animation
    /// starts from where the previous one was heading.
    /// </summary>
    private double _currentHeroHeight = 280;
    private bool _heroCollapsed = false;

    public ArticleDetailsPage(ArticleDetailsViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        _vm.PropertyChanged += OnVmPropertyChanged;
    }

    private void OnVmPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(_vm.ContentHtml))
            return;

        // Wait until content is actually loaded and non-empty
        if (string.IsNullOrEmpty(_vm.ContentHtml))
            return;

        // Load content only once ContentHtml is ready
        webView.Source = new HtmlWebViewSource { Html = _vm.ContentHtml };

        // Stop any hero animation from the previous navigation
        heroGrid.AbortAnimation("hero");

        // Reset hero to full expanded state
        heroGrid.HeightRequest = 280;
        _currentHeroHeight     = 280;
        _heroCollapsed         = false;
        _vm.IsHeroCollapsed    = false;

        // Reset reading progress — user is landing at the top of a new article
        _vm.ReadingProgress    = 0;
    }

    private void OnWebViewNavigating(object? sender, WebNavigatingEventArgs e)
    {
        if (!e.Url.StartsWith("app://s/"))
            return;

        // Cancelling keeps the web view on the article, so these URLs serve only as a message
        // channel.
        e.Cancel = true;

        if (!double.TryParse(e.Url["app://s/".Length..], out double pct))
            return;

        _vm.ReadingProgress = pct / 100.0;
        AnimateHeroCollapse(pct / 100.0);
    }

    private void AnimateHeroCollapse(double progress)
    {
        const double collapseThresholdRatio = 0.07;

        bool shouldCollapse = progress > collapseThresholdRatio;

        // Animates only when the state flips. Progress values of 0.05 and then 0.06 leave the hero
        // expanded, and a later 0.08 starts the collapse.
        if (shouldCollapse == _heroCollapsed)
            return;

        _heroCollapsed = shouldCollapse;

        double from = _currentHeroHeight;
        double to = shouldCollapse ? 120 : 280;
        _currentHeroHeight = to;

        var animation = new Animation(
            v => heroGrid.HeightRequest = v,
            from,
            to,
            finished: null);

        // The name "hero" lets the reset in OnVmPropertyChanged abort this animation.
        animation.Commit(
            heroGrid,
            "hero",
            length: 200,
            easing: Easing.CubicOut);

        _vm.IsHeroCollapsed = shouldCollapse;
    }
}
