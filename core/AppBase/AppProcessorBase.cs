/*
 * Shared base of the measure and history processors. The constructor keeps the engine clients and
 * creates a logger through the service locator. The view model is attached by SetViewModel, which
 * must come before OnNavigatedTo, because ViewModel and HeaderViewModel read through it;
 * ViewModelBase.OnNavigatedTo calls them in that order.
 */
using System.Collections.Generic;
using CommonServiceLocator;
using Microsoft.Extensions.Logging;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// What the measure and history processors share: the engine clients, the view model they are
    /// joined to, the measurements and the Print command.
    /// </summary>
    public abstract class AppProcessorBase<TData, TVM> : IApplicationProcessor
        where TData : UvVisSpectralData
        where TVM : ViewModelBase<TData>
    {
        #region Constructors

        protected AppProcessorBase(
            IMeasureEngineClient measureEngineClient,
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IDialogService dialogService,
            IDataEngineClient dataEngineClient,
            ISignatureEngineClient signatureEngineClient)
        {
            MeasureEngineClient = measureEngineClient;
            EventAggregator = eventAggregator;
            DialogService = dialogService;
            DataEngineClient = dataEngineClient;
            // GetType() gives the concrete subclass, so the logger category is its name, not this
            // base's.
            Logger = ServiceLocator.Current.GetInstance<ILoggerFactory>().CreateLogger(GetType().Name);
        }

        #endregion

        #region Properties

        protected IMeasureEngineClient MeasureEngineClient { get; }

        protected IEventAggregator EventAggregator { get; }

        protected IDialogService DialogService { get; }

        protected IDataEngineClient DataEngineClient { get; }

        protected ILogger Logger { get; }

        /// <summary>
        /// Starts empty. The history processor replaces it on navigation; the measure processor
        /// appends to it.
        /// </summary>
        public List<MeasurementTO> MeasurementTOs { get; protected set; } = new List<MeasurementTO>();

        protected TVM ConcreteViewModel { get; private set; }

        /// <summary>
        /// Typed as the base so shared code can use the view model without knowing TVM.
        /// </summary>
        protected ViewModelBase<TData> ViewModel => ConcreteViewModel;

        protected HeaderViewModel HeaderViewModel => ViewModel.HeaderViewModel;

        #endregion

        #region IApplicationProcessor

        public void SetViewModel(object viewModel)
        {
            // A view model of another type throws InvalidCastException here.
            ConcreteViewModel = (TVM)viewModel;
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A new command each navigation, calling the subclass's PrintData.
            HeaderViewModel.PrintCommand = new DelegateCommand(PrintData);
        }

        public abstract void PrintData();

        #endregion
    }
}
