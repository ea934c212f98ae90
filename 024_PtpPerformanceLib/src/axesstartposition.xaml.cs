using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Interaction logic for AxesStartPosition.xaml
    /// </summary>
    public partial class AxesStartPosition : UserControl
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="AxesStartPosition"/> class.
        /// </summary>
        public AxesStartPosition()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tb_s the key up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void TBOX_KeyUp(object sender, KeyEventArgs e)
        {
            //
            // for input initilize
            //
            if (IsInitEnded)
            {
                // Only set once IsInitEnded is true, so key presses before initialisation has
                // finished leave the exit permission as it was.
                IsCanExit = false;
            }

            //
            // for Selection Change
            //
            if (IsListSelectionChanged)
            {
                // Checked after the reset above, so a pending list selection change overrides it:
                // when both flags are true the panel ends up allowed to exit.
                IsCanExit = true; // for list init event
            }
        }

        #region Ready

        /// <summary>
        /// Only this class can set this flag, and nothing in it does so here; it starts false.
        /// </summary>
        private bool _isInitEnded;

        /// <summary>
        /// Gets a value indicating whether this instance is init ended.
        /// </summary>
        /// <value><c>true</c> if this instance is init ended; otherwise, <c>false</c>.</value>
        private bool IsInitEnded
        {
            get
            {
                return _isInitEnded;
            }
            set
            {
                _isInitEnded = value;
            }
        }

        /// <summary>
        /// Starts false like the init flag; while it stays false, typing can only clear IsCanExit,
        /// never set it.
        /// </summary>
        private bool _isListSelectionChanged;

        /// <summary>
        /// Gets a value indicating whether this instance is list selection changed.
        /// </summary>
        /// <value><c>true</c> if this instance is list selection changed; otherwise, <c>false</c>.</value>
        private bool IsListSelectionChanged
        {
            get
            {
                return _isListSelectionChanged;
            }
            set
            {
                _isListSelectionChanged = value;
            }
        }

        /// <summary>
        /// Starts false, so the panel cannot exit until some path sets it true.
        /// </summary>
        private bool _isCanExit;
        /// <summary>
        /// Gets a value indicating whether this instance is can exit.
        /// </summary>
        /// <value><c>true</c> if this instance is can exit; otherwise, <c>false</c>.</value>
        private bool IsCanExit
        {
            get
            {
                return _isCanExit;
            }
            set
            {
                _isCanExit = value;
            }
        }
        #endregion
    }
}
