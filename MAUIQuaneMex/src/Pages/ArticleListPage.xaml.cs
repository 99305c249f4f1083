/*
 * Shows the article list, loading it only on first appearance, and opens a mail link when tapped.
 */
using MAUIQuaneMex.ViewModels;
using Microsoft.Maui.ApplicationModel;

namespace MAUIQuaneMex.Pages;

public partial class ArticleListPage : ContentPage
{
    private readonly ArticleListViewModel _vm;

    public ArticleListPage(ArticleListViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Skipping the load when articles already exist stops the list from reloading each time
        // the page reappears.
        if (_vm.Articles.Count == 0)
            _vm.LoadCommand.Execute(null);

    }

    private async void OnEmailTapped(object sender, TappedEventArgs e)
    {
        await Launcher.OpenAsync("mailto:contact@author.example");
    }
}
