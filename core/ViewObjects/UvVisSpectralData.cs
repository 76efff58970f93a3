using System;
using System.Collections.Generic;
using DataVectorOperations;

namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// One row of the UV-Vis table: a blank or sample with its spectrum and the absorbance at each
    /// wavelength row.
    /// </summary>
    public class UvVisSpectralData
    {
        public Guid Id { get; set; }

        public string SampleName { get; set; }

        public DateTime MeasurementTime { get; set; }

        public bool IsSample { get; set; }

        public DataVector DataVector { get; set; }

        public List<double?> UvVisAbsorbance { get; } = new List<double?>();

        /// <summary>
        /// The wavelength list stored with the sample, null when none is stored.
        /// </summary>
        public List<int> UvVisWavelength { get; set; }

        /// <summary>
        /// The report columns stored with the sample, null when none are stored.
        /// </summary>
        public List<string> DynamicColumns { get; set; }
    }
}
