
/*
 * Holds one plotted audiogram point: its X and Y, a tag, an optional bitmap, display offsets,
 * visibility and three line indices. The four-argument constructor sets every default, and the
 * longer one chains to it and then overrides the offsets and creation index. Tags beginning with
 * the Weber test name pin Y to 125. BuildClusterTag replaces the tag with a coordinate-and-count
 * label, and IsSamePosition detects overlapping points by X and Y alone.
 */
using System;

namespace EvnoVik
{
    #region DataPosition
    public class DataPosition
    {
        #region Construction
        /*****************************************************************************************
        * Constructor for the Audiogram DataPosition class
        * assigns a given point data coordinates
        * 
        * 2.5.0.0 Created.
        * 2.5.0.2 Update: Visible set to true as a default.  
        * 
        ******************************************************************************************/
        public DataPosition(int x, int y,
                            int creationIndex,
                            string tag,
                            int xAxisOffset,
                            int yAxisOffset,
                            System.Drawing.Bitmap img)
            : this(x, y, tag, img)
        {

            // This runs after the chained constructor has zeroed the offsets, so these values
            // replace those defaults.
            XAxisOffset = xAxisOffset;
            YAxisOffset = yAxisOffset;
            this.CreationIndex = creationIndex;
        }

        public DataPosition(int x, int y, string tag, System.Drawing.Bitmap img)
        {
            this.X = x;
            this.Y = y;

            // Place all weber results on the x-axis.
            if (tag.StartsWith(AudTestType.Weber.ToString()))
            {
                // The incoming y is discarded for any tag that starts with the Weber name,
                // whatever suffix follows, because the check is a prefix test.
                this.Y = 125;
            }

            this.Tag = tag;
            this.Image = img;

            XAxisOffset = 0;
            YAxisOffset = 0;

            Visible = true;
            LineIndexL = -1;
            LineIndexH = -1;
            LineGroupIndex = -1;

        }

        #endregion

        #region Properties
        public int CreationIndex { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int XAxisOffset { get; set; }    // Currently only used for screening mode results when more than 1 result are placed at the same spot.

        public int YAxisOffset { get; set; }

        public double ImageCenterX
        {
            get
            {
                // Integer division happens before conversion to double, so a 15-pixel-wide image
                // gives 7, not 7.5; with no image the result is -1.
                return this.Image != null ? Image.Size.Width / 2 : -1;
            }
        }

        public double ImageCenterY
        {
            get
            {
                return this.Image != null ? Image.Size.Height / 2 : -1;
            }
        }

        public bool Visible { get; set; }

        public string Tag { get; set; }


        public int LineIndexL { get; set; } // For connecting L and M.

        public int LineIndexH { get; set; } // For connecting M and H.

        public int LineGroupIndex { get; set; } // For different lines

        #endregion

        #region Methods
        public string BuildClusterTag(int numberOfOverlaps)
        {
            string clusterTag = "";

            clusterTag = string.Format("({0}, {1}) count {2}",
                                        this.X,
                                        this.Y,
                                        numberOfOverlaps);

            // The old tag is overwritten and lost; for X 250, Y 40 and 3 overlaps it becomes
            // "(250, 40) count 3".
            this.Tag = clusterTag;

            return clusterTag;
        }

        public bool IsSamePosition(DataPosition other)
        {
            // Offsets, tag and image are ignored, so points drawn apart by offsets still match;
            // other must not be null.
            if ((this.X == other.X) && (this.Y == other.Y))
            {
                return true;
            }

            return false;
        }

        #endregion

        public System.Drawing.Bitmap Image { get; set; }
    }
    #endregion
} // namespace EvnoVik
