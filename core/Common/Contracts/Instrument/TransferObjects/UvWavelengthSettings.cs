using System.Collections.Generic;

namespace Pegasus.Common.Contracts.Instrument.TransferObjects
{
    /// <summary>
    /// The settings a UV-Vis sample measurement is started with.
    /// </summary>
    public class UvWavelengthSettings
    {
        public bool AutomatedPathLengthIsChecked { get; set; }

        public bool UseUVVisAnalyticalWavelength { get; set; }

        public int UVVisAnalyticalWavelength { get; set; }

        public bool BaselineCorrectionIsChecked { get; set; }

        public int BaseLineCorrectionWavelength { get; set; }

        public BeamPath BeamPath { get; set; }

        /// <summary>
        /// In mm.
        /// </summary>
        public int CuvettePathLength { get; set; }

        /// <summary>
        /// The names of the report columns ticked for the sample.
        /// </summary>
        public List<string> DynamicColumns { get; set; }

        public List<double> WaveLengthList { get; } = new List<double>();
    }
}
