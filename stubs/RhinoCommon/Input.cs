// Stands in for Rhino's RhinoCommon API: picking objects and points. With no mouse, picks are
// typed at the command line: an object by its id, a point as x,y,z.
using System;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public abstract class GetBaseClass
    {
        string prompt;
        Result result = Result.Cancel;

        public void SetCommandPrompt(string prompt) => this.prompt = prompt;

        public Result CommandResult() => result;

        /// <summary>Asks at the prompt until a line is taken; an empty line or the end of input cancels.</summary>
        protected void Read(Func<string, bool> take)
        {
            string line;
            while (!string.IsNullOrWhiteSpace(line = RhinoApp.ReadLine(prompt)))
            {
                if (take(line.Trim()))
                {
                    result = Result.Success;
                    return;
                }
            }
            result = Result.Cancel;
        }
    }

    public class GetObject : GetBaseClass
    {
        ObjRef picked;

        public ObjectType GeometryFilter { get; set; }

        /// <summary>Takes the id of a document object whose geometry passes the filter.</summary>
        public void Get() => Read(line =>
        {
            var obj = Guid.TryParse(line, out var id) ? RhinoDoc.ActiveDoc.Objects.FindId(id) : null;
            if (obj == null || !Passes(obj.Geometry))
                return false;
            picked = new ObjRef(obj);
            return true;
        });

        public ObjRef Object(int index) => index == 0 ? picked : null;

        bool Passes(GeometryBase geometry) =>
            GeometryFilter == ObjectType.None || (geometry.ObjectType & GeometryFilter) != 0
            || GeometryFilter.HasFlag(ObjectType.Surface) && geometry is Brep brep && brep.Faces.Count == 1;
    }

    public class GetPoint : GetBaseClass
    {
        Surface constraint;
        Point3d point;

        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        public bool Constrain(Surface surface, bool allowPickingPointOffObject)
        {
            constraint = surface;
            return true;
        }

        /// <summary>
        /// Takes x,y,z, pulled to the closest point of the constraint surface, and raises DynamicDraw
        /// there once, as moving the mouse to it would.
        /// </summary>
        public void Get() => Read(line =>
        {
            var xyz = line.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
            if (xyz.Length != 3 || xyz.Any(double.IsNaN))
                return false;
            point = new Point3d(xyz[0], xyz[1], xyz[2]);
            if (constraint != null && constraint.ClosestPoint(point, out var u, out var v))
                point = constraint.PointAt(u, v);
            DynamicDraw?.Invoke(this, new GetPointDrawEventArgs(point));
            return true;
        });

        public Point3d Point() => point;
    }

    public class GetPointDrawEventArgs : EventArgs
    {
        internal GetPointDrawEventArgs(Point3d currentPoint) => CurrentPoint = currentPoint;

        public Point3d CurrentPoint { get; }
        public DisplayPipeline Display { get; } = new DisplayPipeline();
    }
}
