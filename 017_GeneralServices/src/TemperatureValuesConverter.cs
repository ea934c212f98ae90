/*
 * Converts between a controller sample on a 0 to 4096 scale and degrees, using a logarithm one way
 * and an exponential the other way. Both directions use the same constants.
 */
using System;

namespace GeneralServices
{
	public class TemperatureValuesConverter
	{
		const double VALUE1 = 5000.0;
		const double VALUE2 = 3435.0;
		const double VALUE3 = 5110.0;

		public static double ControllerSamplesToDegrees (double controllerSample)
		{
			double T;
			double RT;
			double Ratio;
			double lnRatio;

			RT = 1.0 - (controllerSample / 4096.0);
			Ratio = (VALUE3 / VALUE1) * controllerSample / (4096.0 * RT);

			lnRatio = Math.Log (Ratio);

			T = 1.0 / ((lnRatio / VALUE2) + (1.0 / (273.0 + 25.0)));

			T = T - 273.0;

			return T;
		}

		public static double DegreesToControllerSamples (double tempInDegree)
		{
			double	our;
			double	temp;

			our = VALUE1 * Math.Exp (VALUE2 * (1.0 / (tempInDegree + 273.0) - 1.0 / (273.0 + 25.0)));
			temp = 3.3 * our / (our + VALUE3);

			// Multiplying by 3.3 and then dividing by it cancels out, so the result is
			// our/(our+VALUE3)*4096. At 25 degrees, the exponent is 0, so our is 5000 and the
			// result is about 2025.8.
			temp /= 3.3;
			temp *= 4096.0;

			return temp;
		}

	}
}
