namespace Pegasus.Common.Contracts.Instrument
{
    /// <summary>
    /// What the instrument is doing.
    /// </summary>
    public enum InstrumentMeasureStatus
    {
        Idle,
        Blanking,
        Measuring,
    }

    /// <summary>
    /// The kind of a measurement; transfer objects hold its name as a string.
    /// </summary>
    public enum MeasurementType
    {
        Blank,
        Sample,
    }

    /// <summary>
    /// Where the beam passes the sample.
    /// </summary>
    public enum BeamPath
    {
        Pedestal,
        Cuvette,
    }
}
