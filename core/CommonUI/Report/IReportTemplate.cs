using System.Collections.Generic;
using Pegasus.Common.Contracts.Instrument.TransferObjects;

namespace Pegasus.Client.Core.CommonUI.Report
{
    /// <summary>
    /// Renders the report of an application type, registered under that type's name.
    /// </summary>
    public interface IReportTemplate
    {
        /// <summary>
        /// The wavelengths in nm whose absorbance the report shows.
        /// </summary>
        void SetAbsorbanceWavelengths(List<int> wavelengths);

        void ViewReportTemplate(List<MeasurementTO> measurementTos);
    }
}
