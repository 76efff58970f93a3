namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// The end-experiment dialog; its view model comes with it.
    /// </summary>
    public partial class EndExperimentDialogView
    {
        public EndExperimentDialogView()
        {
            InitializeComponent();
        }
    }
}
