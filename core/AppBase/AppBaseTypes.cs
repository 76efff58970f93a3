using System.Collections.Generic;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Regions;

namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// Marks the measure view of an application.
    /// </summary>
    public interface IMeasureView
    {
    }

    /// <summary>
    /// Drives an application's screen: the running experiment or a past run.
    /// </summary>
    public interface IApplicationProcessor
    {
        List<MeasurementTO> MeasurementTOs { get; }

        /// <summary>
        /// Joins the processor to the view model it works for.
        /// </summary>
        void SetViewModel(object viewModel);

        void OnNavigatedTo(NavigationContext navigationContext);
    }

    /// <summary>
    /// Cuvette pathlengths in mm.
    /// </summary>
    public enum CuvettePathlength
    {
        OneMm = 1,
        TwoMm = 2,
        FiveMm = 5,
        TenMm = 10,
    }

    /// <summary>
    /// The instrument's configuration.
    /// </summary>
    public static class ConfigurationData
    {
        public static CuvettePathlength PathlengthChoice { get; set; } = CuvettePathlength.TenMm;
    }
}
