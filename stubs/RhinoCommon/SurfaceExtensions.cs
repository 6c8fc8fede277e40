// Stands in for Rhino's RhinoCommon API: Surface.ClosestPoint, which Rhino3dm lacks.
using System;

namespace Rhino.Geometry
{
    public static class SurfaceExtensions
    {
        /// <summary>
        /// Finds the surface parameters nearest to a point: the best of a grid of samples, then
        /// Newton steps on the squared distance, kept inside the domain.
        /// </summary>
        public static bool ClosestPoint(this Surface surface, Point3d testPoint, out double u, out double v)
        {
            const int samples = 32;
            Interval du = surface.Domain(0), dv = surface.Domain(1);
            u = du.Min;
            v = dv.Min;
            double best = double.MaxValue;
            for (int i = 0; i <= samples; i++)
            {
                for (int j = 0; j <= samples; j++)
                {
                    double su = du.ParameterAt((double)i / samples), sv = dv.ParameterAt((double)j / samples);
                    double d = surface.PointAt(su, sv).DistanceToSquared(testPoint);
                    if (d < best)
                    {
                        best = d;
                        u = su;
                        v = sv;
                    }
                }
            }
            for (int step = 0; step < 20; step++)
            {
                if (!surface.Evaluate(u, v, 2, out Point3d p, out Vector3d[] d))
                    return false;
                // d holds Su, Sv, Suu, Suv, Svv; solve the 2x2 system of the gradient's zero.
                Vector3d r = p - testPoint;
                double gu = r * d[0], gv = r * d[1];
                double huu = d[0] * d[0] + r * d[2], huv = d[0] * d[1] + r * d[3], hvv = d[1] * d[1] + r * d[4];
                double det = huu * hvv - huv * huv;
                if (Math.Abs(det) < 1e-14)
                    break;
                double nu = du.Min + Math.Clamp(u - (hvv * gu - huv * gv) / det - du.Min, 0, du.Length);
                double nv = dv.Min + Math.Clamp(v - (huu * gv - huv * gu) / det - dv.Min, 0, dv.Length);
                double dn = surface.PointAt(nu, nv).DistanceToSquared(testPoint);
                if (dn >= best)
                    break;
                best = dn;
                u = nu;
                v = nv;
            }
            return true;
        }
    }
}
