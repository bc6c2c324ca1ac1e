using System.Collections.Generic;
using UnityEngine;

namespace BMCommon
{
    public static class BMTool
    {
        private const float MILLIMETER_PER_INCH = 25.4f;
        private const int ARC_SEGMENTS = 4;

        private static int seed;

        /// <summary>
        /// The whole state of the generator behind Rand: setting a saved value continues its sequence.
        /// </summary>
        public static int Seed
        {
            get { return seed; }
            set { seed = value; }
        }

        /// <summary>
        /// A number from min up to max, max excluded, from a linear congruential generator.
        /// </summary>
        public static int Rand(int min, int max)
        {
            seed = unchecked(seed * 1103515245 + 12345);
            int value = (seed >> 16) & 0x7FFF;
            return min + value % (max - min);
        }

        public static float ConvertMillimeterToWorldLength(Camera camera, float millimeter)
        {
            return ConvertPixelToWorldLength(camera, millimeter / MILLIMETER_PER_INCH * Screen.dpi);
        }

        /// <summary>
        /// Screen pixels to world units for an orthographic camera that spans the screen's height.
        /// </summary>
        public static float ConvertPixelToWorldLength(Camera camera, float pixel)
        {
            return pixel * camera.orthographicSize * 2f / Screen.height;
        }

        public static void ConvertToNonTransparent(Texture2D texture)
        {
            // The share caller goes on with a texture that failed to build.
            if (texture == null)
            {
                return;
            }
            Color[] pixels = texture.GetPixels();
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i].a = 1f;
            }
            texture.SetPixels(pixels);
            texture.Apply();
        }

        /// <summary>
        /// The outline of the union of the cells: cell (x, y) is a square of side blockScale centred on
        /// (x, y) * blockScale. The outline lies on the cells' edges, has its corners rounded by
        /// radius and is drawn as a line of lineWidth centred on it.
        /// </summary>
        public static Mesh CreateBoundMeshFromBlocks(Point[] blocks, float blockScale, float border, float radius, float lineWidth, float uvScale, LineOffset borderOffset, LineOffset lineOffset)
        {
            List<List<Vector2>> loops = new List<List<Vector2>>();
            foreach (List<Point> outline in GetOutlines(blocks))
            {
                List<Vector2> corners = new List<Vector2>();
                foreach (Point corner in outline)
                {
                    corners.Add(new Vector2((corner.x - 0.5f) * blockScale, (corner.y - 0.5f) * blockScale));
                }
                loops.Add(corners);
            }
            return CreateLineMesh(loops, radius, lineWidth, uvScale);
        }

        public static Mesh CreateBoundMeshFromRect(Rect rect, float lineWidth, float radius, float uvScale, LineOffset lineOffset)
        {
            List<Vector2> corners = new List<Vector2>();
            corners.Add(new Vector2(rect.x, rect.y));
            corners.Add(new Vector2(rect.x + rect.width, rect.y));
            corners.Add(new Vector2(rect.x + rect.width, rect.y + rect.height));
            corners.Add(new Vector2(rect.x, rect.y + rect.height));

            List<List<Vector2>> loops = new List<List<Vector2>>();
            loops.Add(corners);
            return CreateLineMesh(loops, radius, lineWidth, uvScale);
        }

        private static bool HasCell(Point[] blocks, int x, int y)
        {
            foreach (Point block in blocks)
            {
                if (block.x == x && block.y == y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The closed outlines of the cells, counter-clockwise, as the lattice corners where they
        /// turn. Corner (x, y) is the lower left corner of cell (x, y).
        /// </summary>
        private static List<List<Point>> GetOutlines(Point[] blocks)
        {
            // Each border edge of a cell that has no neighbour across it, with the cell on its left.
            Dictionary<Point, List<Point>> edges = new Dictionary<Point, List<Point>>();
            foreach (Point b in blocks)
            {
                if (!HasCell(blocks, b.x, b.y - 1))
                {
                    AddEdge(edges, new Point(b.x, b.y), new Point(b.x + 1, b.y));
                }
                if (!HasCell(blocks, b.x + 1, b.y))
                {
                    AddEdge(edges, new Point(b.x + 1, b.y), new Point(b.x + 1, b.y + 1));
                }
                if (!HasCell(blocks, b.x, b.y + 1))
                {
                    AddEdge(edges, new Point(b.x + 1, b.y + 1), new Point(b.x, b.y + 1));
                }
                if (!HasCell(blocks, b.x - 1, b.y))
                {
                    AddEdge(edges, new Point(b.x, b.y + 1), new Point(b.x, b.y));
                }
            }

            List<List<Point>> outlines = new List<List<Point>>();
            while (edges.Count > 0)
            {
                List<Point> path = new List<Point>();
                Point start = new List<Point>(edges.Keys)[0];
                Point current = start;
                do
                {
                    path.Add(current);
                    List<Point> ends = edges[current];
                    Point next = ends[ends.Count - 1];
                    ends.RemoveAt(ends.Count - 1);
                    if (ends.Count == 0)
                    {
                        edges.Remove(current);
                    }
                    current = next;
                }
                while (!current.Equals(start));

                // Only the corners where the outline turns are kept.
                List<Point> corners = new List<Point>();
                for (int i = 0; i < path.Count; i++)
                {
                    Point prev = path[(i + path.Count - 1) % path.Count];
                    Point next = path[(i + 1) % path.Count];
                    if (prev.x != next.x && prev.y != next.y)
                    {
                        corners.Add(path[i]);
                    }
                }
                outlines.Add(corners);
            }
            return outlines;
        }

        private static void AddEdge(Dictionary<Point, List<Point>> edges, Point from, Point to)
        {
            List<Point> ends;
            if (!edges.TryGetValue(from, out ends))
            {
                ends = new List<Point>();
                edges[from] = ends;
            }
            ends.Add(to);
        }

        /// <summary>
        /// A strip of quads along each closed loop, its corners rounded; u runs along the line
        /// (uvScale repeats a unit) and v across it.
        /// </summary>
        private static Mesh CreateLineMesh(List<List<Vector2>> loops, float radius, float lineWidth, float uvScale)
        {
            float halfWidth = lineWidth * 0.5f;

            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();

            foreach (List<Vector2> corners in loops)
            {
                List<Vector2> path = RoundCorners(corners, radius);
                float distance = 0f;
                for (int i = 0; i <= path.Count; i++)
                {
                    Vector2 point = path[i % path.Count];
                    Vector2 prev = path[(i + path.Count - 1) % path.Count];
                    Vector2 next = path[(i + 1) % path.Count];
                    if (i > 0)
                    {
                        distance += Vector2.Distance(prev, point);
                    }

                    Vector2 normalIn = Outward(prev, point);
                    Vector2 normalOut = Outward(point, next);
                    Vector2 miter = normalIn + normalOut;
                    miter = miter * (1f / miter.magnitude);
                    // Longer at a turn so that the line keeps its width along both sides.
                    float scale = 1f / (miter.x * normalIn.x + miter.y * normalIn.y);

                    int first = vertices.Count;
                    vertices.Add(new Vector3(point.x - miter.x * halfWidth * scale, point.y - miter.y * halfWidth * scale, 0f));
                    vertices.Add(new Vector3(point.x + miter.x * halfWidth * scale, point.y + miter.y * halfWidth * scale, 0f));
                    uvs.Add(new Vector2(distance * uvScale, 0f));
                    uvs.Add(new Vector2(distance * uvScale, 1f));

                    if (i > 0)
                    {
                        // Clockwise as the camera sees them, inner then outer rail.
                        triangles.Add(first - 2);
                        triangles.Add(first + 1);
                        triangles.Add(first - 1);
                        triangles.Add(first - 2);
                        triangles.Add(first);
                        triangles.Add(first + 1);
                    }
                }
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            return mesh;
        }

        /// <summary>
        /// Replaces each corner by an arc of radius (at most half the shorter side next to it).
        /// </summary>
        private static List<Vector2> RoundCorners(List<Vector2> corners, float radius)
        {
            List<Vector2> path = new List<Vector2>();
            for (int i = 0; i < corners.Count; i++)
            {
                Vector2 prev = corners[(i + corners.Count - 1) % corners.Count];
                Vector2 corner = corners[i];
                Vector2 next = corners[(i + 1) % corners.Count];
                float lengthIn = Vector2.Distance(prev, corner);
                float lengthOut = Vector2.Distance(corner, next);
                float r = Mathf.Min(radius, Mathf.Min(lengthIn, lengthOut) * 0.5f);
                if (r <= 0f)
                {
                    AddPoint(path, corner);
                    continue;
                }

                Vector2 dirIn = (corner - prev) * (1f / lengthIn);
                Vector2 dirOut = (next - corner) * (1f / lengthOut);
                Vector2 from = corner - dirIn * r;
                Vector2 center = from + dirOut * r;
                float angleFrom = Mathf.Atan2(from.y - center.y, from.x - center.x);
                Vector2 to = corner + dirOut * r;
                float angleTo = Mathf.Atan2(to.y - center.y, to.x - center.x);
                float sweep = angleTo - angleFrom;
                if (sweep > Mathf.PI)
                {
                    sweep -= Mathf.PI * 2f;
                }
                else if (sweep < -Mathf.PI)
                {
                    sweep += Mathf.PI * 2f;
                }
                for (int k = 0; k <= ARC_SEGMENTS; k++)
                {
                    float angle = angleFrom + sweep * k / ARC_SEGMENTS;
                    AddPoint(path, new Vector2(center.x + r * Mathf.Cos(angle), center.y + r * Mathf.Sin(angle)));
                }
            }
            // Arcs that meet halfway along a side share that point.
            if (Vector2.Distance(path[path.Count - 1], path[0]) < 0.0001f)
            {
                path.RemoveAt(path.Count - 1);
            }
            return path;
        }

        private static void AddPoint(List<Vector2> path, Vector2 point)
        {
            if (path.Count == 0 || Vector2.Distance(path[path.Count - 1], point) >= 0.0001f)
            {
                path.Add(point);
            }
        }

        private static Vector2 Outward(Vector2 from, Vector2 to)
        {
            float length = Vector2.Distance(from, to);
            return new Vector2((to.y - from.y) / length, -(to.x - from.x) / length);
        }
    }
}
