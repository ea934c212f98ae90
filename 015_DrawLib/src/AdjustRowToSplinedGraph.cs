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

            // When the flag is set, the first and last entries are removed from the caller's own
            // list rather than a copy. With a single entry, the second RemoveAt gets index -1 and
            // throws.
            if (isNotMaturalInterpolation)
            {
                slaveValuesRaw.RemoveAt(0);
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
