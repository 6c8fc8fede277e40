/*
 * Builds a capped cylinder cutter for each placed rivet block whose definition name contains
 * "Blind_Rivet" or "Countersunk_Rivet", and gathers the cutters in one named group. The hole
 * diameter is read from a fixed position in the block name. Each cylinder is built in millimetres,
 * scaled to model units, then moved by its instance's transform so it lines up with the rivet.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

namespace RivetsPro
{
    public class AddRivetCutters : Command
    {
        public AddRivetCutters()
        {
            Instance = this;
        }

        public static AddRivetCutters Instance { get; private set; }

        public override string EnglishName => "AddRivetCutters";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            int length = 12;
            // The base plane sits half the length below the block origin, so a 12 mm extrusion up
            // from it spans z = -6 to +6 and is centred on the rivet's insertion point.
            Point3d origin = new Point3d(0, 0, -length/2);
            Vector3d normal = Vector3d.ZAxis;
            Plane plane =new Plane(origin,normal);

            var idefs = doc.InstanceDefinitions;
            var rivet_names = new List<string>();

            foreach (var idef in idefs)
            {
                // Definitions with no name are skipped so Contains is never called on null.
                if (idef.Name != null)
                {
                    if (idef.Name.Contains("Blind_Rivet") || idef.Name.Contains("Countersunk_Rivet"))
                    {
                        rivet_names.Add(idef.Name);
                    }
                }
            }

            if (rivet_names.Count == 0)
            {
                RhinoApp.WriteLine("no rivet block items found in this document");
                // Returns before any group is created when no matching definitions exist.
                return Result.Failure;
            }

            List<InstanceObject> rivet_instances = new List<InstanceObject>();
            foreach (var rivet_name in rivet_names)
            {
                var idef = doc.InstanceDefinitions.Find(rivet_name);
                // Argument 0 asks for top-level references only; a definition with no placed
                // instances adds nothing.
                var instances = idef.GetReferences(0);

                foreach (var item in instances)
                {
                    rivet_instances.Add(item);
                }
            }

            var rgid = doc.Groups.Find("rivet-hole-cutters");
            // Find returns a negative index when no group has this name, so the group is created
            // once and reused on later runs.
            if (rgid < 0)
                rgid = doc.Groups.Add("rivet-hole-cutters");

            foreach (var rivet_instance in rivet_instances)
            {
                string rivet_name = rivet_instance.InstanceDefinition.Name;
                // Takes the character seven from the end, which is the diameter digit for names
                // shaped like "Blind_Rivet D3mm x 4" with a one-digit length; that name gives "3",
                // so the radius is 3/2 + 0.15 = 1.65 mm.
                string rivet_dia = rivet_name.Substring(rivet_name.Length - 7, 1);
                double radius = Convert.ToDouble(rivet_dia)/2 + 0.15; //small scale to insure hole cutter is larger than rivet dia
                var circle = new Circle(plane, radius).ToNurbsCurve();
                var surface = Extrusion.Create(circle, length, true);

                double scale = RhinoMath.UnitScale(UnitSystem.Millimeters, doc.ModelUnitSystem);
                Transform t = Transform.Scale(Plane.WorldXY, scale, scale, scale);
                // Scaling comes before the instance transform because that transform's translation
                // is already in model units; the other order would scale the position too.
                surface.Transform(t);

                var xform = rivet_instance.InstanceXform;
                surface.Transform(xform);

                var cutter_id = doc.Objects.AddExtrusion(surface);

                doc.Groups.AddToGroup(rgid, cutter_id);
            }

            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
