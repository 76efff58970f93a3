namespace Pegasus.Client
{
    /// <summary>
    /// The header over the UV-Vis measure view.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
