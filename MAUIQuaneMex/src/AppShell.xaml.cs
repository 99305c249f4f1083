/*
 * Builds the app's shell and registers the details route that article navigation relies on.
 */
using MAUIQuaneMex.Pages;

namespace MAUIQuaneMex;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        // ArticleListViewModel navigates to "details?slug=…".
        Routing.RegisterRoute("details", typeof(ArticleDetailsPage));
    }
}
