using System.Configuration;
using System.Windows;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Modules.UvVis;
using Prism.Regions;
using Unity;

namespace Pegasus.Client
{
    /// <summary>
    /// Starts the UV-Vis measure screen; with an experiment id as the first argument it reopens
    /// that past run.
    /// </summary>
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Extensions.UiDispatcher = Dispatcher;
            var bootstrapper = new Bootstrapper(ConfigurationManager.AppSettings["DataFolder"], ConfigurationManager.AppSettings["ReportFolder"]);
            var viewModel = bootstrapper.Container.Resolve<UvVisMeasureViewModel>();

            var navigationContext = new NavigationContext();
            if (e.Args.Length > 0)
            {
                navigationContext.Parameters.Add("ExperimentId", e.Args[0]);
            }

            viewModel.OnNavigatedTo(navigationContext);
            var window = new MainWindow { DataContext = viewModel };

            // Leaving the screen: asked first, then reset once the window is gone.
            window.Closing += (sender, args) => viewModel.ConfirmNavigationRequest(navigationContext, canLeave => args.Cancel = !canLeave);
            window.Closed += (sender, args) => viewModel.OnNavigatedFrom(navigationContext);
            window.Show();
        }
    }
}
