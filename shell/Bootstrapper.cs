using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Microsoft.Extensions.Logging;
using Pegasus.Client.Core.CommonUI.Report;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Modules.AppBase;
using Pegasus.Client.Modules.UvVis;
using Pegasus.Stubs.Servers;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Unity;

namespace Pegasus.Client
{
    /// <summary>
    /// Registers the client's parts in the container and sets the service locator. It holds no WPF
    /// type, so it runs under Mono as well.
    /// </summary>
    public class Bootstrapper
    {
        public Bootstrapper(string dataFolder, string reportFolder)
        {
            var loggerFactory = LoggerFactory.Create(i => i.AddConsole());
            var dataStore = new JsvDataStore(dataFolder);

            Container.RegisterInstance(loggerFactory);
            Container.RegisterSingleton<IEventAggregator, EventAggregator>();
            Container.RegisterSingleton<IRegionManager, RegionManager>();
            Container.RegisterSingleton<IDialogService, DialogService>();
            Container.RegisterInstance(dataStore);
            Container.RegisterInstance<IDataEngineClient>(dataStore);
            Container.RegisterSingleton<IMeasureEngineClient, InstrumentStandIn>();
            Container.RegisterSingleton<ISignatureEngineClient, SignatureEngineStandIn>();
            Container.RegisterInstance<IReportTemplate>("UVVis", new TextReportTemplate(reportFolder, loggerFactory));
            Container.RegisterType<IApplicationProcessor, UVVisMeasureProcessor>("UVVisMeasure");
            Container.RegisterType<IApplicationProcessor, UVVisHistoryProcessor>("UVVisHistory");
            Container.RegisterSingleton<UvVisMeasureViewModel>();
            // DialogService resolves this entry as object under the dialog's name and casts it to
            // FrameworkElement; each resolve builds a new view.
            Container.RegisterFactory<object>(EndExperimentDialogViewModel.DialogName, c => new EndExperimentDialogView());

            var serviceLocator = new UnityServiceLocator(Container);
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        /// <summary>
        /// Initialised before the constructor body runs, so the registrations above already have a
        /// container to go into.
        /// </summary>
        public IUnityContainer Container { get; } = new UnityContainer();

        /// <summary>
        /// Lets the service locator resolve from the container.
        /// </summary>
        private class UnityServiceLocator : ServiceLocatorImplBase
        {
            private readonly IUnityContainer _container;

            public UnityServiceLocator(IUnityContainer container)
            {
                _container = container;
            }

            protected override object DoGetInstance(Type serviceType, string key) => _container.Resolve(serviceType, key);

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => _container.ResolveAll(serviceType);
        }
    }
}
