/*
 * Describes one audiogram line between two DataPosition points for an ear side, with a color, a
 * dash style and a text tag. The tag is built from the side, the curve type and both endpoints'
 * coordinates. The constructor stores the side and points first, because SetTag reads them to fill
 * the tag. IsSamePosition compares two lines end to end through DataPosition.IsSamePosition.
 */
namespace EvnoVik
{
    #region LinePosition

    /// <summary>
    /// Creates audiogram line position
    /// </summary>
    /// 
    public class LinePosition
    {
        #region Constructor
        /// <summary>
        /// Create coordinate positions for a line.
        /// </summary>
        /// <param name="startPoint">Coordinates of the line starting point</param>
        /// <param name="endPoint">Coordinates of the line ending point</param>
        public LinePosition(EarSide earSide,
                            DataPosition startPoint,
                            DataPosition endPoint,
                            string curveType,
                            bool blackSF,
                            bool bilateral,
                            System.Drawing.Color color,
                            bool dashed = false)
        {
            Side = earSide;
            StartingPoint = startPoint;
            EndingPoint = endPoint;
            // This must follow the assignments above, because SetTag reads Side and both points,
            // and null points would throw here.
            Tag = SetTag(blackSF, bilateral, curveType);

            strCurveType = curveType;
            LineColor = color;
            Dashed = dashed;
        }
        #endregion

        private const string monoTagFormat = "{0} {1}_({2}, {3})_({4}, {5})";
        /// <summary>
        /// The side appears twice in this format, once before BlackSF and once before the curve.
        /// </summary>
        private const string blackTagFormat = "{0} BlackSF_{0} {1}_({2}, {3})_({4}, {5})";
        private const string BilateralFormat = "{0} Bilateral_{0} {1}_({2}, {3})_({4}, {5})";

        #region Properties

        public DataPosition StartingPoint { get;  private set; }

        public DataPosition EndingPoint { get; private set; }

        public EarSide Side { get; private set; }

        public string Tag { get; private set; }

        private string strCurveType = string.Empty;
        public bool IsBCOrBCForheadLine
        {
            // Matching is exact and case-sensitive, so "bc" gives false.
            get { return !string.IsNullOrEmpty(strCurveType) && (strCurveType == "BC" || strCurveType == "BCForehead"); }
        }

        public System.Drawing.Color LineColor { get; private set; }

        public bool Dashed { get; private set; }

        #endregion

        public bool IsSamePosition(LinePosition other)
        {
            // Direction matters, so a line whose start and end are swapped is not the same
            // position.
            if (this.StartingPoint.IsSamePosition(other.StartingPoint) &&
                this.EndingPoint.IsSamePosition(other.EndingPoint))
            {
                return true;
            }

            return false;
        }

        public string SetTag(bool blackSF, bool bilateral, string curve)
        {
            string tagFormat = monoTagFormat;

            // Bilateral takes precedence over blackSF, so with both true the Bilateral format is
            // used.
            if (bilateral)
            {
                tagFormat = BilateralFormat;
            }
            else
            {
                if (blackSF)
                {
                    tagFormat = blackTagFormat;
                }
            }

            // For curve "AC" and points (250, 40) to (500, 50), the mono format gives the side's
            // name followed by "AC_(250, 40)_(500, 50)".
            return string.Format(tagFormat,
                        new object[] { this.Side,
                                        curve,
                                        this.StartingPoint.X,
                                        this.StartingPoint.Y,
                                        this.EndingPoint.X,
                                        this.EndingPoint.Y });

        }

    }
    #endregion

}
