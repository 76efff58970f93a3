/*
 * View model of the end-experiment dialog shown by Prism's dialog service. OnDialogOpened copies
 * the name and wavelengths from the parameters. OK and Cancel close it by raising RequestClose
 * with the matching ButtonResult, which the ShowDialog caller receives in its callback.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// Asks to end the experiment, showing its name and wavelengths.
    /// </summary>
    public class EndExperimentDialogViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// The name the dialog view is registered under.
        /// </summary>
        public const string DialogName = "EndExperimentDialog";

        private string _experimentName;

        private List<int> _wavelengthList;

        public EndExperimentDialogViewModel()
        {
            // The null check skips raising when nobody listens to RequestClose.
            OkCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.OK)));
            CancelCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));
        }

        public event Action<IDialogResult> RequestClose;

        public string ExperimentName
        {
            get => _experimentName;
            set => SetProperty(ref _experimentName, value);
        }

        public List<int> WavelengthList
        {
            get => _wavelengthList;
            set => SetProperty(ref _wavelengthList, value);
        }

        public DelegateCommand OkCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            ExperimentName = parameters.GetValue<string>("ExperimentName");
            // Set only if the caller added it. The base processor's parameters hold just the name.
            WavelengthList = parameters.GetValue<List<int>>("WavelengthList");
        }
    }
}
