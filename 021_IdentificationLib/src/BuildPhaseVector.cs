/*
 * Unwraps a sequence of phase angles in degrees so it has no 360-degree jumps, by summing wrapped
 * step differences from an adjusted start value.
 */
namespace IdentificationLib
{
    using System.Collections.Generic;

    public class BuildPhaseVector
    {
        private List<double> GetFinalPhaseVector(List<double> originalPhase, List<double> phaseDeltaVector)
        {
            List<double> list = new List<double>();
            double item = originalPhase[0];
            // A positive start is shifted down one turn, so 10 becomes -350. An empty input list
            // throws here, on the first index access.
            if (originalPhase[0] > 0.0)
            {
                item -= 360.0;
            }
            list.Add(item);
            for (int i = 0; i < phaseDeltaVector.Count; i++)
            {
                item = list[list.Count - 1] + phaseDeltaVector[i];
                list.Add(item);
            }
            return list;
        }

        private List<double> GetPhaseDeltaVector(List<double> originalPhase)
        {
            List<double> list = new List<double>();
            for (int i = 0; i < (originalPhase.Count - 1); i++)
            {
                // A step beyond half a turn is taken the short way round: 170 to -170 gives -340,
                // which wraps to +20. A step of exactly 180 or -180 is kept as it is.
                double phaseDelta = originalPhase[i + 1] - originalPhase[i];
                if (phaseDelta < 0.0)
                {
                    if (phaseDelta < -180.0)
                    {
                        phaseDelta += 360.0;
                    }
                }
                else if (phaseDelta > 180.0)
                {
                    phaseDelta -= 360.0;
                }
                list.Add(phaseDelta);
            }
            return list;
        }

        public List<double> RecalculatePhase(List<double> originalPhase)
        {
            List<double> phaseDeltaVector = this.GetPhaseDeltaVector(originalPhase);
            return this.GetFinalPhaseVector(originalPhase, phaseDeltaVector);
        }
    }
}
