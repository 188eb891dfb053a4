/*
 * Static numeric helpers for null-aware subtraction and multiplication of boxed doubles, unit
 * conversion through a measure's base unit, chart grid ticks and step sizes, a weighted average
 * over an object list, and generation of a name not yet used in a list.
 */
using System;

namespace Kernel
{
  using Kernel.Data;

	public static class Calculator
	{
		public static object Sub(object aSource, object aValue)
		{
			if (aSource == null && aValue == null) return null;
			if (aValue == null) return aSource;

			// Null counts as missing: only aValue null returns aSource, and only aSource null
			// gives -aValue. Non-null arguments must be boxed doubles, because unboxing any other
			// type throws InvalidCastException.
			return aSource == null ? -(double)aValue: (double)aSource - (double)aValue;
		}

		public static object Mul(object aValue1, object aValue2)
		{
			if (aValue1 == null ||
				aValue2 == null) return null;

			return (double)aValue1 * (double)aValue2;
		}

		public static double ConvertValue(DataManager aDataManager, long aMeasure, long aInMU, 
			long aOutMU, double aValue)
		{
			Measure lMeasure = 
				aDataManager.GetObjects("DM_Measures").GetObject(aMeasure) as Measure;

			aValue = (lMeasure.MeasureUnits.GetObject(aInMU) as MeasureUnit).ToBase(aValue);
			aValue = (lMeasure.MeasureUnits.GetObject(aOutMU) as MeasureUnit).FromBase(aValue);

			return aValue;
		}

    public static double GetNextGridValue(double aSource, double aStep)
    {
      double lValue = aSource;
      // Gives the next multiple of aStep above aSource: 3.2 with step 0.5 gives floor(6.4)+1 = 7,
      // so 3.5. The tolerance check adds one more step when rounding leaves the result equal to
      // the source.
      aSource = (Math.Floor(aSource / aStep) + 1) * aStep;

      if (Math.Abs(aSource - lValue) <= 0.000001)
        aSource += aStep;

      return aSource;
    }

    public static double GetStepSize(double aFrom, double aTo, double aMaxCount)
    {
      double lMax = aTo - aFrom;
      double lStep = Math.Log10((aTo - aFrom) / aMaxCount);
      lStep = Math.Floor(lStep);
      lStep = Math.Pow(10, lStep);
      int lStepIndex = 0;
      double[] lStepTable = { 2.5, 2, 2 };

      // Starts at the power of ten not above range/aMaxCount and grows by 2.5, 2, 2 in turn,
      // giving 1, 2.5, 5, 10 multiples: 0..1000 with 7 starts at 100, then tries 250, which fits.
      while ((lMax / lStep) > aMaxCount)
      {
        lStep *= lStepTable[lStepIndex];
        lStepIndex++;

        if (lStepIndex > 2) 
          lStepIndex = 0;
      }

      return lStep;
    }

    public static double GetWeightedAverage(DMObjectList aList, string aWeight, string aValue)
    {
      int lWeightIndex = aList.Descriptor.Entity_2.Attributes[aWeight].Index;
      int lValueIndex = aList.Descriptor.Entity_2.Attributes[aValue].Index;
      double lAverage = 0;
      double lSumm = 0;
      object lValue, lWeight;

      foreach (DMObject lObject in aList)
      {
        lValue = lObject.GetSourceValue(lValueIndex, true);
        lWeight = lObject.GetSourceValue(lWeightIndex, true);

        // Objects missing a value or a weight are skipped; values 10 and 20 with weights 1 and 3
        // give 70/4 = 17.5, and a zero total weight returns 0.
        if (lValue != null && lWeight != null)
        {
          lAverage += (double)lValue * (double)lWeight;
          lSumm += (double)lWeight;
        }
      }

      if (lSumm != 0) return lAverage / lSumm;
      else            return 0;
    }

    public static double LinearInterpolation(double x1, double y1, double x2, double y2, double x)
    {
      return (y2 * (x - x1) + y1 * (x2 - x)) / (x2 - x1);
    }

    public static string GetUniqueName(string aFormatName, DMObjectList aList, string aCode)
    {
      Kernel.Description.Attribute lAttr = aList.Descriptor.Entity_2.Attributes[aCode];
      string lValue = String.Format(aFormatName, "");
      int lIndex = 0;

      for (int i = 0; i < aList.Count; i++)
      {
        if (lValue.Equals(aList[i].GetValue(lAttr, true)))
        {
          lIndex++;
          lValue = String.Format(aFormatName, lIndex);
          // Setting i to -1 restarts the scan, so each new candidate is checked against every
          // item; with "Layer" and "Layer1" present, the format "Layer{0}" yields "Layer2".
          i = -1;
        }
      }

      return lValue;
    }
	}
}
