/*
 * Defines a login provider with a display name and three handlers shaped like WPF navigation and
 * load events. The Navigating argument lets a handler cancel a navigation.
 */
using System.Windows;
using System.Windows.Navigation;

namespace Service.Garsatra.Interfaces
{
    public interface ILoginService
    {
        string ServiceName { get; }

        void Navigated(object sender, NavigationEventArgs e);

        void Navigating(object sender, NavigatingCancelEventArgs e);

        void Loaded(object sender, RoutedEventArgs e);
    }
}
