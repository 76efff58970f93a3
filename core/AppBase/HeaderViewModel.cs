/*
 * Bindable state of the header bar: experiment name, next sample name, beam location, tooltips and
 * four commands. The text properties notify through SetProperty. NameBaseEnabled, Location and the
 * commands are plain auto-properties, so changing them after binding tells the view nothing.
 */
using Pegasus.Common.Contracts.Instrument;
using Prism.Commands;
using Prism.Mvvm;

namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// The header over an application's screen. The processor sets its commands on navigation,
    /// before the window binds them.
    /// </summary>
    public class HeaderViewModel : BindableBase
    {
        #region Fields

        private string _experimentName;

        /// <summary>
        /// CleanUp resets this to the same value. After each measurement it becomes the sample
        /// count plus one.
        /// </summary>
        private string _nextSampleName = "Sample 1";

        private string _measureSampleToolTip;

        private string _measureBlankToolTip;

        #endregion

        #region Properties

        public string ExperimentName
        {
            get => _experimentName;
            set => SetProperty(ref _experimentName, value);
        }

        /// <summary>
        /// Whether the user may edit the sample name.
        /// </summary>
        public bool NameBaseEnabled { get; set; } = true;

        public string NextSampleName
        {
            get => _nextSampleName;
            set => SetProperty(ref _nextSampleName, value);
        }

        public BeamPath Location { get; set; }

        public string MeasureSampleToolTip
        {
            get => _measureSampleToolTip;
            set => SetProperty(ref _measureSampleToolTip, value);
        }

        public string MeasureBlankToolTip
        {
            get => _measureBlankToolTip;
            set => SetProperty(ref _measureBlankToolTip, value);
        }

        /// <summary>
        /// Null until the measure processor's navigation sets it, which is why ViewModelBase calls
        /// it through a null check. The history processor never sets it.
        /// </summary>
        public DelegateCommand BlankCommand { get; set; }

        public DelegateCommand MeasureCommand { get; set; }

        public DelegateCommand PrintCommand { get; set; }

        /// <summary>
        /// On OK in its dialog the engine ends the experiment and the screen is emptied.
        /// </summary>
        public DelegateCommand EndExperimentCommand { get; set; }

        #endregion
    }
}
