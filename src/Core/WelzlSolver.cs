using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Smallest sphere enclosing a set of 3D points (Welzl's algorithm, in its iterative form with
    /// up to four boundary points). UvFlattenMapper uses it on triangle normals: the centre is the
    /// projection direction of an island and the radius its angular spread.
    /// </summary>
    public class WelzlSolver
    {
        /// <summary>
        /// Relative tolerance of the containment test, so that points on the sphere found by
        /// rounding count as inside.
        /// </summary>
        const double Tolerance = 1e-9;

        /// <summary>
        /// Fixed seed, so the same input always gives the same order and the same result bits.
        /// </summary>
        const int ShuffleSeed = 7919;

        struct Sphere
        {
            public double X, Y, Z, R2;

            public Sphere(double x, double y, double z, double r2)
            {
                X = x;
                Y = y;
                Z = z;
                R2 = r2;
            }

            public bool Contains(Point p)
            {
                double dx = p.X - X, dy = p.Y - Y, dz = p.Z - Z;
                return dx * dx + dy * dy + dz * dz <= R2 * (1.0 + Tolerance) + 1e-12;
            }
        }

        struct Point
        {
            public double X, Y, Z;

            public Point(double x, double y, double z)
            {
                X = x;
                Y = y;
                Z = z;
            }
        }

        Vector3 center = Vector3.zero;
        float radius = 0f;

        /// <summary>
        /// Solves for the given points; the list is not changed. An empty list gives centre zero
        /// and radius zero.
        /// </summary>
        public void Solve(List<Vector3> points)
        {
            int count = points == null ? 0 : points.Count;
            if (count == 0)
            {
                center = Vector3.zero;
                radius = 0f;
                return;
            }

            Point[] p = new Point[count];
            for (int i = 0; i < count; i++)
            {
                p[i] = new Point(points[i].x, points[i].y, points[i].z);
            }

            // A random order gives the expected linear running time; the result does not depend
            // on the order.
            System.Random random = new System.Random(ShuffleSeed);
            for (int i = count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                Point t = p[i];
                p[i] = p[j];
                p[j] = t;
            }

            Sphere s = FromPoint(p[0]);
            for (int i = 1; i < count; i++)
            {
                if (s.Contains(p[i])) continue;
                // p[i] lies on the boundary of the smallest sphere of p[0..i].
                s = FromPoint(p[i]);
                for (int j = 0; j < i; j++)
                {
                    if (s.Contains(p[j])) continue;
                    // p[i] and p[j] lie on the boundary.
                    s = FromTwo(p[i], p[j]);
                    for (int k = 0; k < j; k++)
                    {
                        if (s.Contains(p[k])) continue;
                        // p[i], p[j] and p[k] lie on the boundary.
                        s = FromThree(p[i], p[j], p[k]);
                        for (int l = 0; l < k; l++)
                        {
                            if (s.Contains(p[l])) continue;
                            // Four boundary points fix the sphere.
                            s = FromFour(p[i], p[j], p[k], p[l]);
                        }
                    }
                }
            }

            center = new Vector3((float)s.X, (float)s.Y, (float)s.Z);
            radius = (float)System.Math.Sqrt(s.R2);
        }

        public Vector3 GetCenter()
        {
            return center;
        }

        public float GetRadius()
        {
            return radius;
        }

        static Sphere FromPoint(Point a)
        {
            return new Sphere(a.X, a.Y, a.Z, 0.0);
        }

        static Sphere FromTwo(Point a, Point b)
        {
            double x = (a.X + b.X) * 0.5, y = (a.Y + b.Y) * 0.5, z = (a.Z + b.Z) * 0.5;
            double dx = a.X - x, dy = a.Y - y, dz = a.Z - z;
            return new Sphere(x, y, z, dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// Smallest sphere through three points: its centre is their circumcentre, in their plane.
        /// Collinear points fall back to the sphere on the farthest pair.
        /// </summary>
        static Sphere FromThree(Point a, Point b, Point c)
        {
            double ux = b.X - a.X, uy = b.Y - a.Y, uz = b.Z - a.Z;
            double vx = c.X - a.X, vy = c.Y - a.Y, vz = c.Z - a.Z;
            double wx = uy * vz - uz * vy, wy = uz * vx - ux * vz, wz = ux * vy - uy * vx;
            double uu = ux * ux + uy * uy + uz * uz;
            double vv = vx * vx + vy * vy + vz * vz;
            double ww = wx * wx + wy * wy + wz * wz;

            if (ww <= 1e-18 * uu * vv || ww == 0.0)
            {
                return FarthestPair(a, b, c);
            }

            // centre - a = ((|u|^2 v - |v|^2 u) x w) / (2 |w|^2)
            double qx = uu * vx - vv * ux, qy = uu * vy - vv * uy, qz = uu * vz - vv * uz;
            double ox = (qy * wz - qz * wy) / (2.0 * ww);
            double oy = (qz * wx - qx * wz) / (2.0 * ww);
            double oz = (qx * wy - qy * wx) / (2.0 * ww);
            return new Sphere(a.X + ox, a.Y + oy, a.Z + oz, ox * ox + oy * oy + oz * oz);
        }

        /// <summary>
        /// Sphere through four points (their circumsphere). Coplanar points fall back to the
        /// smallest sphere enclosing all four, found among the pair and triple spheres.
        /// </summary>
        static Sphere FromFour(Point a, Point b, Point c, Point d)
        {
            double ux = b.X - a.X, uy = b.Y - a.Y, uz = b.Z - a.Z;
            double vx = c.X - a.X, vy = c.Y - a.Y, vz = c.Z - a.Z;
            double tx = d.X - a.X, ty = d.Y - a.Y, tz = d.Z - a.Z;
            double uu = ux * ux + uy * uy + uz * uz;
            double vv = vx * vx + vy * vy + vz * vz;
            double tt = tx * tx + ty * ty + tz * tz;

            // v x t, t x u, u x v
            double vtx = vy * tz - vz * ty, vty = vz * tx - vx * tz, vtz = vx * ty - vy * tx;
            double tux = ty * uz - tz * uy, tuy = tz * ux - tx * uz, tuz = tx * uy - ty * ux;
            double uvx = uy * vz - uz * vy, uvy = uz * vx - ux * vz, uvz = ux * vy - uy * vx;
            double det = ux * vtx + uy * vty + uz * vtz;

            double scale = System.Math.Sqrt(uu * vv * tt);
            if (System.Math.Abs(det) <= 1e-12 * scale || det == 0.0)
            {
                return SmallestOfFour(a, b, c, d);
            }

            double ox = (uu * vtx + vv * tux + tt * uvx) / (2.0 * det);
            double oy = (uu * vty + vv * tuy + tt * uvy) / (2.0 * det);
            double oz = (uu * vtz + vv * tuz + tt * uvz) / (2.0 * det);
            return new Sphere(a.X + ox, a.Y + oy, a.Z + oz, ox * ox + oy * oy + oz * oz);
        }

        static Sphere FarthestPair(Point a, Point b, Point c)
        {
            Sphere ab = FromTwo(a, b);
            Sphere bc = FromTwo(b, c);
            Sphere ca = FromTwo(c, a);
            Sphere s = ab;
            if (bc.R2 > s.R2) s = bc;
            if (ca.R2 > s.R2) s = ca;
            return s;
        }

        static Sphere SmallestOfFour(Point a, Point b, Point c, Point d)
        {
            Point[] q = { a, b, c, d };
            Sphere best = new Sphere(0.0, 0.0, 0.0, double.PositiveInfinity);
            for (int i = 0; i < 4; i++)
            {
                for (int j = i + 1; j < 4; j++)
                {
                    best = PickSmaller(best, FromTwo(q[i], q[j]), q);
                    for (int k = j + 1; k < 4; k++)
                    {
                        best = PickSmaller(best, FromThree(q[i], q[j], q[k]), q);
                    }
                }
            }
            // Only rounding can leave every candidate short; the largest triple sphere is then
            // the closest answer.
            if (double.IsPositiveInfinity(best.R2))
            {
                best = FromThree(a, b, c);
                Sphere other = FromThree(a, b, d);
                if (other.R2 > best.R2) best = other;
                other = FromThree(a, c, d);
                if (other.R2 > best.R2) best = other;
                other = FromThree(b, c, d);
                if (other.R2 > best.R2) best = other;
            }
            return best;
        }

        static Sphere PickSmaller(Sphere best, Sphere candidate, Point[] q)
        {
            if (candidate.R2 >= best.R2) return best;
            for (int i = 0; i < q.Length; i++)
            {
                if (!candidate.Contains(q[i])) return best;
            }
            return candidate;
        }
    }
}
