// Replacement for the data engine server: keeps each experiment's measurements in one JSV file
// in a folder, so a run reopens after a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NServiceKit.Text;
using Pegasus.Client.Core.Messaging;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Utilities;

namespace Pegasus.Stubs.Servers
{
    public class JsvDataStore : IDataEngineClient
    {
        private readonly string _folder;

        private readonly object _lock = new object();

        public JsvDataStore(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Adds a measurement to its experiment's file.
        /// </summary>
        public void Save(MeasurementTO measurementTo)
        {
            lock (_lock)
            {
                var measurementTos = GetExperimentMeasurements(measurementTo.ExperimentId);
                measurementTos.Add(measurementTo);
                File.WriteAllText(PathOf(measurementTo.ExperimentId), TypeSerializer.SerializeToString(measurementTos));
            }
        }

        public List<MeasurementTO> GetExperimentMeasurements(Guid experimentId)
        {
            lock (_lock)
            {
                var path = PathOf(experimentId);

                return File.Exists(path)
                    ? TypeSerializer.DeserializeFromString<List<MeasurementTO>>(File.ReadAllText(path))
                    : new List<MeasurementTO>();
            }
        }

        public void UpdateMeasurementBlobData(Guid measurementId, Dictionary<string, object> blob)
        {
            lock (_lock)
            {
                foreach (var path in Directory.GetFiles(_folder, "*.jsv"))
                {
                    var measurementTos = TypeSerializer.DeserializeFromString<List<MeasurementTO>>(File.ReadAllText(path));
                    var measurementTo = measurementTos.FirstOrDefault(i => i.Id == measurementId);
                    if (measurementTo != null)
                    {
                        measurementTo.Blob = blob.SerializeToBytes();
                        File.WriteAllText(path, TypeSerializer.SerializeToString(measurementTos));
                        return;
                    }
                }
            }
        }

        private string PathOf(Guid experimentId) => Path.Combine(_folder, experimentId + ".jsv");
    }
}
