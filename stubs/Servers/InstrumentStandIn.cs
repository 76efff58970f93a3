// Stand-in for the measure engine server and the UV-Vis instrument it commands: makes each blank
// and sample with a computed spectrum, stores it and sends it back as the progress event.
using System;
using System.Collections.Generic;
using System.Linq;
using NServiceKit.Text;
using Pegasus.Client.Core.Messaging;
using Pegasus.Common.Contracts.Instrument;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Contracts.MeasureEngine;
using Pegasus.Common.Utilities;
using DataVectorOperations;
using Prism.Events;

namespace Pegasus.Stubs.Servers
{
    public class InstrumentStandIn : IMeasureEngineClient
    {
        private readonly JsvDataStore _dataStore;

        private readonly IEventAggregator _eventAggregator;

        private int _sampleCount;

        public InstrumentStandIn(JsvDataStore dataStore, IEventAggregator eventAggregator)
        {
            _dataStore = dataStore;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// The running experiment; a new one starts when it ends.
        /// </summary>
        public Guid ExperimentId { get; private set; } = Guid.NewGuid();

        /// <summary>
        /// A blank reads 0 at every wavelength.
        /// </summary>
        public void StartUvVisBlankMeasurement(BeamPath location, int pathlength, List<double> wavelengths)
        {
            Finish(Measure(MeasurementType.Blank, "Blank", x => 0));
        }

        /// <summary>
        /// A sample reads a peak whose place and height change from sample to sample, over a
        /// scattering slope; its settings go into the blob's WorkflowArgs.
        /// </summary>
        public void StartUvVisSampleMeasurement(string sampleName, UvWavelengthSettings uvWavelengthSettings)
        {
            _sampleCount++;
            double center = 230 + 40 * (_sampleCount % 7), height = 0.4 + 0.3 * (_sampleCount % 5);
            var measurement = Measure(MeasurementType.Sample, sampleName, x => height * Math.Exp(-Math.Pow((x - center) / 40, 2)) + 20 / x);

            var workflowArgs = new Dictionary<string, string>
            {
                ["uvvislist"] = TypeSerializer.SerializeToString(uvWavelengthSettings.WaveLengthList.Select(i => (int)i).ToList()),
                ["DynamicColumns"] = TypeSerializer.SerializeToString(uvWavelengthSettings.DynamicColumns),
                ["Pathlength (mm)"] = uvWavelengthSettings.AutomatedPathLengthIsChecked ? "Auto" : uvWavelengthSettings.CuvettePathLength.ToString(),
                ["Beam path"] = uvWavelengthSettings.BeamPath.ToString(),
                ["Analytical wavelength (nm)"] = uvWavelengthSettings.UseUVVisAnalyticalWavelength ? uvWavelengthSettings.UVVisAnalyticalWavelength.ToString() : string.Empty,
                ["Baseline correction (nm)"] = uvWavelengthSettings.BaselineCorrectionIsChecked ? uvWavelengthSettings.BaseLineCorrectionWavelength.ToString() : string.Empty,
            };
            measurement.Blob = new Dictionary<string, object>
            {
                ["WorkflowArgs"] = TypeSerializer.SerializeToString(TypeSerializer.SerializeToString(workflowArgs)),
            }.SerializeToBytes();

            Finish(measurement);
        }

        public void EndExperiment()
        {
            ExperimentId = Guid.NewGuid();
        }

        /// <summary>
        /// A measurement of the running experiment with the spectrum over 190 to 850 nm.
        /// </summary>
        private MeasurementTO Measure(MeasurementType type, string sampleName, Func<double, double> absorbance)
        {
            var wavelengths = Enumerable.Range(190, 661).Select(i => (double)i).ToArray();

            return new MeasurementTO
            {
                Id = Guid.NewGuid(),
                ExperimentId = ExperimentId,
                SampleName = sampleName,
                MeasurementType = type.ToString(),
                AppTypeSearchable = "UVVis",
                MeasurementTime = DateTime.Now,
                Spectrum = new DataVector { Wavelengths = wavelengths, Absorbances = wavelengths.Select(absorbance).ToArray() },
            };
        }

        private void Finish(MeasurementTO measurement)
        {
            _dataStore.Save(measurement);
            _eventAggregator.GetEvent<SampleMeasurementProgressEvent>().Publish(new ProgressEvent { Measurement = measurement });
        }

        private class ProgressEvent : ISampleMeasurementProgressEvent
        {
            public MeasurementTO Measurement { get; set; }
        }
    }
}
