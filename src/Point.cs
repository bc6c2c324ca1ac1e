using System;

namespace BMCommon
{
    /// <summary>
    /// A cell of a grid, in whole cells.
    /// </summary>
    [Serializable]
    public struct Point
    {
        public int x;
        public int y;

        public Point(int _x, int _y)
        {
            x = _x;
            y = _y;
        }
    }
}
