using System;

namespace alroVel.Route
{
	/// <summary>
	/// Riding physics: rolling, climbing and air resistance of rider and bike.
	/// </summary>
	public static class dravivioRouteMath
	{
		private const double GRAVITY = 9.81, ROLLING_RESISTANCE = 0.004, AIR_DRAG = 0.5 * 1.2 * 0.4;

		/// <summary>
		/// The speed in m/s at which the power (W) covers the resistance of the mass (kg) on the
		/// slope (%), found by bisection.
		/// </summary>
		public static double GetSpeedFromWat(double wat, double kg, double slope)
		{
			double angle = Math.Atan(slope / 100);
			double force = kg * GRAVITY * (ROLLING_RESISTANCE * Math.Cos(angle) + Math.Sin(angle));
			double low = 0, high = 30;
			for (int i = 0; i < 40; i++)
			{
				double v = (low + high) / 2;
				if (AIR_DRAG * v * v * v + force * v < wat)
					low = v;
				else
					high = v;
			}
			return low;
		}
	}
}
