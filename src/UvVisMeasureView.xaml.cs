/*
 * Code-behind for the UV-Vis measure view. It keeps the grid's latest selection in view and lets
 * integer text boxes accept only digits and editing keys. It pushes binding validity and parsed
 * wavelengths into the bound objects and refreshes the commands of a row's context menu on
 * right-click. The view model is simply the DataContext, typed as UvVisMeasureViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Client.Modules.AppBase;
using Prism.Commands;

namespace Pegasus.Client.Modules.UvVis
{
    /// <summary>
    /// Interaction logic for UvVisMeasureView.xaml
    /// </summary>
    public partial class UvVisMeasureView : IMeasureView
    {
        #region Constructors

        public UvVisMeasureView()
        {
            InitializeComponent();
        }

        #endregion

        #region Members

        private UvVisMeasureViewModel ViewModel
        {
            // This is null when DataContext is not a UvVisMeasureViewModel, and the handlers below
            // use it without a check.
            get => DataContext as UvVisMeasureViewModel;
            set => DataContext = value;
        }

        #endregion

        #region Event Handlers

        private void PcDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PcDataGrid.SelectedItem != null)
            {
                // The grid scrolls to the last entry of SelectedItems, not to SelectedItem.
                PcDataGrid.ScrollIntoView(PcDataGrid.SelectedItems[PcDataGrid.SelectedItems.Count - 1]);
            }
        }

        //prevent enter characteor besides 0~9 into the text box
        void IntegerTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // prevent Shift key exploit
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                // Keyboard.IsKeyDown reads the live key state, so a digit pressed with either
                // Shift key held is rejected, since it would type a symbol.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    e.Handled = true;
                    return;
                }

                e.Handled = false;
                return;
            }
            // Decimal
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                // The decimal point, the minus sign and the comma are blocked below, so only
                // whole, unsigned numbers can be typed.
                e.Handled = true;
                return;
            }

            // Subtract
            if (e.Key == Key.Subtract || e.Key == Key.OemMinus)
            {
                e.Handled = true;
                return;
            }

            // OemComma
            if (e.Key == Key.OemComma)
            {
                e.Handled = true;
                return;
            }

            // Tab Key
            if (e.Key == Key.Tab)
            {
                // Tab stays allowed so focus can move between fields.
                e.Handled = false;
                return;
            }

            // If Back, Delete, Left, or Right are pressed, modify handled property
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Left || e.Key == Key.Right)
            {
                // These editing keys pass through, and every other key, letters and Enter
                // included, is blocked by the final line.
                e.Handled = false;
                return;
            }

            // anything else
            e.Handled = true;
        }

        private void AnalyticalWavelengthTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var expression = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
            // The validity flag mirrors whether the Text binding currently reports a validation
            // error after this change.
            ViewModel.IsAnalyticalWavelengthValid = !expression.HasError;

        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            var expression = textBox.GetBindingExpression(TextBox.TextProperty);
            // Empty, non-numeric or zero text all parse to 0, which clears both the value and
            // Nanometers of the container.
            int.TryParse(textBox.Text, out var wavelength);
            // Any nonzero parse result, negative ones included, is written to TbValue, for example
            // "254" gives 254. Nanometers is left unchanged in this branch.
            if (wavelength != 0)
            {
                // ResolvedSource is the object the Text binding reads from, and the as-cast yields
                // null for a source of any other type.
                var wavelengthContainer = expression.ResolvedSource as WavelengthContainer;
                wavelengthContainer.TbValue = wavelength;
            }
            else
            {
                var wavelengthContainer = expression.ResolvedSource as WavelengthContainer;
                wavelengthContainer.TbValue = null;
                wavelengthContainer.Nanometers = null;
            }
        }

        private void RightClick_OnHandler(object sender, MouseButtonEventArgs e)
        {
            var dataGridRow = sender as DataGridRow;
            var contextMenu = dataGridRow?.ContextMenu;
            if (contextMenu == null) return;
            // Commands are refreshed only while the row's context menu is visible.
            if (contextMenu.Visibility != Visibility.Visible)
                return;
            foreach (var item in contextMenu.Items)
            {
                ((DelegateCommand)((MenuItem)item).Command)?.RaiseCanExecuteChanged();
            }
        } 

        #endregion
    }
}
