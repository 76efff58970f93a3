// Stand-in for Prism's dialog service (Prism is not served here): shows the view registered under
// a name in a modal window. WPF types stay inside ShowDialog, so the service resolves under Mono.
using System;
using System.Collections.Generic;
using System.Windows;
using CommonServiceLocator;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None,
        OK,
        Cancel,
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public ButtonResult Result { get; }
    }

    public interface IDialogParameters
    {
        void Add(string key, object value);

        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value) => _values.Add(key, value);

        /// <summary>
        /// The value under the key, or the type's default when the key is missing.
        /// </summary>
        public T GetValue<T>(string key) => _values.TryGetValue(key, out var value) ? (T)value : default(T);
    }

    /// <summary>
    /// The view model of a dialog view: gets the parameters when shown and asks to close with a result.
    /// </summary>
    public interface IDialogAware
    {
        void OnDialogOpened(IDialogParameters parameters);

        event Action<IDialogResult> RequestClose;
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogService : IDialogService
    {
        /// <summary>
        /// Shows the view registered under the name, whose DataContext is its IDialogAware view
        /// model, and calls back with the result it closed with (None when the window is closed).
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (FrameworkElement)ServiceLocator.Current.GetInstance<object>(name);
            var dialogAware = (IDialogAware)view.DataContext;
            var window = new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, Owner = Application.Current?.MainWindow };
            IDialogResult result = new DialogResult(ButtonResult.None);
            Action<IDialogResult> close = r =>
            {
                result = r;
                window.Close();
            };

            dialogAware.RequestClose += close;
            dialogAware.OnDialogOpened(parameters);
            window.ShowDialog();
            dialogAware.RequestClose -= close;
            callback?.Invoke(result);
        }
    }
}
