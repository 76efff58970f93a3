using System;
using System.IO;
using System.Linq;
using Pegasus.Client.Modules.UvVis;
using Prism.Regions;
using Unity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pegasus.Client.Tests
{
    /// <summary>
    /// The UV-Vis screen as the start joins it, over temporary data and report folders.
    /// </summary>
    internal sealed class UvVisScreen : IDisposable
    {
        private readonly bool _ownsFolder;

        public UvVisScreen(string folder = null)
        {
            _ownsFolder = folder == null;
            Folder = folder ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Bootstrapper = new Bootstrapper(Path.Combine(Folder, "Data"), ReportFolder);
            ViewModel = Bootstrapper.Container.Resolve<UvVisMeasureViewModel>();
        }

        public string Folder { get; }

        public string ReportFolder => Path.Combine(Folder, "Reports");

        public Bootstrapper Bootstrapper { get; }

        public UvVisMeasureViewModel ViewModel { get; }

        public NavigationContext Context { get; } = new NavigationContext();

        /// <summary>
        /// Navigates to the screen, reopening the run when an experiment id is given.
        /// </summary>
        public UvVisScreen Open(Guid? experimentId = null)
        {
            if (experimentId != null)
            {
                Context.Parameters.Add("ExperimentId", experimentId.ToString());
            }

            ViewModel.OnNavigatedTo(Context);
            return this;
        }

        /// <summary>
        /// Adds a wavelength row per value and types the value into it.
        /// </summary>
        public void AddWavelengths(params double[] wavelengths)
        {
            foreach (var wavelength in wavelengths)
            {
                ViewModel.AddNewWavelengthCommand.Execute(null);
                ViewModel.Wavelengths.Last().TbValue = wavelength;
            }
        }

        public void Blank() => ViewModel.HeaderViewModel.BlankCommand.Execute(null);

        public void Measure() => ViewModel.HeaderViewModel.MeasureCommand.Execute(null);

        /// <summary>
        /// The absorbance of a measurement's spectrum at a wavelength, rounded to 3 decimals.
        /// </summary>
        public double AbsorbanceAt(int measurement, double wavelength)
        {
            var spectrum = ViewModel.AppProcessor.MeasurementTOs[measurement].Spectrum;
            return Math.Round(spectrum.Absorbances[Array.IndexOf(spectrum.Wavelengths, wavelength)], 3);
        }

        public string[] Reports() => Directory.GetFiles(ReportFolder);

        public void Dispose()
        {
            if (_ownsFolder)
            {
                Directory.Delete(Folder, true);
            }
        }
    }

    /// <summary>
    /// Gives each test a screen of its own, opened for a new experiment.
    /// </summary>
    public abstract class ScreenTests : IDisposable
    {
        internal UvVisScreen Screen { get; } = new UvVisScreen().Open();

        internal UvVisMeasureViewModel ViewModel => Screen.ViewModel;

        public void Dispose() => Screen.Dispose();
    }
}
