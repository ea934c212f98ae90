/*
 * Builds one filter's row of WPF controls on a canvas and then shows, hides and relabels the row's
 * four parameter fields to suit the filter type picked in its combo box. BuidFilterControlsGroupe
 * clears the canvas and adds an enable check box, a "Type:" label, the type combo box and four
 * label/text-box pairs. Each input control is registered through AddToMessagesList under a
 * controller command string whose prefix comes from FilterType: 1 gives "Curr", 2 gives "Vel", and
 * 3 or any other value gives "Pos". SelectionChangedHandler finds a field's label and text box by
 * the "_Param_N" part of their names among the combo box's parent canvas children, so it only
 * works once the whole row has been added to that canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GeneralServices;
using System.Windows.Media;

namespace TuningLib
{
    /// <summary>
    /// Has no fields, so each call works only on the canvas and collections it is given, and one
    /// instance can build any number of filter rows.
    /// </summary>
    public class FilterGroupeHandler
    {
        /// <summary>
        /// Wires keyUpHandler to every parameter text box, selectionChangeEventHandler to the combo
        /// box and routedEventHandler to the check box's Click. The two ref collections are passed
        /// on to every control's registration, so one call adds six entries: check box, combo box
        /// and four text boxes.
        /// </summary>
        public void BuidFilterControlsGroupe(ref List<string> commandsList,
                                             ref Dictionary<string,Control> commandStringToControl,
                                             System.Windows.Input.KeyEventHandler keyUpHandler, 
                                             SelectionChangedEventHandler selectionChangeEventHandler,
                                             System.Windows.RoutedEventHandler routedEventHandler, 
                                             Canvas parentCanvas, int filterNumber,
                                            int FilterType)
        {
            // Clearing first lets the same canvas be rebuilt for a filter without stacking a
            // second row of controls on top of the first.
            parentCanvas.Children.Clear();

            CheckBox checkBox;
            ComboBox comboBox;
            TextBox textBox;
            Label label;

            // Crete check box
            checkBox = CreateCheckBox(ref commandsList, ref commandStringToControl, filterNumber,FilterType);
            checkBox.Click += routedEventHandler;
            parentCanvas.Children.Add(checkBox);

            // Crete label
            label = CreateLable("", "Type:", 65, 5);
            parentCanvas.Children.Add(label);

            // Crete combo box
            comboBox = CreateComboBox(ref commandsList, ref commandStringToControl, selectionChangeEventHandler, filterNumber, FilterType);
            parentCanvas.Children.Add(comboBox);

            // Used as the horizontal gap between parameter columns: with 85-wide boxes the columns
            // start at 165, 256, 347 and 438.
            const int TEXT_BOX_HEIGHT = 6;
            double left = 165;

            for (int i = 0; i < 4; i++)
            {
                // Crete label
                label = CreateLable("LABEL_Filter_" + filterNumber.ToString() + "_Param_" + (i+1).ToString(), "Param "
                    + (i+1).ToString(), left, 5);
                parentCanvas.Children.Add(label);

                // Crete text box
                textBox = CreateParamTextBox(ref commandsList, ref commandStringToControl, keyUpHandler, filterNumber, i+1, left,FilterType);
                parentCanvas.Children.Add(textBox);

                left += textBox.Width + TEXT_BOX_HEIGHT;
            }

            // Must come after the loop, because it looks up the parameter controls on the combo
            // box's parent canvas; passing false sets the initial field layout without turning the
            // combo text blue.
            SelectionChangedHandler(comboBox, false);

        }


        /// <summary>
        /// The enable flag is indexed by the filter number itself, e.g. FilterType 2 and filter 3
        /// register "VelFiltOn[3]", unlike the "Def" strings, which use a computed slot.
        /// </summary>
        private CheckBox CreateCheckBox(ref List<string> commandsList,
                                             ref Dictionary<string,Control> commandStringToControl,
                                            int filterNumber, int FilterType)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            checkBox.FontSize = 12;
            System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
            checkBox.Foreground =
             (System.Windows.Media.Brush)bc.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_TextBlack);
            checkBox.Content = "Filter " + filterNumber.ToString();
            checkBox.Name = "CHECK_Filter_" + filterNumber.ToString();
            Canvas.SetLeft(checkBox, 0);
            Canvas.SetTop(checkBox, 28);

            // Prefix selection: FilterType 1 gives "CurrFiltOn", 2 gives "VelFiltOn", and 3 or any
            // other value keeps "PosFiltOn".
            string controlString="PosFiltOn";
            if (FilterType == 3)
                controlString = "PosFiltOn";
            if (FilterType == 2)
                controlString = "VelFiltOn";
            if (FilterType == 1)
                controlString = "CurrFiltOn";


            UIDataControlsInteractionWithController.Services services = new UIDataControlsInteractionWithController.Services();
            services.AddToMessagesList(controlString + "[" + filterNumber.ToString() + "]", checkBox,
                                        false, ref commandsList, ref commandStringToControl);
            return checkBox;
        }


        /// <summary>
        /// An empty name makes the label invisible to SetParemByNumber; names with "_Param_N" make
        /// it one of the field labels that get relabelled.
        /// </summary>
        private Label CreateLable(string name, string content, double left, double top)
        {
            Label label = new Label();
            label.Content = content;
            label.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            label.FontSize = 12;
            System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
            label.Foreground =
                (System.Windows.Media.Brush)bc.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_TextBlack);

            label.Name = name;
            Canvas.SetLeft(label, left);
            Canvas.SetTop(label, top);

            return label;
        }


        /// <summary>
        /// Items 0 to 9 stand for filter types whose index equals the number shown in their text;
        /// item 10, "Unknown", has no parameter layout in SelectionChangedHandler.
        /// </summary>
        private ComboBox CreateComboBox(ref List<string> commandsList,
                                             ref Dictionary<string,Control> commandStringToControl,  
                                             SelectionChangedEventHandler selectionChangeEventHandler, 
                                             int filterNumber, int FilterType)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.Name = "CBOX_Filter_" + filterNumber + "_Type";
            comboBox.Width = 95;
            Canvas.SetLeft(comboBox, 65);
            Canvas.SetTop(comboBox, 25);
            ComboBoxItem item;
            item = new ComboBoxItem(); item.Content = "0 - NONE"; item.ToolTip = "No filter"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "1 – LPF1"; item.ToolTip = "1st order low pass"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "2 – LPF2";  item.ToolTip = "2nd order low pass"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "3 – LPF3"; item.ToolTip = "2nd order low pass with zero"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "4 – LDLG1"; item.ToolTip = "1st order Lead/Lag"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "5 – LDLG2"; item.ToolTip = "2nd order Lead/Lag"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "6 – LDLG1FP"; item.ToolTip = "1st order Lead/Lag type 2"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "7 – LDLG2FP"; item.ToolTip = "2nd order Lead/Lag type 2"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "8 – NOTCH"; item.ToolTip = "Notch filter"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "9 – CLDLG"; item.ToolTip = "Complex Lead/Lag"; comboBox.Items.Add(item);
            item = new ComboBoxItem(); item.Content = "Unknown"; item.ToolTip = "Unknown"; comboBox.Items.Add(item);

            // Attached before SelectedIndex is set below, so the caller's handler already fires
            // for the initial selection.
            comboBox.SelectionChanged += selectionChangeEventHandler;

            // Each filter owns a block of five "Def" slots starting at (filterNumber-1)*5+1; for
            // filter 2 the type goes to slot 6 and its parameters to slots 7 to 10.
            int filterType = (filterNumber-1) * 5 + 1;
            string controlString = "PosFiltDef";
            if (FilterType == 3)
                controlString = "PosFiltDef";
            if (FilterType == 2)
                controlString = "VelFiltDef";
            if (FilterType == 1)
                controlString = "CurrFiltDef";

            UIDataControlsInteractionWithController.Services services = new UIDataControlsInteractionWithController.Services();
            services.AddToMessagesList(controlString + "[" + filterType.ToString() + "]", comboBox,
                                        false, ref commandsList, ref commandStringToControl);

            // Moving from no selection to index 0 raises SelectionChanged while the combo box is
            // not yet on any canvas.
            comboBox.SelectedIndex = 0;

            return comboBox;
        }




        /// <summary>
        /// Registers the text box under the same "Def" command family as the combo box, one slot
        /// past the type for each parameter number.
        /// </summary>
        private TextBox CreateParamTextBox(ref List<string> commandsList,
                                             ref Dictionary<string,Control> commandStringToControl,
                                            System.Windows.Input.KeyEventHandler keyUpHandler, 
                                            int filterNumber, int paramNumber, double left, int FilterType)
        {
            TextBox textBox = new TextBox();
            textBox.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            textBox.FontSize = 12;
            System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
            // Only the background colour is set from the settings; font and size match the labels
            // and check box.
            textBox.Background = 
                (System.Windows.Media.Brush)bc.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_Transparent);

            // The "_Param_N" suffix pairs this box with its label for SetParemByNumber.
            textBox.Name = "TBOX_Filter_" + filterNumber.ToString() + "_Param_" + paramNumber.ToString();
            textBox.Width = 85;
            textBox.KeyUp += keyUpHandler;
            Canvas.SetLeft(textBox, left);
            Canvas.SetTop(textBox, 25);
            

            // Worked example: filter 1, param 3 gives 1 + 3 = 4, so "PosFiltDef[4]"; filter 2,
            // param 4 gives 6 + 4 = 10.
            int filterType = (filterNumber-1) * 5 + 1;
            filterType += paramNumber;

            string controlString = "PosFiltDef";
            if (FilterType == 3)
                controlString = "PosFiltDef";
            if (FilterType == 2)
                controlString = "VelFiltDef";
            if (FilterType == 1)
                controlString = "CurrFiltDef";

            UIDataControlsInteractionWithController.Services services = new UIDataControlsInteractionWithController.Services();
            services.AddToMessagesList(controlString + "[" + filterType.ToString() + "]", textBox,
                                        false, ref commandsList, ref commandStringToControl);

            return textBox;
        }

		/// <summary>
		/// Shows, relabels and hides the four parameter fields to match the selected filter type.
		/// By default it also turns the combo text RoyalBlue; the builder passes false for the
		/// initial layout.
		/// </summary>
		public void SelectionChangedHandler(ComboBox comboBox, Boolean isChangeForegroundColor = true)
        {
            if (isChangeForegroundColor)
            {
                comboBox.Foreground = Brushes.RoyalBlue;
            }

            // A combo box that is not yet in a canvas, as during CreateComboBox, leaves this
            // method with only the colour change.
            Canvas parentCanvas = comboBox.Parent as Canvas;
            if (parentCanvas == null)
            {
                return;
            }

            // Every listed case sets all four fields, so switching types never leaves a stale
            // field visible. Index 10 ("Unknown") or -1 falls to default and leaves the fields as
            // they were.
            switch (comboBox.SelectedIndex)
            {
                case 0:     // No filter
                    SetParemByNumber(false, 1, "", "", parentCanvas);
                    SetParemByNumber(false, 2, "", "", parentCanvas);
                    SetParemByNumber(false, 3, "", "", parentCanvas);
                    SetParemByNumber(false, 4, "", "", parentCanvas);
                    break;

                case 1:     // 0 and 1 for paramter 1            Param_1     = Pole [Hz]
                    SetParemByNumber(true, 1, "Pole", "[Hz]", parentCanvas);
                    SetParemByNumber(false, 2, "", "", parentCanvas);
                    SetParemByNumber(false, 3, "", "", parentCanvas);
                    SetParemByNumber(false, 4, "", "", parentCanvas);
                    break;

                case 2:     // 0 ,1 and 2 for parameters 1 and 2 Param_1_ = Pole [Hz];    Param_2 = Damping[%]
                    SetParemByNumber(true, 1, "Pole", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 2, "Damping", "[%]", parentCanvas);
                    SetParemByNumber(false, 3, "", "", parentCanvas);
                    SetParemByNumber(false, 4, "", "", parentCanvas);
                    break;
                    
                    
                case 3:     // Paramters 1,  2 and 3             Param_1 = Pole [Hz];   Param_2= Damping[%];   Param_3= Zero [Hz]
                    SetParemByNumber(true, 1, "Pole", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 2, "Damping", "[%]", parentCanvas);
                    SetParemByNumber(true, 3, "Zero", "[Hz]", parentCanvas); 
                    SetParemByNumber(false, 4, "", "", parentCanvas);
                    break;

                // The order differs from type 1: here field 1 is the zero and field 2 the pole, so
                // the same text box holds a different quantity after switching between these
                // types.
                case 4:     // Paramters 1 and  2                    Param_1 = Zero [Hz];   Param_2= Pole  [Hz]

                    SetParemByNumber(true, 1, "Zero", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 2, "Pole", "[Hz]", parentCanvas);
                    SetParemByNumber(false, 3, "", "", parentCanvas);
                    SetParemByNumber(false, 4, "", "", parentCanvas);
                    break;

                case 5:     // All parameters                        Param_1 = Zero1 [Hz];  Param_2= Zero2 [Hz];  Param_3= Pole1 [Hz];   Param_4= Pole2 [Hz]
                    SetParemByNumber(true, 1, "Zero1", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 2, "Zero2", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 3, "Pole1", "[Hz]", parentCanvas); 
                    SetParemByNumber(true, 4, "Pole2", "[Hz]", parentCanvas);
                    break;

                case 6:     // 0, 1 and 2  for parameters  1 and 2   Param_1 = Pole [Hz];   Param_2=Phase [deg]
                    SetParemByNumber(true, 1, "Pole", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 2, "Phase", "[deg]", parentCanvas);
                    SetParemByNumber(false, 3, "", "", parentCanvas);
                    SetParemByNumber(false, 4, "", "", parentCanvas);
                    break;

                case 7:     // All parameters                        Param_1 = Pole1 [Hz];  Param_2= Phase1 [deg];  Param_3= Pole2 [Hz];   Param_4= Phase2 [deg]
                    SetParemByNumber(true, 1, "Pole1", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 2, "Phase1", "[deg]", parentCanvas);
                    SetParemByNumber(true, 3, "Pole2", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 4, "Phase2", "[deg]", parentCanvas);
                    break;

                case 8:     // All parameters                        Param_1 = Freq. [Hz];  Param_2= Depth [db];  Param_3= Width [Hz] 
                    SetParemByNumber(true, 1, "Freq.", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 2, "Depth", "[db]", parentCanvas);
                    SetParemByNumber(true, 3, "Width", "[Hz]", parentCanvas);
                    SetParemByNumber(false, 4, "", "", parentCanvas);
                    break;

                case 9:     // All parameters                        Param_1 = Zero [Hz];  Param_2= Damping [%];  Param_3= Pole [Hz]  Param_4= Damping [%]
                    SetParemByNumber(true, 1, "Zero", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 2, "Damping", "[%]", parentCanvas);
                    SetParemByNumber(true, 3, "Pole", "[Hz]", parentCanvas);
                    SetParemByNumber(true, 4, "Damping", "[%]", parentCanvas);
                    break;

                default:
                    break;
            }
        }



        /// <summary>
        /// Applies one parameter field's state to every canvas child whose name contains "_Param_"
        /// plus paramNumber, which is the field's label and text box.
        /// </summary>
        private void SetParemByNumber(bool isEnabled, int paramNumber, string toolTip, string unitsDescription, Canvas parentCanvas)
        {
            foreach (Control control in parentCanvas.Children)
            {
                // Controls given an empty name, such as the "Type:" label, never match.
                if (control.Name.Contains("_Param_" + paramNumber.ToString()))
                {
                    // Set visibility
                    if (isEnabled)
                    {
                        control.Visibility = System.Windows.Visibility.Visible;

                        // Set range for hz text boxes
                        if (control is TextBox)
                        {
                            // Only Hz fields get scaling instructions: factor 100 each way with
                            // "F02" format, per the existing note that Hz goes over the link
                            // multiplied by 100.
                            if (unitsDescription.Contains("Hz"))
                            {
                                // Hz = 1% * hz (0.01)          Hz sent with x100
                                MessageHandlingInstructions messageHandlingInstructions = new MessageHandlingInstructions(
                                    100, MessageHandlingInstructionsFactorTypes.DivideByFactor, 
                                    100, MessageHandlingInstructionsFactorTypes.DuplicateByFactor,
                                    "F02");
                                control.DataContext = messageHandlingInstructions;
                            }
                            else
                            {
                               // Clearing is needed because a text box can switch from Hz to
                               // another unit; e.g. field 2 is "Pole [Hz]" for type 4 but "Damping
                               // [%]" for type 2, and would otherwise keep the Hz scaling.
                               control.DataContext = null;
                            }
                        }
                    }
                    else
                    {
                        // A hidden field keeps its text and DataContext; only its visibility
                        // changes.
                        control.Visibility = System.Windows.Visibility.Hidden;
                    }

                    // The label shows the name and unit joined by a space, e.g. "Pole [Hz]";
                    // disabled fields get a single space.
                    if (control is Label)
                    {
                        ((Label)control).Content = toolTip + " " +  unitsDescription;
                    }
                }
            }
        }
    }
}
