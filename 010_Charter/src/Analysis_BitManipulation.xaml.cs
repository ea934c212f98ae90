/*
 * Derives a new data vector from an existing one by treating each sample as a 32-bit unsigned
 * value, applying a bit mask, and optionally combining the result with a constant. The mask is
 * kept in step between the TBOX_BitsValue text box and thirty-two bit labels (LABLE_Byte_n_Bit_m):
 * typing a number rewrites the labels, and clicking a label or LED rebuilds the number from the
 * labels. On the add-vector click, GetVectorData sends every sample of the chosen vector through
 * GetBitHandling and then, unless the first operator entry is selected, through
 * GetConstantHandling. The resulting list is handed to Analysis_Base, which also fills the source
 * combo box and holds GraphParent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SelneNia;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;
using SynoFen;


namespace Charter
{
    /// <summary>
    /// Interaction logic for Analysis_BitManipulation.xaml
    /// </summary>
    public partial class Analysis_BitManipulation : UserControl, AnalysisUserControlInterface
    {
        /// <summary>
        /// Shared helper that this control delegates to for filling source combo boxes, adding new
        /// vectors and storing GraphParent.
        /// </summary>
        private Analysis_Base m_Analysis_Base;
        /// <summary>
        /// Combo boxes that m_Analysis_Base fills with data sources; here it holds only
        /// CBOX_VectorToManipulate.
        /// </summary>
        private List<ComboBox> m_DataSourceComboLists;

        public Analysis_BitManipulation()
        {
            InitializeComponent();

            m_Analysis_Base = new Analysis_Base();

            m_DataSourceComboLists = new List<ComboBox>();
            m_DataSourceComboLists.Add(CBOX_VectorToManipulate);
        }

        void CBOX_MathOperation2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCBOX_MathOperation2();
        }

        /// <summary>
        /// Shows the constant box and its label for any operator but "None", and puts the operator
        /// symbol between them; item text not listed in the switch leaves the symbol as it was.
        /// </summary>
        void SetCBOX_MathOperation2()
        {
            if (this.CBOX_MathOperation2.SelectedIndex < 0)
            {
                return;
            }
            // TBOX_Constant can still be null if the selection changes while the control is being
            // built, so the method stops there rather than throw.
            if (this.TBOX_Constant == null)
            {
                return;
            }

            // The item texts must match the case strings exactly, since this switch and the one in
            // GetConstantHandling both key on them.
            string mathhOperator = (string)((ComboBoxItem)this.CBOX_MathOperation2.SelectedItem).Content;
            if (mathhOperator == "None")
            {
                this.TBOX_Constant.Visibility = Visibility.Hidden;
                this.LABLE_Constant.Visibility = Visibility.Hidden;
            }
            else
            {
                this.TBOX_Constant.Visibility = Visibility.Visible;
                this.LABLE_Constant.Visibility = Visibility.Visible;

            }

            switch (mathhOperator)
            {
                case "None":
                    this.LABLE_MathOperator2.Content = "";
                    break;
                case "Add":
                    this.LABLE_MathOperator2.Content = "+";
                    break;
                case "Subtract":
                    this.LABLE_MathOperator2.Content = "-";
                    break;
                case "Multiply":
                    this.LABLE_MathOperator2.Content = "*";
                    break;
                case "Divide":
                    this.LABLE_MathOperator2.Content = "/";
                    break;
                case "Bitwise OR":
                    this.LABLE_MathOperator2.Content = "|";
                    break;
                case "Bitwise AND":
                    this.LABLE_MathOperator2.Content = "&";
                    break;
                case "Bitwise XOR":
                    this.LABLE_MathOperator2.Content = "^";
                    break;
            }
        }

        /// <summary>
        /// Returns null when no vector is chosen; otherwise returns one output value per input
        /// sample, in the same order.
        /// </summary>
        protected List<double> GetVectorData()
        {
            List<double> newData = new List<double>();

            ComboBoxItem item = (ComboBoxItem)this.CBOX_VectorToManipulate.SelectedItem;
            // With no vector chosen (no selection or the "Select a vector" placeholder) there is
            // no data, and AddNewVector adds nothing.
            ChartDataSource vectorToManipulate = item == null ? null : item.Content as ChartDataSource;
            if (vectorToManipulate == null)
            {
                return null;
            }

            for (int i = 0; i < vectorToManipulate.Data.Count; i++)
            {
                double handledData = GetBitHandling(vectorToManipulate.Data[i]);
                // Index 0 of the operator combo skips the constant step, so the output is just the
                // masked value.
                if (this.CBOX_MathOperation2.SelectedIndex != 0)
                {
                    // The cast is exact, because GetBitHandling returns a whole UInt32 value held
                    // in a double.
                    handledData = GetConstantHandling((UInt32)handledData);
                }

                newData.Add(handledData);
            }

            return newData;
        }

        /// <summary>
        /// Reads the mask from the text box on every call, so a mask edited during the loop would
        /// take effect from the next sample on.
        /// </summary>
        double GetBitHandling(double data)
        {
            UInt32 bitSum = 0;
            // An empty or unparsable mask, including one above 4294967295, leaves bitSum at 0.
            UInt32.TryParse(this.TBOX_BitsValue.Text, out bitSum);

            // Convert.ToUInt32 rounds to the nearest integer, with halves going to even. Negative
            // samples, or samples of 2^32 and above, throw OverflowException; the add-vector click
            // catches it and adds no vector.
            UInt32 data1 = Convert.ToUInt32(data);

            // Example with mask 240 (0xF0) and sample 300 (0x12C): index 0 keeps only the masked
            // bits, 0x12C & 0xF0 = 0x20 = 32. With a zero mask every sample becomes 0.
            if (this.CBOX_BitOperation.SelectedIndex == 0)
            {
                //this is the AND operator and the and bits vector
                //and since this is the high logic there is no need to change it to lower logic
                data1 = data1 & bitSum;
            }
            else if (this.CBOX_BitOperation.SelectedIndex == 1)
            {
                data1 = data1 & bitSum;

                //this is the AND operator and the shift it to the first high logic
                for (int j = 0; j < sizeof(UInt32) * 8; j++)
                {
                    // The loop stops at the lowest set bit, so the masked field is moved down to
                    // bit 0: 0xA0 shifts five times to 5. A zero value runs all 32 passes and
                    // stays 0.
                    if ((data1 & 0x01) == 0x01)
                    {
                        break;
                    }
                    data1 = data1 >> 1;
                }
            }
            else if (this.CBOX_BitOperation.SelectedIndex == 2)
            {
                // XOR with all ones inverts the mask, so this branch clears the chosen bits and
                // keeps the rest: 300 (0x12C) with mask 0xF0 gives 0x10C = 268. A zero mask leaves
                // the value unchanged.
                UInt32 data1_lowLogic = bitSum ^ 0xFFFFFFFF;
                data1 = data1 & data1_lowLogic;
            }

            // Any other bit-operation index, including -1, returns the rounded sample unchanged.
            data = data1;

            return data;
        }

        double GetConstantHandling(UInt32 bitHandledValue)
        {
            double constant = 0;
            // Dispatcher.Invoke reads the text on the control's own thread and runs at once when
            // already on it. Empty or unparsable text leaves the constant at 0.
            this.TBOX_Constant.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    Double.TryParse(this.TBOX_Constant.Text, out constant);
                }));

            string mathhOperator = (string)((ComboBoxItem)this.CBOX_MathOperation2.SelectedItem).Content;
            switch (mathhOperator)
            {
                case "None":
                    break;

                case "Add":
                    // The arithmetic cases work in double, so there is no unsigned wrap: 5 - 8
                    // gives -3 and 4000000000 * 2 gives 8000000000.
                    constant = bitHandledValue + constant;
                    break;

                case "Subtract":
                    constant = bitHandledValue - constant;
                    break;

                case "Multiply":
                    constant = bitHandledValue * constant;
                    break;

                case "Divide":
                    // A zero divisor skips the division, and the sample comes out as 0 because
                    // constant is still 0.
                    if (constant != 0)
                    {
                        constant = bitHandledValue / constant;
                    }
                    break;

                case "Bitwise OR":
                    // Casting the constant to UInt32 drops its fraction, so a constant of 3.9 acts
                    // as 3 and 12 | 3 gives 15.
                    constant = bitHandledValue | (UInt32)constant;
                    break;

                case "Bitwise AND":
                    constant = bitHandledValue & (UInt32)constant;
                    break;

                case "Bitwise XOR":
                    constant = bitHandledValue ^ (UInt32)constant;
                    break;
            }

            return constant;
        }

        /// <summary>
        /// Refills the source combo box through m_Analysis_Base so it lists the current data
        /// sources.
        /// </summary>
        public void SetDataSourceList()
        {
            this.m_Analysis_Base.SetDataSourceList(this.m_DataSourceComboLists);
        }

        private void BTN_AddVector_Click(object sender, RoutedEventArgs e)
        {
            List<double> newData;
            // A sample that cannot become a UInt32 abandons the whole vector, so no partial result
            // is added.
            try
            {
                newData = this.GetVectorData();
            }
            catch (OverflowException)
            {
                return;
            }
            // newData is null when no source vector is chosen; the new vector takes its name from
            // the name text box.
            this.m_Analysis_Base.AddNewVector(newData, this.TBOX_NewVercorName.Text, this.m_DataSourceComboLists);
        }

        /// <summary>
        /// Passes straight through to m_Analysis_Base, which keeps the value.
        /// </summary>
        public string GraphParent
        {
            get { return m_Analysis_Base.GraphParent; }
            set { m_Analysis_Base.GraphParent = value; }
        }

        /// <summary>
        /// Unparsable label text counts as 0. This code writes only "0" or "1" into the labels, so
        /// after it has run each label yields 0 or 1.
        /// </summary>
        UInt32 GetBitValue(Label label)
        {
            UInt32 number = 0;

            label.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    UInt32.TryParse((string)label.Content, out number);
                }));

            return number;
        }

        /// <summary>
        /// Builds the mask from the labels: label Byte_n_Bit_m supplies bit 8*(n-1)+(m-1), so
        /// Byte_1_Bit_1 is bit 0 and Byte_4_Bit_8 is bit 31.
        /// </summary>
        UInt32 GetLedsSumming()
        {
            UInt32 number = 0;

            UInt32 Logic_Leds_0 = GetBitValue(LABLE_Byte_1_Bit_1);
            UInt32 Logic_Leds_1 = GetBitValue(LABLE_Byte_1_Bit_2);
            UInt32 Logic_Leds_2 = GetBitValue(LABLE_Byte_1_Bit_3);
            UInt32 Logic_Leds_3 = GetBitValue(LABLE_Byte_1_Bit_4);
            UInt32 Logic_Leds_4 = GetBitValue(LABLE_Byte_1_Bit_5);
            UInt32 Logic_Leds_5 = GetBitValue(LABLE_Byte_1_Bit_6);
            UInt32 Logic_Leds_6 = GetBitValue(LABLE_Byte_1_Bit_7);
            UInt32 Logic_Leds_7 = GetBitValue(LABLE_Byte_1_Bit_8);
            UInt32 Logic_Leds_8 = GetBitValue(LABLE_Byte_2_Bit_1);
            UInt32 Logic_Leds_9 = GetBitValue(LABLE_Byte_2_Bit_2);
            UInt32 Logic_Leds_10 = GetBitValue(LABLE_Byte_2_Bit_3);
            UInt32 Logic_Leds_11 = GetBitValue(LABLE_Byte_2_Bit_4);

            UInt32 Logic_Leds_12 = GetBitValue(LABLE_Byte_2_Bit_5);
            UInt32 Logic_Leds_13 = GetBitValue(LABLE_Byte_2_Bit_6);
            UInt32 Logic_Leds_14 = GetBitValue(LABLE_Byte_2_Bit_7);
            UInt32 Logic_Leds_15 = GetBitValue(LABLE_Byte_2_Bit_8);
            UInt32 Logic_Leds_16 = GetBitValue(LABLE_Byte_3_Bit_1);
            UInt32 Logic_Leds_17 = GetBitValue(LABLE_Byte_3_Bit_2);
            UInt32 Logic_Leds_18 = GetBitValue(LABLE_Byte_3_Bit_3);
            UInt32 Logic_Leds_19 = GetBitValue(LABLE_Byte_3_Bit_4);
            UInt32 Logic_Leds_20 = GetBitValue(LABLE_Byte_3_Bit_5);
            UInt32 Logic_Leds_21 = GetBitValue(LABLE_Byte_3_Bit_6);

            UInt32 Logic_Leds_22 = GetBitValue(LABLE_Byte_3_Bit_7);
            UInt32 Logic_Leds_23 = GetBitValue(LABLE_Byte_3_Bit_8);
            UInt32 Logic_Leds_24 = GetBitValue(LABLE_Byte_4_Bit_1);
            UInt32 Logic_Leds_25 = GetBitValue(LABLE_Byte_4_Bit_2);
            UInt32 Logic_Leds_26 = GetBitValue(LABLE_Byte_4_Bit_3);
            UInt32 Logic_Leds_27 = GetBitValue(LABLE_Byte_4_Bit_4);
            UInt32 Logic_Leds_28 = GetBitValue(LABLE_Byte_4_Bit_5);
            UInt32 Logic_Leds_29 = GetBitValue(LABLE_Byte_4_Bit_6);
            UInt32 Logic_Leds_30 = GetBitValue(LABLE_Byte_4_Bit_7);
            UInt32 Logic_Leds_31 = GetBitValue(LABLE_Byte_4_Bit_8);

            // With every label at 0 or 1 each term lands in its own bit, so the sum equals a
            // bitwise OR: Byte_1_Bit_1 and Byte_2_Bit_1 set give 1 + 256 = 257. The shifts are on
            // UInt32, so bit 31 gives 0x80000000.
            number = Logic_Leds_0
            + (Logic_Leds_1 << 1)
            + (Logic_Leds_2 << 2)
            + (Logic_Leds_3 << 3)
            + (Logic_Leds_4 << 4)
            + (Logic_Leds_5 << 5)
            + (Logic_Leds_6 << 6)
            + (Logic_Leds_7 << 7)
            + (Logic_Leds_8 << 8)
            + (Logic_Leds_9 << 9)
            + (Logic_Leds_10 << 10)
            + (Logic_Leds_11 << 11)
            + (Logic_Leds_12 << 12)
            + (Logic_Leds_13 << 13)
            + (Logic_Leds_14 << 14)
            + (Logic_Leds_15 << 15)
            + (Logic_Leds_16 << 16)
            + (Logic_Leds_17 << 17)
            + (Logic_Leds_18 << 18)
            + (Logic_Leds_19 << 19)
            + (Logic_Leds_20 << 20)
            + (Logic_Leds_21 << 21)
            + (Logic_Leds_22 << 22)
            + (Logic_Leds_23 << 23)
            + (Logic_Leds_24 << 24)
            + (Logic_Leds_25 << 25)
            + (Logic_Leds_26 << 26)
            + (Logic_Leds_27 << 27)
            + (Logic_Leds_28 << 28)
            + (Logic_Leds_29 << 29)
            + (Logic_Leds_30 << 30)
            + (Logic_Leds_31 << 31);

            return number;
        }

        /// <summary>
        /// Reverses GetLedsSumming: each label is set to "1" or "0" by testing the bit it stands
        /// for.
        /// </summary>
        void SetLogLedsAcordingToNumber(int number)
        {
            SetBitAcordingToNumber(LABLE_Byte_1_Bit_1, number, 0x01);
            SetBitAcordingToNumber(LABLE_Byte_1_Bit_2, number, 0x02);
            SetBitAcordingToNumber(LABLE_Byte_1_Bit_3, number, 0x04);
            SetBitAcordingToNumber(LABLE_Byte_1_Bit_4, number, 0x08);
            SetBitAcordingToNumber(LABLE_Byte_1_Bit_5, number, 0x10);
            SetBitAcordingToNumber(LABLE_Byte_1_Bit_6, number, 0x20);
            SetBitAcordingToNumber(LABLE_Byte_1_Bit_7, number, 0x40);
            SetBitAcordingToNumber(LABLE_Byte_1_Bit_8, number, 0x80);

            SetBitAcordingToNumber(LABLE_Byte_2_Bit_1, number, 0x100);
            SetBitAcordingToNumber(LABLE_Byte_2_Bit_2, number, 0x200);
            SetBitAcordingToNumber(LABLE_Byte_2_Bit_3, number, 0x400);
            SetBitAcordingToNumber(LABLE_Byte_2_Bit_4, number, 0x800);
            SetBitAcordingToNumber(LABLE_Byte_2_Bit_5, number, 0x1000);
            SetBitAcordingToNumber(LABLE_Byte_2_Bit_6, number, 0x2000);
            SetBitAcordingToNumber(LABLE_Byte_2_Bit_7, number, 0x4000);
            SetBitAcordingToNumber(LABLE_Byte_2_Bit_8, number, 0x8000);

            SetBitAcordingToNumber(LABLE_Byte_3_Bit_1, number, 0x10000);
            SetBitAcordingToNumber(LABLE_Byte_3_Bit_2, number, 0x20000);
            SetBitAcordingToNumber(LABLE_Byte_3_Bit_3, number, 0x40000);
            SetBitAcordingToNumber(LABLE_Byte_3_Bit_4, number, 0x80000);
            SetBitAcordingToNumber(LABLE_Byte_3_Bit_5, number, 0x100000);
            SetBitAcordingToNumber(LABLE_Byte_3_Bit_6, number, 0x200000);
            SetBitAcordingToNumber(LABLE_Byte_3_Bit_7, number, 0x400000);
            SetBitAcordingToNumber(LABLE_Byte_3_Bit_8, number, 0x800000);

            SetBitAcordingToNumber(LABLE_Byte_4_Bit_1, number, 0x1000000);
            SetBitAcordingToNumber(LABLE_Byte_4_Bit_2, number, 0x2000000);
            SetBitAcordingToNumber(LABLE_Byte_4_Bit_3, number, 0x4000000);
            SetBitAcordingToNumber(LABLE_Byte_4_Bit_4, number, 0x8000000);
            SetBitAcordingToNumber(LABLE_Byte_4_Bit_5, number, 0x10000000);
            SetBitAcordingToNumber(LABLE_Byte_4_Bit_6, number, 0x20000000);
            SetBitAcordingToNumber(LABLE_Byte_4_Bit_7, number, 0x40000000);
            SetBitAcordingToNumber(LABLE_Byte_4_Bit_8, number, 0x80000000);
        }

        void SetBitAcordingToNumber(Label label, int number, UInt32 searechedBit)
        {
            label.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    // int & UInt32 is worked out as long; a negative number gains extra bits only
                    // above bit 31, so -2147483648 still sets Byte_4_Bit_8 through 0x80000000.
                    if ((number & searechedBit) == searechedBit)
                    {
                        label.Content = "1";
                    }
                    else
                    {
                        label.Content = "0";
                    }
                }));
        }

        //this is the logs Leds
        private void LABLE_ByteBit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Label bitToToggle = sender as Label;
            if (bitToToggle == null)
            {
                return;
            }

            // "0" or unparsable content becomes "1", and any other number becomes "0".
            bitToToggle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    int Logic_Leds = 0;
                    Int32.TryParse((string)bitToToggle.Content, out Logic_Leds);
                    if (Logic_Leds == 0)
                    {
                        bitToToggle.Content = "1";
                    }
                    else
                    {
                        bitToToggle.Content = "0";
                    }
                }));

            // Rebuilds the decimal mask from all 32 labels. Setting Text in code raises no KeyUp,
            // so the labels are not rewritten in turn.
            this.TBOX_BitsValue.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    this.TBOX_BitsValue.Text = GetLedsSumming().ToString();
                }));
        }

        private void LED_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Led bitToToggle = sender as Led;
            if (bitToToggle == null)
            {
                return;
            }

            // The colour check compares against Brushes.Green by reference, so any other brush
            // toggles to green.
            bitToToggle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    if (bitToToggle.LedColor == Brushes.Green)
                    {
                        bitToToggle.LedColor = Brushes.White;
                    }
                    else
                    {
                        bitToToggle.LedColor = Brushes.Green;
                    }
                    bitToToggle.InvalidateVisual();
                }));

            // The value written back comes from the bit labels alone; the LED colour does not
            // enter it.
            this.TBOX_BitsValue.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    this.TBOX_BitsValue.Text = GetLedsSumming().ToString();
                }));
        }

        private void TBOX_BitsValue_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and left Shift are ignored, so moving focus with them leaves the labels alone.
            if ((e.Key == Key.Tab) || (e.Key == Key.LeftShift))
            {
                return;
            }

            UInt32 num = 0;
            // Empty text or a value above 4294967295 parses as 0, which clears every label.
            UInt32.TryParse(this.TBOX_BitsValue.Text, out num);

            // The unchecked cast keeps the bit pattern: 4294967295 becomes -1, which sets all 32
            // labels to "1".
            SetLogLedsAcordingToNumber(unchecked((int)num));
        }

        private void TBOX_BitsValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each text input is checked; marking a rejected input
            // handled keeps it out of the box.
            bool isValid = CynevexGeneralServices.IsThisCharValidForUInt(e.Text.ToCharArray()[0]);
            if (!isValid)
            {
                e.Handled = true;
            }
        }

        private void TBOX_Constant_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same filter for the constant box, using the check for characters allowed in a
            // double.
            bool isValid = CynevexGeneralServices.IsThisCharValidForDouble(e.Text.ToCharArray()[0]);
            if (!isValid)
            {
                e.Handled = true;
            }
        }

    }
}
