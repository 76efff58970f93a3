/*
 * Reopens a stored experiment when the screen is navigated to with an "ExperimentId" parameter.
 * The base first puts the Print command on the header. Then the experiment's measurements are
 * fetched from the data engine into MeasurementTOs, and the subclass turns them into table rows.
 * Finally the view model gets the whole list so it can rebuild its history state.
 */
using System;
using System.Collections.Generic;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// Reopens the past run named by the navigation's "ExperimentId".
    /// </summary>
    public abstract class AppHistoryProcessorBase<TData, TVM> : AppProcessorBase<TData, TVM>
        where TData : UvVisSpectralData
        where TVM : ViewModelBase<TData>
    {
        #region Constructors

        protected AppHistoryProcessorBase(
            IMeasureEngineClient measureEngineClient,
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IDialogService dialogService,
            IDataEngineClient dataEngineClient,
            ISignatureEngineClient signatureEngineClient)
            : base(measureEngineClient, regionManager, eventAggregator, dialogService, dataEngineClient, signatureEngineClient)
        {
        }

        #endregion

        #region IApplicationProcessor

        /// <summary>
        /// Loads the run, fills the rows and hands the measurements to the view model.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Replaces the list object rather than filling the old one. The parameter's text must
            // parse as a Guid, since Guid.Parse throws on anything else.
            MeasurementTOs = DataEngineClient.GetExperimentMeasurements(Guid.Parse(navigationContext.Parameters["ExperimentId"].ToString()));

            // GetSpectralDataList takes no argument, so the subclass reads the MeasurementTOs set
            // just above. Its rows are appended to whatever the list already holds.
            foreach (var row in GetSpectralDataList())
            {
                ViewModel.SpectralDataList.Add(row);
            }

            // Runs after the rows are in place, so the view model can select or chart them.
            ViewModel.UpdateExperimentWithHistoryData(MeasurementTOs);
        }

        protected abstract List<TData> GetSpectralDataList();

        #endregion
    }
}
