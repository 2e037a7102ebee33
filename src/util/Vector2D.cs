/*
 * Holds a mutable pair of integer x and y values.
 */
namespace util
{
    public class Vector2D
    {
        public int x_;
        public int y_;

        public Vector2D(int x, int y)
        {
            x_ = x;
            y_ = y;
        }
    }
}
