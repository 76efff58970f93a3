/*
 * Base view model of an application's measure screen. On Prism navigation it gets a processor from
 * the service locator under ApplicationType plus "History" or "Measure". It attaches itself and
 * forwards the navigation, and the processor then drives the header and the rows. It owns the row
 * collection, which the chart reads live, and the instrument status, whose setter re-evaluates
 * Blank and Measure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommonServiceLocator;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// The view model of an application's measure screen, driven by its processor.
    /// </summary>
    public abstract class ViewModelBase<T> : BindableBase, IConfirmNavigationRequest where T : UvVisSpectralData
    {
        #region Fields

        private InstrumentMeasureStatus _instrumentMeasureStatus;

        #endregion

        #region Constructors

        protected ViewModelBase(
            IMeasureEngineClient measureEngineClient,
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IDialogService dialogService,
            IDataEngineClient dataEngineClient)
        {
            DataEngineClient = dataEngineClient;
            // The chart keeps this same collection instance, filled earlier by the property
            // initializer, so rows added later are seen by PopulateSeries.
            ChartViewModel = new ChartViewModel(SpectralDataList);
        }

        #endregion

        #region Properties

        public string ApplicationMajorType { get; protected set; }

        public string ApplicationType { get; protected set; }

        public HeaderViewModel HeaderViewModel { get; } = new HeaderViewModel();

        public ChartViewModel ChartViewModel { get; }

        public ObservableCollection<T> SpectralDataList { get; } = new ObservableCollection<T>();

        public InstrumentMeasureStatus InstrumentMeasureStatus
        {
            get => _instrumentMeasureStatus;
            set
            {
                // The value is stored before the commands re-query it, so their can-execute checks
                // read the new status.
                SetProperty(ref _instrumentMeasureStatus, value);
                HeaderViewModel.BlankCommand?.RaiseCanExecuteChanged();
                HeaderViewModel.MeasureCommand?.RaiseCanExecuteChanged();
            }
        }

        public IApplicationProcessor AppProcessor { get; private set; }

        public IDataEngineClient DataEngineClient { get; }

        public abstract int WavelengthStart { get; protected set; }

        public abstract int WavelengthEnd { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called after a finished measurement's rows are added: the chart shows it, over the
        /// others in overlay mode.
        /// </summary>
        public virtual void UpdateExperimentWithMeasurementData(MeasurementTO measurementTo, bool isAfterBlank)
        {
            InstrumentMeasureStatus = InstrumentMeasureStatus.Idle;

            // Example: chart shows {A}, B arrives. Overlay off gives {B}; overlay on gives {A, B}.
            if (!ChartViewModel.IsOverlayMode)
            {
                ChartViewModel.SelectedSpectralRowIds.Clear();
            }

            ChartViewModel.SelectedSpectralRowIds.Add(measurementTo.Id);
            ChartViewModel.PopulateSeries();
        }

        public abstract void UpdateExperimentWithHistoryData(List<MeasurementTO> measurementTos);

        protected abstract void ResetWhenExit();

        #endregion

        #region IConfirmNavigationRequest

        public abstract void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);

        /// <summary>
        /// Joins the processor of the application type: the history one when an "ExperimentId" is
        /// given, else the measure one.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Any "ExperimentId" parameter, whatever its value, picks history mode.
            var mode = navigationContext.Parameters.ContainsKey("ExperimentId") ? "History" : "Measure";

            // ApplicationType must be set by the subclass first, since the key is its text plus
            // the mode. CommonServiceLocator throws ActivationException for an unregistered key.
            AppProcessor = ServiceLocator.Current.GetInstance<IApplicationProcessor>(ApplicationType + mode);
            // The processor reads ViewModel during navigation, so it must be attached before the
            // next call.
            AppProcessor.SetViewModel(this);
            AppProcessor.OnNavigatedTo(navigationContext);
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            ResetWhenExit();
        }

        #endregion
    }
}
