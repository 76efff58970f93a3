/*
 * Supplies the UV-Vis parts of reviewing a past experiment on top of AppHistoryProcessorBase. It
 * turns the stored measurement transfer objects into UV-Vis spectral data and prints a report of
 * them. Both constructors end in the base constructor, and the parameterless one first resolves
 * the six engine and Prism services from the service locator. PrintData drops blank measurements
 * and picks a report template using the first remaining measurement.
 */
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Client.Modules.AppBase;
using System;
using System.Collections.Generic;

namespace Pegasus.Client.Modules.UvVis
{
    using System.Linq;
    using CommonServiceLocator;
    using Pegasus.Client.Core.CommonUI.Report;
    using Pegasus.Client.Core.Messaging;
    using Pegasus.Client.Core.Domain.DataExtraction;
    using Prism.Events;
    using Prism.Regions;
    using Prism.Services.Dialogs;

    internal class UVVisHistoryProcessor : AppHistoryProcessorBase<UvVisSpectralData, UvVisMeasureViewModel>
    {
        #region Constructors

        /// <summary>
        /// Every dependency comes from ServiceLocator.Current, so the locator must be configured
        /// before this constructor runs.
        /// </summary>
        public UVVisHistoryProcessor()
            :this(
                ServiceLocator.Current.GetInstance<IMeasureEngineClient>(),
                ServiceLocator.Current.GetInstance<IRegionManager>(),
                ServiceLocator.Current.GetInstance<IEventAggregator>(),
                ServiceLocator.Current.GetInstance<IDialogService>(),
                ServiceLocator.Current.GetInstance<IDataEngineClient>(),
                ServiceLocator.Current.GetInstance<ISignatureEngineClient>())
        {
        }
        public UVVisHistoryProcessor(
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

        protected override List<UvVisSpectralData> GetSpectralDataList()
        {
            // Each transfer object gives one UvVisSpectralData, in the same order, and an empty
            // MeasurementTOs gives an empty list.
            return MeasurementTOs.Select(m => m.ToUvVisSpectralData()).ToList();   
        }

        public override void PrintData()
        {
            // Only entries whose MeasurementType equals "Blank" exactly, by ordinal case-sensitive
            // comparison, are left out of the report.
            var measurementTOs = MeasurementTOs.Where(i => i.MeasurementType != "Blank").ToList();
            if (measurementTOs.Count <= 0)
            {
                // When every entry is a blank, no template is resolved and nothing is printed.
                return;
            }

            // The template is chosen from the first non-blank entry alone, so the types of the
            // other entries are not consulted.
            var type = measurementTOs.First().AppTypeSearchable;
            var viewReportTemplate = ServiceLocator.Current.GetInstance<IReportTemplate>(type);
            // Each wavelength is cast to int, which drops any fractional part, so 260.7 becomes
            // 260.
            viewReportTemplate.SetAbsorbanceWavelengths(ConcreteViewModel.WavelengthValues.Select(i=> (int)i).ToList());
            // The wavelengths must be set before ViewReportTemplate is called, and an exception
            // from either call is not caught here.
            viewReportTemplate.ViewReportTemplate(measurementTOs);
        }

        #endregion
    }
}
