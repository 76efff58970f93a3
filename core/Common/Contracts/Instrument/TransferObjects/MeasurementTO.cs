using System;
using DataVectorOperations;

namespace Pegasus.Common.Contracts.Instrument.TransferObjects
{
    /// <summary>
    /// One stored measurement, blank or sample, with its spectrum and its blob of settings.
    /// </summary>
    public class MeasurementTO
    {
        public Guid Id { get; set; }

        public Guid ExperimentId { get; set; }

        public string ExperimentName { get; set; }

        public string SampleName { get; set; }

        /// <summary>
        /// The name of a <see cref="Instrument.MeasurementType"/>.
        /// </summary>
        public string MeasurementType { get; set; }

        public string AppTypeSearchable { get; set; }

        public DateTime MeasurementTime { get; set; }

        public DataVector Spectrum { get; set; }

        /// <summary>
        /// A serialized dictionary; a sample's holds its "WorkflowArgs".
        /// </summary>
        public byte[] Blob { get; set; }
    }
}
