using Prism.Mvvm;

namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// One wavelength row. Setting either value sets the other, so a typed row and a restored row
    /// both count.
    /// </summary>
    public class WavelengthContainer : BindableBase
    {
        private double? _nanometers;

        private double? _tbValue;

        private bool _isFocus;

        /// <summary>
        /// The wavelength in nm.
        /// </summary>
        public double? Nanometers
        {
            get => _nanometers;
            set
            {
                if (SetProperty(ref _nanometers, value))
                {
                    TbValue = value;
                }
            }
        }

        /// <summary>
        /// The value typed into the row's box.
        /// </summary>
        public double? TbValue
        {
            get => _tbValue;
            set
            {
                if (SetProperty(ref _tbValue, value))
                {
                    Nanometers = value;
                }
            }
        }

        public bool IsFocus
        {
            get => _isFocus;
            set => SetProperty(ref _isFocus, value);
        }
    }
}
