/*
 * Converts angles between radians and degrees; π radians gives 180.
 */
using System;
using UnityEngine;

public partial class MathUtil
{
	public static double RadianToDegree(double angle)
	{
		return angle * (180.0 / Math.PI);
	}

	public static double DegreeToRadian(double angle)
	{
		return angle * (Math.PI / 180.0);
	}

}
