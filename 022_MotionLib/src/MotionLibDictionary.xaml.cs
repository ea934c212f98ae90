using System.Windows;

namespace MotionLib
{
    /// <summary>
    /// Interaction logic for MotionLibDictionary.xaml
    /// </summary>
    public partial class MotionLibDictionary : Application
    {
    }
}
