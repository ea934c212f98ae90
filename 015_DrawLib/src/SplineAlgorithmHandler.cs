/*
 * Turns a master/slave table into slave values at evenly spaced master steps. Start copies the
 * slave list and lets GetSlops add end slopes for a clamped spline. It then builds the master
 * steps with GetMasterGapsList from the first to the last master value, passes both to
 * CubicSpline.Calculate, and rounds the first result list to whole numbers. Invalid input shows a
 * warning dialog and returns null. The step list goes back through the out parameter so the caller
 * can pair it with the returned values.
 */
using System.Collections.Generic;
using System.Windows;
using GeneralServicesForTools;
using SelneNia;

namespace DrawLib
{
    public class SplineAlgorithmHandler
    {
        public List<double> Start(List<double> master, List<double> slave, string masterGapStr, bool isNaturalSpline, string rightSlopStr, string leftSlopStr, out List<double> masterSubs)
        {
            masterSubs = null;

            if (master.Count == 0 || slave.Count == 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(12), MessBoxShowData.Instance.GetDataDescriptionByCode(119), EDialogTheme.ERROR, "", "", false);
                return null;
            }

            double rightSlop, leftSlop;
            // Works on a copy so that inserting the slopes does not grow the caller's slave list.
            double[] _slaveRaw = new double[slave.Count];
            slave.CopyTo(_slaveRaw);
            List<double> _slave = System.Linq.Enumerable.ToList(_slaveRaw);

            try
            {
                // GetSlops signals a bad slope by throwing InvalidCastException after it has
                // already shown its warning; here that becomes a null return.
                GetSlops(isNaturalSpline, rightSlopStr, leftSlopStr, ref _slave, out rightSlop, out leftSlop);
            }
            catch (System.InvalidCastException)
            {
                return null;
            }


            masterSubs = GetMasterGapsList(master[0], master[master.Count - 1], masterGapStr);
            if (masterSubs == null)
            {
                return null;
            }

            CubicSpline cubicSpline = new CubicSpline();
            List<List<double>> result = cubicSpline.Calculate(master, _slave, masterSubs);
            List<double> slaveSubs = result[0];
            for (int i = 0; i < slaveSubs.Count; i++)
            {
                double value = slaveSubs[i];
                // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes
                // 4.
                value = System.Math.Round(value);
                slaveSubs[i] = value;
            }

            return slaveSubs;
        }

        /// <summary>
        /// For a clamped spline, puts the left slope first and the right slope last in the slave
        /// list. A natural spline leaves both slopes at 0 and the list unchanged.
        /// </summary>
        private void GetSlops(bool isNaturalSpline, string rightSlopStr, string leftSlopStr, ref List<double> slave, out double rightSlop, out double leftSlop)
        {
            rightSlop = 0;
            leftSlop = 0;

            if (isNaturalSpline) // If Slope Spline is natural, nesseccary slop values already exist
            {
                return;
            }

            bool result = double.TryParse(rightSlopStr, out rightSlop);
            if (!result)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(12), MessBoxShowData.Instance.GetDataDescriptionByCode(117), EDialogTheme.ERROR, "", "", false);
                throw new System.InvalidCastException();
            }

            result = double.TryParse(leftSlopStr, out leftSlop);
            if (!result)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(12), MessBoxShowData.Instance.GetDataDescriptionByCode(117), EDialogTheme.ERROR, "", "", false);
                throw new System.InvalidCastException();
            }

            slave.Insert(0, leftSlop);
            slave.Add(rightSlop);
        }

        /// <summary>
        /// Steps from the first master value by the parsed gap while the value stays at or below
        /// the last, so the last point is included only when it lands on a step. For example, first
        /// 0, last 25 and gap 10 give 0, 10, 20. The gap must be a non-zero whole number, so "2.5"
        /// fails to parse.
        /// </summary>
        private List<double> GetMasterGapsList(double firstMasterValue, double lastMasterValue, string masterGapStr)
        {
            int val;
            bool isParsed = int.TryParse(masterGapStr, out val);

            if (!isParsed || val == 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(12), MessBoxShowData.Instance.GetDataDescriptionByCode(118), EDialogTheme.ERROR, "", "", false);
                return null;
            }

            // A negative gap such as -10 is used as 10, so the loop still moves toward the last
            // value.
            val = System.Math.Abs(val); // val will be a positive value

            List<double> masterSubs = new List<double>();
            double masterVal = firstMasterValue;
            while (masterVal <= lastMasterValue)
            {
                masterSubs.Add(masterVal);
                masterVal = masterVal + val;
            }

            return masterSubs;
        }
    }
}
