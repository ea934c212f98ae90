/*
 * Application class for the resource dictionary; it has an empty constructor and no resources.
 */
using System.Windows;
using System.Windows.Controls;

namespace ParametersHandling
{
    /// <summary>
    /// Interaction logic for ParametersHandlingDictionary.xaml
    /// </summary>
    public partial class ParametersHandlingDictionary : Application
    {
        public ParametersHandlingDictionary()
        {
        }
    }
}
