/*
 * Converts between a controller sample on a 0 to 4096 scale and degrees, using a logarithm one way
 * and an exponential the other way. Both directions use the same constants.
 */
using System;

namespace GeneralServices
{
	public class TemperatureValuesConverter
	{
		const double NOMINAL_RESISTANCE = 5000.0;
		const double BETA = 3435.0;
		const double DIVIDER_RESISTANCE = 5110.0;

		public static double ControllerSamplesToDegrees (double controllerSample)
		{
			double T;
			double RT;
			double Ratio;
			double lnRatio;

			RT = 1.0 - (controllerSample / 4096.0);
			Ratio = (DIVIDER_RESISTANCE / NOMINAL_RESISTANCE) * controllerSample / (4096.0 * RT);

			lnRatio = Math.Log (Ratio);

			T = 1.0 / ((lnRatio / BETA) + (1.0 / (273.0 + 25.0)));

			T = T - 273.0;

			return T;
		}

		public static double DegreesToControllerSamples (double tempInDegree)
		{
			double	resistance;
			double	temp;

			resistance = NOMINAL_RESISTANCE * Math.Exp (BETA * (1.0 / (tempInDegree + 273.0) - 1.0 / (273.0 + 25.0)));
			temp = 3.3 * resistance / (resistance + DIVIDER_RESISTANCE);

			// Multiplying by 3.3 and then dividing by it cancels out, so the result is
			// resistance/(resistance+DIVIDER_RESISTANCE)*4096. At 25 degrees, the exponent is 0, so
			// resistance is 5000 and the result is about 2025.8.
			temp /= 3.3;
			temp *= 4096.0;

			return temp;
		}

	}
}
