using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FeedbackLib
{
    /// <summary>
    /// Interaction logic for FeedbackLibDictionary.xaml
    /// </summary>
    public partial class FeedbackLibDictionary : Application
    {
        #region Public methods
        #region Public event-handler methods 
        #endregion Public event-handler methods 
        #region Public non-event-handler methods
        #endregion Public non-event-handler methods
        #endregion Public methods

        #region Private members
        #endregion Private members

        #region Private methods
        #region Private event-handler methods 
        #endregion Private event-handler methods 
        #region Private non-event-handler methods
        #endregion Private non-event-handler methods
        #endregion Private methods

    }
}
