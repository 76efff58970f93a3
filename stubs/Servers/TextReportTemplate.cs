// Stand-in for the report renderer: writes the report as plain text into a folder and logs where.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DataVectorOperations;
using Microsoft.Extensions.Logging;
using Pegasus.Client.Core.CommonUI.Report;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Common.Contracts.Instrument.TransferObjects;

namespace Pegasus.Stubs.Servers
{
    public class TextReportTemplate : IReportTemplate
    {
        private readonly string _folder;

        private readonly ILogger _logger;

        private List<int> _wavelengths = new List<int>();

        public TextReportTemplate(string folder, ILoggerFactory loggerFactory)
        {
            _folder = folder;
            _logger = loggerFactory.CreateLogger(nameof(TextReportTemplate));
            Directory.CreateDirectory(folder);
        }

        public void SetAbsorbanceWavelengths(List<int> wavelengths)
        {
            _wavelengths = wavelengths;
        }

        /// <summary>
        /// The experiment name, then one tab-separated line per measurement: sample name, time,
        /// the absorbance at each wavelength and the values of the columns ticked on the last one.
        /// </summary>
        public void ViewReportTemplate(List<MeasurementTO> measurementTos)
        {
            var experimentName = measurementTos.First().ExperimentName ?? measurementTos.First().ExperimentId.ToString();
            var columns = measurementTos.Last().ToUvVisSpectralData().DynamicColumns ?? new List<string>();
            var lines = new List<string>
            {
                experimentName,
                string.Join("\t", new[] { "Sample", "Time" }.Concat(_wavelengths.Select(i => $"A{i}")).Concat(columns)),
            };

            foreach (var measurementTo in measurementTos)
            {
                var workflowArgs = measurementTo.GetWorkflowArgs();
                var absorbances = _wavelengths.Select(i => VectorTools.ExtractElement(measurementTo.Spectrum, i, out var y) ? y.ToString("F3", CultureInfo.InvariantCulture) : string.Empty);
                var values = columns.Select(i => workflowArgs.TryGetValue(i, out var value) ? value : string.Empty);

                lines.Add(string.Join("\t", new[] { measurementTo.SampleName, measurementTo.MeasurementTime.ToString("g") }.Concat(absorbances).Concat(values)));
            }

            var path = Path.Combine(_folder, Regex.Replace(experimentName, @"[^\w\- ]", "_") + ".txt");
            File.WriteAllLines(path, lines);
            _logger.LogInformation("Report written to {Path}", path);
        }
    }
}
