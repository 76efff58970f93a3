// Replacement for the instrument maker's DataVectorOperations library (not served here): a
// spectrum and reading a value off it.
using System;

namespace DataVectorOperations
{
    /// <summary>
    /// A spectrum: wavelengths in nm, ascending, and the absorbance at each.
    /// </summary>
    public class DataVector
    {
        public double[] Wavelengths { get; set; }

        public double[] Absorbances { get; set; }
    }

    public static class VectorTools
    {
        /// <summary>
        /// The absorbance at x, linear between the neighbouring points; false and NaN outside the
        /// spectrum.
        /// </summary>
        public static bool ExtractElement(DataVector vector, double x, out double y)
        {
            int i = Array.BinarySearch(vector.Wavelengths, x);
            if (i >= 0)
            {
                y = vector.Absorbances[i];
                return true;
            }

            i = ~i;
            if (i == 0 || i == vector.Wavelengths.Length)
            {
                y = double.NaN;
                return false;
            }

            double x0 = vector.Wavelengths[i - 1], y0 = vector.Absorbances[i - 1];
            y = y0 + (vector.Absorbances[i] - y0) * (x - x0) / (vector.Wavelengths[i] - x0);
            return true;
        }
    }
}
