using System;
using System.Collections.Generic;
using Pegasus.Common.Contracts.Instrument;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Contracts.MeasureEngine;
using Prism.Events;

namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// Starts measurements on the instrument; each result comes back as a
    /// <see cref="SampleMeasurementProgressEvent"/>.
    /// </summary>
    public interface IMeasureEngineClient
    {
        void StartUvVisBlankMeasurement(BeamPath location, int pathlength, List<double> wavelengths);

        void StartUvVisSampleMeasurement(string sampleName, UvWavelengthSettings uvWavelengthSettings);

        /// <summary>
        /// Ends the running experiment; later measurements belong to a new one.
        /// </summary>
        void EndExperiment();
    }

    /// <summary>
    /// The store of the measurements.
    /// </summary>
    public interface IDataEngineClient
    {
        void UpdateMeasurementBlobData(Guid measurementId, Dictionary<string, object> blob);

        /// <summary>
        /// The measurements of one experiment, oldest first.
        /// </summary>
        List<MeasurementTO> GetExperimentMeasurements(Guid experimentId);
    }

    public interface ISignatureEngineClient
    {
    }

    /// <summary>
    /// Carries each finished measurement to the screen.
    /// </summary>
    public class SampleMeasurementProgressEvent : PubSubEvent<ISampleMeasurementProgressEvent>
    {
    }
}
