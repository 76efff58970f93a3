using Pegasus.Common.Contracts.Instrument.TransferObjects;

namespace Pegasus.Common.Contracts.MeasureEngine
{
    /// <summary>
    /// Sent by the measure engine when a blank or sample measurement is finished.
    /// </summary>
    public interface ISampleMeasurementProgressEvent
    {
        MeasurementTO Measurement { get; }
    }
}
