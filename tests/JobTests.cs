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
    public class JobTests
    {
        private static double AbsorbanceAt(UvVisScreen screen, int measurement, double wavelength)
        {
            var spectrum = screen.ViewModel.AppProcessor.MeasurementTOs[measurement].Spectrum;
            return Math.Round(spectrum.Absorbances[Array.IndexOf(spectrum.Wavelengths, wavelength)], 3);
        }

        [Fact]
        public void OpeningShowsDefaultNameAndColumnsByOrder()
        {
            using (var screen = new UvVisScreen().Open())
            {
                Assert.Equal(Strings.DefaultUVVisExperimentName, screen.ViewModel.HeaderViewModel.ExperimentName);
                Assert.Equal(
                    new[] { "Pathlength (mm)", "Beam path", "Analytical wavelength (nm)", "Baseline correction (nm)" },
                    screen.ViewModel.DynamicColumnSource.Select(i => i.ColumnName));
            }
        }

        [Fact]
        public void WavelengthRowsGiveRoundedAbsorbanceOfEachSample()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.Blank();
                screen.AddWavelengths(220, 260);
                screen.Measure();

                Assert.True(screen.ViewModel.IsWavelengthValid);
                Assert.Equal(new double[] { 220, 260 }, screen.ViewModel.WavelengthValues);
                Assert.Equal(
                    new double?[] { AbsorbanceAt(screen, 1, 220), AbsorbanceAt(screen, 1, 260) },
                    screen.ViewModel.SpectralDataList.Single(i => i.IsSample).UvVisAbsorbance);

                screen.ViewModel.DeleteWavelengthCommand.Execute(screen.ViewModel.Wavelengths[0]);

                Assert.Equal(new double?[] { AbsorbanceAt(screen, 1, 260) }, screen.ViewModel.SpectralDataList.Single(i => i.IsSample).UvVisAbsorbance);
            }
        }

        [Fact]
        public void OptionsExcludeEachOtherAndInvalidCheckedOnesBlockMeasure()
        {
            using (var screen = new UvVisScreen().Open())
            {
                var viewModel = screen.ViewModel;
                screen.Blank();

                viewModel.IsAutoPathlengthChecked = true;
                viewModel.IsAnalyticalWavelengthChecked = true;
                Assert.False(viewModel.IsAutoPathlengthChecked);

                viewModel.AnalyticalWavelength = 900;
                Assert.False(viewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
                viewModel.IsAnalyticalWavelengthChecked = false;
                Assert.Equal(220, viewModel.AnalyticalWavelength);

                viewModel.IsBaselineCorrectionChecked = true;
                viewModel.BaseLineCorrectionWavelength = 100;
                Assert.False(viewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
                viewModel.IsBaselineCorrectionChecked = false;
                Assert.Equal(750, viewModel.BaseLineCorrectionWavelength);
                Assert.True(viewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
            }
        }

        [Fact]
        public void BlankAddsRowAndEnablesMeasure()
        {
            using (var screen = new UvVisScreen().Open())
            {
                Assert.False(screen.ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));

                screen.Blank();

                Assert.False(screen.ViewModel.SpectralDataList.Single().IsSample);
                Assert.True(screen.ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
            }
        }

        [Fact]
        public void MeasureAddsSampleWithTickedColumns()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.Blank();
                screen.AddWavelengths(300);
                screen.ViewModel.ToggleCheckColumnCommand.Execute(screen.ViewModel.DynamicColumnSource[1]);
                screen.Measure();

                var sample = screen.ViewModel.SpectralDataList.Single(i => i.IsSample);
                Assert.Equal("Sample 1", sample.SampleName);
                Assert.Equal(new double?[] { AbsorbanceAt(screen, 1, 300) }, sample.UvVisAbsorbance);
                Assert.Equal(new[] { "Pathlength (mm)", "Beam path" }, screen.ViewModel.AppProcessor.MeasurementTOs[1].ToUvVisSpectralData().DynamicColumns);
                Assert.Equal("Sample 2", screen.ViewModel.HeaderViewModel.NextSampleName);
            }
        }

        [Fact]
        public void EachColumnChoiceIsSavedIntoTheLastSample()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.Blank();
                screen.Measure();
                var columns = screen.ViewModel.DynamicColumnSource;

                screen.ViewModel.ToggleCheckColumnCommand.Execute(columns[1]);
                Thread.Sleep(1200);
                screen.ViewModel.ToggleCheckColumnCommand.Execute(columns[2]);
                Thread.Sleep(1200);

                var stored = screen.Bootstrapper.Container.Resolve<IDataEngineClient>()
                    .GetExperimentMeasurements(screen.ViewModel.AppProcessor.MeasurementTOs[0].ExperimentId)
                    .Last();
                Assert.Equal(new[] { "Pathlength (mm)", "Beam path", "Analytical wavelength (nm)" }, stored.ToUvVisSpectralData().DynamicColumns);
            }
        }

        [Fact]
        public void PrintWritesReportOfSamplesOnly()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.AddWavelengths(260);
                screen.Blank();
                screen.Measure();
                screen.Measure();

                screen.ViewModel.HeaderViewModel.PrintCommand.Execute(null);

                var lines = File.ReadAllLines(screen.Reports().Single());
                var firstSample = screen.ViewModel.SpectralDataList.First(i => i.IsSample);
                Assert.Equal($"{Strings.DefaultUVVisExperimentName} {firstSample.MeasurementTime:g}", lines[0]);
                Assert.Equal(new[] { "Sample 1", "Sample 2" }, lines.Skip(2).Select(i => i.Split('\t')[0]));
                Assert.Equal(AbsorbanceAt(screen, 2, 260).ToString("F3", System.Globalization.CultureInfo.InvariantCulture), lines[3].Split('\t')[2]);
            }
        }

        [Fact]
        public void EndingGivesWavelengthsToDialogAndCleansUp()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.AddWavelengths(220, 260);
                screen.Blank();
                screen.ViewModel.AnalyticalWavelength = 300;
                var processor = (UVVisMeasureProcessor)screen.ViewModel.AppProcessor;

                var dialog = new EndExperimentDialogViewModel();
                dialog.OnDialogOpened(processor.CreateParametersForEndExperiment());
                Assert.Equal(new[] { 220, 260 }, dialog.WavelengthList);

                processor.CleanUp();

                Assert.Empty(screen.ViewModel.SpectralDataList);
                Assert.Empty(screen.ViewModel.Wavelengths);
                Assert.Equal(220, screen.ViewModel.AnalyticalWavelength);
                Assert.False(screen.ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
            }
        }

        [Fact]
        public void PastRunReopensWithBlanksRowsAndColumns()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.AddWavelengths(220, 260);
                screen.Blank();
                screen.ViewModel.ToggleCheckColumnCommand.Execute(screen.ViewModel.DynamicColumnSource[3]);
                screen.Measure();
                var experimentId = screen.ViewModel.AppProcessor.MeasurementTOs[0].ExperimentId;

                using (var past = new UvVisScreen(screen.Folder).Open(experimentId))
                {
                    Assert.Equal(new[] { false, true }, past.ViewModel.SpectralDataList.Select(i => i.IsSample));
                    Assert.Equal(new double?[] { 220, 260 }, past.ViewModel.Wavelengths.Select(i => i.Hz));
                    Assert.Equal(new[] { true, false, false, true }, past.ViewModel.DynamicColumnSource.Select(i => i.IsChecked));
                    Assert.Equal(new double?[] { AbsorbanceAt(past, 1, 220), AbsorbanceAt(past, 1, 260) }, past.ViewModel.SpectralDataList[1].UvVisAbsorbance);

                    past.ViewModel.HeaderViewModel.PrintCommand.Execute(null);

                    var lines = File.ReadAllLines(past.Reports().Single());
                    Assert.Equal(3, lines.Length);
                    Assert.Equal("Sample 1", lines[2].Split('\t')[0]);
                }
            }
        }

        [Fact]
        public void LeavingClearsTheWavelengthRows()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.AddWavelengths(220);
                var canLeave = false;

                screen.ViewModel.ConfirmNavigationRequest(screen.Context, i => canLeave = i);
                screen.ViewModel.OnNavigatedFrom(screen.Context);

                Assert.True(canLeave);
                Assert.Empty(screen.ViewModel.Wavelengths);
            }
        }
    }
}
