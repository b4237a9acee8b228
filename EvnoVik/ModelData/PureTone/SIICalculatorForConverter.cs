namespace EvnoVik.ModelData.PureTone
{

    using System.Collections.Generic;


    /// <summary>
    /// Calculates normal and unmasked SII, which is required to convert pure tone data
    /// from old to new.
    /// The class has public methods for SII calculation
    /// </summary>
    public class SIICalculatorForConverter : SIICalculator
    {
        public SIICalculatorForConverter(PureToneDataPureToneTest hlTest): base(hlTest)
        {
        }


        #region Public methods

        /// <summary>
        /// Returns -1 when the base criteria reject the points or the computed SII is negative, so
        /// callers never see a negative value other than -1.
        /// </summary>
        public double CalculateSII(EarSide earSide, bool forNormalDB)
        {
            // Starts at double.MinValue so a skipped calculation falls through to the -1 result
            // below.
            double resultSII = double.MinValue;
            List<AudTonePointRecord> points = null;

            if (GetPointsForACPtaCalculationDifferentDB(earSide, siiUsedFrequencies, forNormalDB, SiiCiteria, out points)) //do recalculation
            {
                List<XYPoint> xypoints = ProcessPointsForSiiCalculation(points);
                resultSII = DoSIICalculation(xypoints, null);
            }

            if (resultSII < 0) 
                return -1; 
            return resultSII;
        }        
        #endregion
    }
}
