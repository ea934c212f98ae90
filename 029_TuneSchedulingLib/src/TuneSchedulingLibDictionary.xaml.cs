/*
 * Empty application class for the library's resource XAML; its constructor does nothing.
 */
namespace TuneSchedulingLib {
    using System.Windows;


    /// <summary>
    /// Interaction logic for TuneSchedulingLibDictionary.xaml
    /// </summary>
    public partial class TuneSchedulingLibDictionary : Application {
        public TuneSchedulingLibDictionary() {
        }
    }
}
