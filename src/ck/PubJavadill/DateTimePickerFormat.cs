using System.Windows;
using System.Windows.Controls;

namespace ck.PubJavadill
{
    /// <summary>
    /// Selects how a date/time picker shows its value: date and time, date only, time only, or
    /// custom.
    /// </summary>
    public enum DateTimePickerFormat
    {
        /// <summary>
        ///     The full date and time form.
        /// </summary>
        Long,

        /// <summary>
        ///     The short date form.
        /// </summary>
        Short,

        /// <summary>
        ///     The time form.
        /// </summary>
        Time,

        /// <summary>
        ///     The custom date form.
        /// </summary>
        Custom,
    }
}
