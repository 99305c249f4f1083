/*
 * Shows the article list bound to the injected view model, loads it when the page appears, and
 * opens the mail client when the email element is tapped.
 */
using MAUIQuaneMex.ViewModels;

namespace MAUIQuaneMex.Pages;

public partial class ArticleListPageWin : ContentPage
{
    private readonly ArticleListViewModel _vm;

    public ArticleListPageWin(ArticleListViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Only loads while the list is empty, so returning to the page keeps the articles already
        // loaded.
        if (_vm.Articles.Count == 0)
            _vm.LoadCommand.Execute(null);
    }

    private async void OnEmailTapped(object sender, TappedEventArgs e)
    {
        await Launcher.OpenAsync("mailto:contact@lumenforge.example");
    }
}
