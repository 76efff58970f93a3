using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Pegasus.Client.Core.Controls;
using Pegasus.Client.Core.ViewObjects;

namespace Pegasus.Client.Core.Infrastructure
{
    public static class Extensions
    {
        /// <summary>
        /// The dispatcher of the window's thread, set by the start; null where no window runs.
        /// </summary>
        public static Dispatcher UiDispatcher { get; set; }

        /// <summary>
        /// Runs the action on the window's thread, or at once where there is none or this is it.
        /// </summary>
        public static void RunOnUI(Action action)
        {
            if (UiDispatcher == null || UiDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                UiDispatcher.Invoke(action, new object[0]);
            }
        }

        /// <summary>
        /// Whether the instrument measures at this wavelength: 190 to 850 nm.
        /// </summary>
        public static bool IsValidWavelength(this double wavelength)
        {
            return wavelength >= 190 && wavelength <= 850;
        }

        /// <summary>
        /// The wavelengths of the rows holding a valid one, in order.
        /// </summary>
        public static List<double> ToValueList(this IEnumerable<WavelengthContainer> wavelengths)
        {
            return wavelengths.Where(i => i.Nanometers.HasValue && i.Nanometers.Value.IsValidWavelength()).Select(i => i.Nanometers.Value).ToList();
        }

        /// <summary>
        /// Adds the items to an <see cref="ObservableRangeCollection{T}"/>.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            ((ObservableRangeCollection<T>)collection).AddRange(items);
        }
    }
}
