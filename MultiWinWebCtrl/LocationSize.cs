/*
 * Pairs a screen point with a size so both can be passed as one object.
 */
using System.Drawing;

namespace MultiWinWebCtrl
{
    public class LocationSize
    {
        public Point Location;
        public Size Size;
        public LocationSize(Point location, Size size)
        {
            Location = location;
            Size = size;
        }
    }
}
