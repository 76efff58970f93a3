/*
 * Drives the UV-Vis view model one job per test, through the Screen helpers and the header and
 * column commands, then checks view model state, the stored measurements or the written report.
 * Expected absorbances always come from Screen.AbsorbanceAt with the sample's number and
 * wavelength, not from literals. A run is reopened by building a second UvVisScreen over the same
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Modules.AppBase;
using Pegasus.Client.Modules.UvVis;
using Unity;
using Xunit;

namespace Pegasus.Client.Tests
{
    /// <summary>
    /// One test per job of the UV-Vis screen, from navigation and the header commands.
    /// </summary>
    public class JobTests : ScreenTests
    {
        [Fact]
        public void OpeningShowsDefaultNameAndColumnsByOrder()
        {
            // Later tests index into this fixed column order: 1 is Beam path and 3 is Baseline
            // correction.
            Assert.Equal(Strings.DefaultUVVisExperimentName, ViewModel.HeaderViewModel.ExperimentName);
            Assert.Equal(
                new[] { "Pathlength (mm)", "Beam path", "Analytical wavelength (nm)", "Baseline correction (nm)" },
                ViewModel.DynamicColumnSource.Select(i => i.ColumnName));
        }

        [Fact]
        public void WavelengthRowsGiveRoundedAbsorbanceOfEachSample()
        {
            Screen.Blank();
            Screen.AddWavelengths(220, 260);
            Screen.Measure();

            Assert.True(ViewModel.IsWavelengthValid);
            Assert.Equal(new double[] { 220, 260 }, ViewModel.WavelengthValues);
            Assert.Equal(
                new double?[] { Screen.AbsorbanceAt(1, 220), Screen.AbsorbanceAt(1, 260) },
                ViewModel.SpectralDataList.Single(i => i.IsSample).UvVisAbsorbance);

            // Deleting the 220 row also drops its absorbance from the sample, leaving only the 260
            // value.
            ViewModel.DeleteWavelengthCommand.Execute(ViewModel.Wavelengths[0]);

            Assert.Equal(new double?[] { Screen.AbsorbanceAt(1, 260) }, ViewModel.SpectralDataList.Single(i => i.IsSample).UvVisAbsorbance);
        }

        [Fact]
        public void OptionsExcludeEachOtherAndInvalidCheckedOnesBlockMeasure()
        {
            Screen.Blank();

            ViewModel.IsAutoPathlengthChecked = true;
            ViewModel.IsAnalyticalWavelengthChecked = true;
            // Ticking the analytical wavelength unticks automatic pathlength, so the two are never
            // on together.
            Assert.False(ViewModel.IsAutoPathlengthChecked);

            // 900 nm blocks Measure while ticked; unticking resets the value to 220.
            ViewModel.AnalyticalWavelength = 900;
            Assert.False(ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
            ViewModel.IsAnalyticalWavelengthChecked = false;
            Assert.Equal(220, ViewModel.AnalyticalWavelength);
            ViewModel.IsAnalyticalWavelengthChecked = true;

            // Baseline correction works the same way: 100 nm blocks Measure, and unticking resets
            // it to 750.
            ViewModel.IsBaselineCorrectionChecked = true;
            ViewModel.BaseLineCorrectionWavelength = 100;
            Assert.False(ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
            ViewModel.IsBaselineCorrectionChecked = false;
            Assert.Equal(750, ViewModel.BaseLineCorrectionWavelength);
            ViewModel.IsBaselineCorrectionChecked = true;
            Assert.True(ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
        }

        [Fact]
        public void BlankAddsRowAndEnablesMeasure()
        {
            // Measure stays disabled until a blank exists, and the blank is the only row and not a
            // sample.
            Assert.False(ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));

            Screen.Blank();

            Assert.False(ViewModel.SpectralDataList.Single().IsSample);
            Assert.True(ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
        }

        [Fact]
        public void MeasureAddsSampleWithTickedColumns()
        {
            Screen.Blank();
            Screen.AddWavelengths(300);
            // Pathlength is ticked from the start, so ticking Beam path gives the sample,
            // MeasurementTOs[1] after the blank at [0], both columns.
            ViewModel.ToggleCheckColumnCommand.Execute(ViewModel.DynamicColumnSource[1]);
            Screen.Measure();

            var sample = ViewModel.SpectralDataList.Single(i => i.IsSample);
            Assert.Equal("Sample 1", sample.SampleName);
            Assert.Equal(new double?[] { Screen.AbsorbanceAt(1, 300) }, sample.UvVisAbsorbance);
            Assert.Equal(new[] { "Pathlength (mm)", "Beam path" }, ViewModel.AppProcessor.MeasurementTOs[1].ToUvVisSpectralData().DynamicColumns);
            Assert.Equal("Sample 2", ViewModel.HeaderViewModel.NextSampleName);
        }

        [Fact]
        public void EachColumnChoiceIsSavedIntoTheLastSample()
        {
            Screen.Blank();
            Screen.Measure();
            var columns = ViewModel.DynamicColumnSource;
            var data = Path.Combine(Screen.Folder, "Data");

            // The first write fails while the data folder is out of reach; the next one still runs.
            Directory.Move(data, data + "_");
            ViewModel.ToggleCheckColumnCommand.Execute(columns[1]);
            // The waits let the save started by each toggle run before the folder is moved back or
            // the store is read.
            Thread.Sleep(1200);
            Directory.Move(data + "_", data);
            ViewModel.ToggleCheckColumnCommand.Execute(columns[2]);
            Thread.Sleep(1200);

            // Read through IDataEngineClient, which is the JsvDataStore, so this is what the file
            // holds; Last is the sample, saved after the blank.
            var stored = Screen.Bootstrapper.Container.Resolve<IDataEngineClient>()
                .GetExperimentMeasurements(ViewModel.AppProcessor.MeasurementTOs[0].ExperimentId)
                .Last();
            // Pathlength by default, Beam path from the failed write and Analytical wavelength
            // from the later one: the choice made while the folder was away is kept.
            Assert.Equal(new[] { "Pathlength (mm)", "Beam path", "Analytical wavelength (nm)" }, stored.ToUvVisSpectralData().DynamicColumns);
        }

        [Fact]
        public void PrintWritesReportOfSamplesOnly()
        {
            Screen.AddWavelengths(260);
            Screen.Blank();
            Screen.Measure();
            Screen.Measure();

            ViewModel.HeaderViewModel.PrintCommand.Execute(null);

            // One report file; first the experiment name, then the header, then one line per
            // sample and none for the blank.
            var lines = File.ReadAllLines(Screen.Reports().Single());
            var firstSample = ViewModel.SpectralDataList.First(i => i.IsSample);
            Assert.Equal($"{Strings.DefaultUVVisExperimentName} {firstSample.MeasurementTime:g}", lines[0]);
            Assert.Equal(new[] { "Sample 1", "Sample 2" }, lines.Skip(2).Select(i => i.Split('\t')[0]));
            // The fourth line is Sample 2, whose third field is A260 formatted F3 in the invariant
            // culture, so 0.28654 would show as 0.287.
            Assert.Equal(Screen.AbsorbanceAt(2, 260).ToString("F3", System.Globalization.CultureInfo.InvariantCulture), lines[3].Split('\t')[2]);
        }

        [Fact]
        public void EndingGivesWavelengthsToDialogAndCleansUp()
        {
            Screen.AddWavelengths(220, 260);
            Screen.Blank();
            ViewModel.AnalyticalWavelength = 300;
            var processor = (UVVisMeasureProcessor)ViewModel.AppProcessor;

            // The dialog gets the wavelength rows as whole numbers, without the analytical
            // wavelength.
            var dialog = new EndExperimentDialogViewModel();
            dialog.OnDialogOpened(processor.CreateParametersForEndExperiment());
            Assert.Equal(new[] { 220, 260 }, dialog.WavelengthList);

            // CleanUp removes the blank and the rows and resets the analytical wavelength from 300
            // to 220; with no blank, Measure is disabled again.
            processor.CleanUp();

            Assert.Empty(ViewModel.SpectralDataList);
            Assert.Empty(ViewModel.Wavelengths);
            Assert.Equal(220, ViewModel.AnalyticalWavelength);
            Assert.False(ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
        }

        /// <summary>
        /// Measures a blank and a sample with two wavelength rows and the last column ticked, then
        /// reopens the run from the data folder.
        /// </summary>
        private UvVisScreen ReopenMeasuredRun()
        {
            Screen.AddWavelengths(220, 260);
            Screen.Blank();
            ViewModel.ToggleCheckColumnCommand.Execute(ViewModel.DynamicColumnSource[3]);
            Screen.Measure();

            // A second screen over the same folder, opened by the blank's experiment id; callers
            // dispose it.
            return new UvVisScreen(Screen.Folder).Open(ViewModel.AppProcessor.MeasurementTOs[0].ExperimentId);
        }

        [Fact]
        public void PastRunReopensWithBlanksRowsAndColumns()
        {
            using (var past = ReopenMeasuredRun())
            {
                Assert.Equal(new[] { false, true }, past.ViewModel.SpectralDataList.Select(i => i.IsSample));
                Assert.Equal(new double?[] { 220, 260 }, past.ViewModel.Wavelengths.Select(i => i.Nanometers));
                // Pathlength, ticked from the start, and Baseline correction, ticked before
                // measuring, come back ticked.
                Assert.Equal(new[] { true, false, false, true }, past.ViewModel.DynamicColumnSource.Select(i => i.IsChecked));
                Assert.Equal(new double?[] { past.AbsorbanceAt(1, 220), past.AbsorbanceAt(1, 260) }, past.ViewModel.SpectralDataList[1].UvVisAbsorbance);
            }
        }

        [Fact]
        public void PastRunPrintsItsSamples()
        {
            using (var past = ReopenMeasuredRun())
            {
                past.ViewModel.HeaderViewModel.PrintCommand.Execute(null);

                var lines = File.ReadAllLines(past.Reports().Single());
                Assert.Equal("Sample\tTime\tA220\tA260\tPathlength (mm)\tBaseline correction (nm)", lines[1]);
                // There is a single sample line. Fields 0, 4 and 5 give Sample 1, pathlength 10
                // and an empty Baseline correction, since that option was off.
                Assert.Equal(new[] { "Sample 1", "10", "" }, lines.Skip(2).Single().Split('\t').Where((v, i) => i == 0 || i > 3));
            }
        }

        [Fact]
        public void LeavingClearsTheWavelengthRows()
        {
            Screen.AddWavelengths(220);
            var canLeave = false;

            // The same order as closing the main window: the callback allows leaving, then
            // OnNavigatedFrom clears the rows.
            ViewModel.ConfirmNavigationRequest(Screen.Context, i => canLeave = i);
            ViewModel.OnNavigatedFrom(Screen.Context);

            Assert.True(canLeave);
            Assert.Empty(ViewModel.Wavelengths);
        }
    }
}
