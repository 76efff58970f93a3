/*
 * Drives UV-Vis measuring on top of AppMeasureProcessorBase by sending blank and sample commands
 * to the measure engine. Each command carries the wavelength list, the header's beam location and
 * the configured cuvette pathlength. Sample measuring is allowed only while the wavelength fields
 * pass validation. Progress-event errors are logged instead of thrown, and printing stamps
 * non-blank measurements with the experiment name and the earliest sample time. Cleanup and
 * navigation reset the UV-Vis options and the experiment name to their defaults.
 */
namespace Pegasus.Client.Modules.UvVis
{
    using System.Linq;
    using CommonServiceLocator;
    using Core.Domain;
    using Core.Domain.DataExtraction;
    using Core.CommonUI.Report;
    using Core.Infrastructure;
    using Core.Messaging;
    using Core.Resources.Localization;
    using Core.ViewObjects;
    using AppBase;
    using Microsoft.Extensions.Logging;
    using Prism.Events;
    using Prism.Regions;
    using Prism.Services.Dialogs;
    using System;
    using System.Collections.Generic;
    using Pegasus.Common.Contracts.MeasureEngine;
    using Pegasus.Common.Contracts.Instrument.TransferObjects;

    internal class UVVisMeasureProcessor : AppMeasureProcessorBase<UvVisSpectralData, UvVisMeasureViewModel>
    {
        #region Constructors

        /// <summary>
        /// Every dependency comes from ServiceLocator.Current, so the locator must be configured
        /// first.
        /// </summary>
        public UVVisMeasureProcessor()
            : this(
                ServiceLocator.Current.GetInstance<IMeasureEngineClient>(),
                ServiceLocator.Current.GetInstance<IRegionManager>(),
                ServiceLocator.Current.GetInstance<IEventAggregator>(),
                ServiceLocator.Current.GetInstance<IDialogService>(),
                ServiceLocator.Current.GetInstance<IDataEngineClient>(),
                ServiceLocator.Current.GetInstance<ISignatureEngineClient>())
        {
        }
        public UVVisMeasureProcessor(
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

        public override bool SendBlankMeasureCommand()
        {
            // In overlay mode the chart's current selection and series are left as they are, and
            // otherwise both are cleared and rebuilt before the blank starts.
            if(!ViewModel.ChartViewModel.IsOverlayMode)
            {
                this.ViewModel.ChartViewModel.SelectedSpectralRowIds.Clear();
                this.ViewModel.ChartViewModel.PopulateSeries();
            }

            this.Logger.LogDebug($"{this.ViewModel.ApplicationType} blank command was sent");

            // The pathlength choice is cast to int. The method returns true whatever the engine
            // does, because no result is checked.
            this.MeasureEngineClient.StartUvVisBlankMeasurement(
                this.HeaderViewModel.Location,
                (int)ConfigurationData.PathlengthChoice,
                this.ConcreteViewModel.WavelengthValues);

            return true;
        }

        public override bool CanMeasureSampleExecute()
        {
            // The && chain short-circuits, so the wavelength checks run only after the base
            // conditions pass, and any false disables sample measuring.
            return base.CanMeasureSampleExecute() && ConcreteViewModel.IsWavelengthValid && IsBaselineAndAnalyticalWavelengthValid();
        }

        /// <summary>
        /// A value is validated only when its checkbox is checked, so an invalid analytical
        /// wavelength with its box unchecked still returns true.
        /// </summary>
        private bool IsBaselineAndAnalyticalWavelengthValid()
        {
            //if either of the check box for analytical wavelength or baseline correction is checked, need to include the value into the wavelength list
            if (ConcreteViewModel.IsAnalyticalWavelengthChecked && !ConcreteViewModel.IsAnalyticalWavelengthValid)
            {
                return false;
            }
            if (ConcreteViewModel.IsBaselineCorrectionChecked && !ConcreteViewModel.IsBaselineWavelengthValid)
            {
                return false;
            }

            return true;
        }

        public override bool SendSampleMeasureCommand()
        {
            // DynamicColumns gets only the names of checked columns, in DynamicColumnSource order.
            var uvWavelengthSettings = new UvWavelengthSettings
            {
                AutomatedPathLengthIsChecked = ConcreteViewModel.IsAutoPathlengthChecked,
                UseUVVisAnalyticalWavelength = ConcreteViewModel.IsAnalyticalWavelengthChecked,
                UVVisAnalyticalWavelength = ConcreteViewModel.AnalyticalWavelength,
                BaselineCorrectionIsChecked = ConcreteViewModel.IsBaselineCorrectionChecked,
                BaseLineCorrectionWavelength = ConcreteViewModel.BaseLineCorrectionWavelength,
                BeamPath = this.HeaderViewModel.Location,
                CuvettePathLength = (int)ConfigurationData.PathlengthChoice,
                DynamicColumns = ConcreteViewModel.DynamicColumnSource.Where(i => i.IsChecked).Select(i => i.ColumnName).ToList()
            };
            // WaveLengthList is filled with AddRange rather than assigned, so a new
            // UvWavelengthSettings must already hold a non-null list.
            uvWavelengthSettings.WaveLengthList.AddRange(this.ConcreteViewModel.WavelengthValues);

            this.Logger.LogDebug("Sample measure command was sent.");

            this.MeasureEngineClient.StartUvVisSampleMeasurement(
                this.HeaderViewModel.NextSampleName,
                uvWavelengthSettings);

            return true;
        }

        protected override void HandleSampleMeasurementProgressEvent(ISampleMeasurementProgressEvent progressEvent)
        {
            // Any exception from the base progress handling is logged by its message only and then
            // swallowed, so it does not reach the event's caller.
            try
            {
                base.HandleSampleMeasurementProgressEvent(progressEvent);
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message);
            }
        }

        protected override List<UvVisSpectralData> GetSpectralDataList(MeasurementTO measurementTo)
        {
            // Each measurement produces a list with exactly one item.
            return new List<UvVisSpectralData>() { measurementTo.ToUvVisSpectralData() };
        }

        public override void PrintData()
        {
            // The time of the earliest sample is used; with no sample it is null and the empty
            // check below returns.
            var endTime = ViewModel
                .SpectralDataList
                .OrderBy(m => m.MeasurementTime)
                .FirstOrDefault(m => m.IsSample)
                ?.MeasurementTime;

            // The "g" format uses the current culture's short date and time pattern. When endTime
            // is null, the name ends with a trailing space.
            var experimentName = $"{HeaderViewModel.ExperimentName} {endTime:g}";

            //Only want to print samples
            var measurementTOs = MeasurementTOs
                .Where(i => i.MeasurementType != "Blank")
                .Select(i =>
                {
                    // This mutates the transfer objects themselves, so entries in MeasurementTOs
                    // keep the new experiment name after printing. ToList forces the mutation to
                    // happen here.
                    i.ExperimentName = experimentName;
                    return i;
                })
                .ToList();

            if (measurementTOs.Count <= 0)
            {
                return;
            }
            // Failures while resolving or filling the template are logged and swallowed, so
            // PrintData does not throw from this block.
            try
            {
                var type = measurementTOs.First().AppTypeSearchable;
                var viewReportTemplate = ServiceLocator.Current.GetInstance<IReportTemplate>(type);
                viewReportTemplate.SetAbsorbanceWavelengths(ConcreteViewModel.WavelengthValues.Select(i => (int)i).ToList());
                viewReportTemplate.ViewReportTemplate(measurementTOs);
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message);
            }
        }

        public override DialogParameters CreateParametersForEndExperiment()
        {
            var dialogParameters = base.CreateParametersForEndExperiment();

            // The wavelengths go to the dialog as ints under the key "WavelengthList", truncated
            // the same way as for printing.
            dialogParameters.Add("WavelengthList", ConcreteViewModel.WavelengthValues.Select(i => (int)i).ToList());

            return dialogParameters;
        }

        public override void CleanUp()
        {
            base.CleanUp();

            // Cleanup turns off all three options, empties Wavelengths when it is not null, and
            // restores the defaults 220 and 750 for the two wavelength fields.
            ConcreteViewModel.IsAutoPathlengthChecked = false;
            ConcreteViewModel.IsAnalyticalWavelengthChecked = false;
            ConcreteViewModel.IsBaselineCorrectionChecked = false;
            ConcreteViewModel.Wavelengths?.Clear();
            ConcreteViewModel.AnalyticalWavelength = 220;
            ConcreteViewModel.BaseLineCorrectionWavelength = 750;
            HeaderViewModel.ExperimentName = Strings.DefaultUVVisExperimentName;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // The experiment name is reset after the base navigation handling, each time this view
            // is navigated to.
            HeaderViewModel.ExperimentName = Strings.DefaultUVVisExperimentName;

            // Create column list and add it to ViewModel.
            var columns = DomainHelper.GetUvVisDynamicColumns();

            // When the helper returns null, DynamicColumnSource keeps its previous collection.
            // Otherwise it is replaced, not edited in place, with the columns sorted by Order.
            if (columns != null)
            {
                var columnList = columns.OrderBy(i => i.Order).ToList();

                ConcreteViewModel.DynamicColumnSource = new System.Collections.ObjectModel.ObservableCollection<DynamicColumn>(columnList);
            }
        }

        #endregion
    }
}
