// Stand-in for Prism's region navigation types (Prism is not served here): the client's files
// hand the region manager on and receive navigation calls with parameters.
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    public interface IRegionManager
    {
    }

    public class RegionManager : IRegionManager
    {
    }

    public class NavigationParameters : Dictionary<string, object>
    {
    }

    /// <summary>
    /// What a navigation hands to its target: the parameters it was started with.
    /// </summary>
    public class NavigationContext
    {
        public NavigationParameters Parameters { get; } = new NavigationParameters();
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IConfirmNavigationRequest : INavigationAware
    {
        /// <summary>
        /// Asked before leaving; the callback gets true to let the navigation go on.
        /// </summary>
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }
}
