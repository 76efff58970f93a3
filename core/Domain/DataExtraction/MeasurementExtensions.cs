using System.Collections.Generic;
using NServiceKit.Text;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Utilities;

namespace Pegasus.Client.Core.Domain.DataExtraction
{
    public static class MeasurementExtensions
    {
        /// <summary>
        /// The table row of a measurement, with the wavelength list and report columns stored in
        /// its workflow arguments; null for null.
        /// </summary>
        public static UvVisSpectralData ToUvVisSpectralData(this MeasurementTO measurementTo)
        {
            if (measurementTo == null)
            {
                return null;
            }

            var workflowArgs = measurementTo.GetWorkflowArgs();

            return new UvVisSpectralData
            {
                Id = measurementTo.Id,
                SampleName = measurementTo.SampleName,
                MeasurementTime = measurementTo.MeasurementTime,
                IsSample = measurementTo.MeasurementType == MeasurementType.Sample.ToString(),
                DataVector = measurementTo.Spectrum,
                UvVisWavelength = workflowArgs.TryGetValue("uvvislist", out var wavelengths) ? TypeSerializer.DeserializeFromString<List<int>>(wavelengths) : null,
                DynamicColumns = workflowArgs.TryGetValue("DynamicColumns", out var columns) ? TypeSerializer.DeserializeFromString<List<string>>(columns) : null,
            };
        }

        /// <summary>
        /// The "WorkflowArgs" of the blob, which are stored serialized twice; empty when the blob
        /// holds none.
        /// </summary>
        public static Dictionary<string, string> GetWorkflowArgs(this MeasurementTO measurementTo)
        {
            var blob = measurementTo.Blob.DeserializeDictionaryFromBytes();

            return blob.TryGetValue("WorkflowArgs", out var workflowArgs)
                ? TypeSerializer.DeserializeFromString<Dictionary<string, string>>(TypeSerializer.DeserializeFromString<string>((string)workflowArgs))
                : new Dictionary<string, string>();
        }
    }
}
