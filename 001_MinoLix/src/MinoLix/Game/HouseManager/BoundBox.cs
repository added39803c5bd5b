/*
 * Computes the axis-aligned bounds of a set of 2D points and exposes the four corners, the four
 * edge midpoints and the center. The names treat smaller y as up, so UpLeft is (minX, minY) and
 * DownRight is (maxX, maxY).
 */
using UnityEngine;
namespace MinoLix.Game.HouseManager
{
     public struct BoundBox
    {
        public Vector2 UpLeft;
        public Vector2 UpRight;
        public Vector2 DownLeft;
        public Vector2 DownRight;
        public Vector2 Up;
        public Vector2 Down;
        public Vector2 Left;
        public Vector2 Right;
        public Vector2 Center;

        public BoundBox(Vector2[] vertices)
        {
            // An empty array puts every point at zero; a null array throws when Length is read.
            if (vertices.Length == 0)
            {
                UpLeft = Vector2.zero;
                UpRight = Vector2.zero;
                DownLeft = Vector2.zero;
                DownRight = Vector2.zero;
                Up = Vector2.zero;
                Down = Vector2.zero;
                Left = Vector2.zero;
                Right = Vector2.zero;
                Center = Vector2.zero;
                return;
            }
            Vector2 point = vertices[0];
            float maxX = point.x;
            float minX = point.x;
            float maxY = point.y;
            float minY = point.y;

            // A point replaces a current extreme only when it passes it by more than EPSINON, so
            // near-equal values keep the earlier one.
            foreach (Vector2 vec2 in vertices)
            {
                if (vec2.x - maxX > EPSINON)
                {
                    maxX = vec2.x;
                }
                if (minX - vec2.x > EPSINON)
                {
                    minX = vec2.x;
                }
                if (vec2.y - maxY > EPSINON)
                {
                    maxY = vec2.y;
                }
                if (minY - vec2.y > EPSINON)
                {
                    minY = vec2.y;
                }
            }
            UpLeft = new Vector2(minX, minY);
            UpRight = new Vector2(maxX, minY);
            DownLeft = new Vector2(minX, maxY);
            DownRight = new Vector2(maxX, maxY);
            // Example: points (0,0), (4,2) and (1,6) give minX 0, maxX 4, minY 0 and maxY 6, so Up
            // is (2,0), Right is (4,3) and Center is (2,3).
            Up = new Vector2((minX + maxX) / 2, minY);
            Down = new Vector2((minX + maxX) / 2, maxY);
            Left = new Vector2(minX, (minY + maxY) / 2);
            Right = new Vector2(maxX, (minY + maxY) / 2);
            Center = new Vector2((minX + maxX) / 2, (minY + maxY) / 2);

        }
        const float EPSINON = 0.00001f;
    }
}
