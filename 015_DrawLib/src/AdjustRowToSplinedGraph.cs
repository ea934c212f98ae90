/*
 * Takes raw and splined master/slave series and returns a list of slave values, or null when the
 * raw slave list or the splined master list is null or empty.
 */
using System.Collections.Generic;
using System.Windows;
using GeneralServicesForTools;
using SelneNia;

namespace DrawLib
{
    public class AdjustRowToSplinedGraph
    {
        public List<double> Adjust(List<double> slaveValuesRaw, List<double> masterValuesRaw, List<double> slaveValuesSplined, List<double> masterSubsSplined, bool isNotMaturalInterpolation)
        {
            if (slaveValuesRaw == null || masterSubsSplined == null || slaveValuesRaw.Count == 0 || masterSubsSplined.Count == 0)
            {
                return null;
            }

            // When the flag is set, the first and last entries are removed from a copy of the
            // list, so the caller's own list is left as it is. With a single entry, only that
            // entry is removed.
            if (isNotMaturalInterpolation)
            {
                slaveValuesRaw = new List<double>(slaveValuesRaw);
                slaveValuesRaw.RemoveAt(0);
                if (slaveValuesRaw.Count > 0)
                    slaveValuesRaw.RemoveAt(slaveValuesRaw.Count - 1);
            }


            List<double> resultSlaveValues = new List<double>();
            for (int i = 0; i < slaveValuesSplined.Count; i++)
            {

            }

            return resultSlaveValues;
        }
    }
}
