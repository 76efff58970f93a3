/*
 * Runs a live experiment. On navigation it puts Blank, Measure and End on the header and
 * subscribes to the measurement event. A command sets the view model's status to Blanking or
 * Measuring before the subclass sends the request. Each finished measurement arrives through the
 * event and is appended to MeasurementTOs and the rows, and then the view model sets the status
 * back to Idle and charts it. Ending asks through a dialog and, on OK, tells the engine and
 * empties the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Contracts.MeasureEngine;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// Drives a running experiment: the header's Blank, Measure and End commands, and the
    /// measurements the instrument sends back.
    /// </summary>
    public abstract class AppMeasureProcessorBase<TData, TVM> : AppProcessorBase<TData, TVM>
        where TData : UvVisSpectralData
        where TVM : ViewModelBase<TData>
    {
        #region Constructors

        protected AppMeasureProcessorBase(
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
        /// Sets the header commands and listens for finished measurements.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Blanking is allowed only when Idle. The status setter re-raises CanExecuteChanged,
            // so the button greys out while any request runs.
            HeaderViewModel.BlankCommand = new DelegateCommand(
                () => Send(InstrumentMeasureStatus.Blanking, SendBlankMeasureCommand),
                () => ViewModel.InstrumentMeasureStatus == InstrumentMeasureStatus.Idle);
            // Measure also needs a blank among MeasurementTOs.
            HeaderViewModel.MeasureCommand = new DelegateCommand(() => Send(InstrumentMeasureStatus.Measuring, SendSampleMeasureCommand), CanMeasureSampleExecute);
            HeaderViewModel.EndExperimentCommand = new DelegateCommand(EndExperiment);

            // With Prism's default thread option the handler runs on the publishing thread, so the
            // handler moves its row adds onto the UI thread.
            EventAggregator.GetEvent<SampleMeasurementProgressEvent>().Subscribe(HandleSampleMeasurementProgressEvent);
        }

        /// <summary>
        /// Returning false means nothing was sent; Send then puts the status back to Idle.
        /// </summary>
        public abstract bool SendBlankMeasureCommand();

        public abstract bool SendSampleMeasureCommand();

        /// <summary>
        /// A sample needs an idle instrument and a blank in this experiment.
        /// </summary>
        public virtual bool CanMeasureSampleExecute()
        {
            // Types are compared by enum name. For example, with an empty MeasurementTOs this is
            // false until a blank's event has been handled.
            return ViewModel.InstrumentMeasureStatus == InstrumentMeasureStatus.Idle
                && MeasurementTOs.Any(i => i.MeasurementType == MeasurementType.Blank.ToString());
        }

        /// <summary>
        /// The parameters of the end-experiment dialog.
        /// </summary>
        public virtual DialogParameters CreateParametersForEndExperiment()
        {
            var dialogParameters = new DialogParameters();
            // Only the name is passed. The dialog also reads "WavelengthList", which an override
            // can add.
            dialogParameters.Add("ExperimentName", HeaderViewModel.ExperimentName);

            return dialogParameters;
        }

        /// <summary>
        /// Empties the screen for the next experiment.
        /// </summary>
        public virtual void CleanUp()
        {
            // With no blank left, CanMeasureSampleExecute answers false until a new blank arrives.
            MeasurementTOs.Clear();
            ViewModel.SpectralDataList.Clear();
            ViewModel.ChartViewModel.SelectedSpectralRowIds.Clear();
            // With no ids selected, this empties the chart's series.
            ViewModel.ChartViewModel.PopulateSeries();
            // Matches the handler's formula with zero samples.
            HeaderViewModel.NextSampleName = "Sample 1";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the finished measurement and its rows, then updates the view model.
        /// </summary>
        protected virtual void HandleSampleMeasurementProgressEvent(ISampleMeasurementProgressEvent progressEvent)
        {
            var measurementTo = progressEvent.Measurement;
            var isBlank = measurementTo.MeasurementType == MeasurementType.Blank.ToString();

            // Added before the rows are built and counted, so both include this measurement.
            MeasurementTOs.Add(measurementTo);

            // Invoke is synchronous, so the rows are in SpectralDataList before PopulateSeries
            // below looks for the measurement's Id.
            Extensions.RunOnUI(() =>
            {
                foreach (var row in GetSpectralDataList(measurementTo))
                {
                    ViewModel.SpectralDataList.Add(row);
                }

                // Example: after one blank and two samples the count is 2, giving "Sample 3".
                // Blanks do not move the number.
                HeaderViewModel.NextSampleName = $"Sample {MeasurementTOs.Count(i => i.MeasurementType == MeasurementType.Sample.ToString()) + 1}";
            });

            // Sets the status to Idle and selects measurementTo.Id in the chart. Rows meant to be
            // drawn must carry that Id.
            ViewModel.UpdateExperimentWithMeasurementData(measurementTo, isBlank);
        }

        protected abstract List<TData> GetSpectralDataList(MeasurementTO measurementTo);

        private void Send(InstrumentMeasureStatus status, Func<bool> send)
        {
            // Set before sending so both commands are disabled during the request.
            ViewModel.InstrumentMeasureStatus = status;

            // On true the status stays until the measurement's event sets it to Idle.
            if (!send())
            {
                ViewModel.InstrumentMeasureStatus = InstrumentMeasureStatus.Idle;
            }
        }

        /// <summary>
        /// Asks in the end-experiment dialog; on OK the instrument starts a new experiment and the
        /// screen is emptied.
        /// </summary>
        private void EndExperiment()
        {
            DialogService.ShowDialog(EndExperimentDialogViewModel.DialogName, CreateParametersForEndExperiment(), result =>
            {
                // Cancel or any other result leaves the experiment and the screen as they are.
                if (result.Result == ButtonResult.OK)
                {
                    MeasureEngineClient.EndExperiment();
                    CleanUp();
                }
            });
        }

        #endregion
    }
}
