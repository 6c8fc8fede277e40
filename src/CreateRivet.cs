/*
 * Builds a rivet solid by revolving a closed profile, stores it as a block definition named after
 * the rivet and lets the user place instances on surfaces. The constructor does all the work: it
 * makes a Blind or CounterSunk object for the name and size, builds the brep in millimetres,
 * scales it to model units with SetScale, then hands it to AddRivet. AddRivet repeats a
 * pick-surface, pick-point cycle, placing one instance per cycle aligned to the surface frame,
 * until a pick is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Input.Custom;
using Rhino.UI;

namespace RivetsPro
{
    public class CreateRivet
    {
        public CreateRivet(int size, int length, string type)
        {
            // Any type string other than "Blind" or "Countersunk" creates nothing.
            if (type == "Blind")
            {
                Blind rv = new Blind(size, length);
                double l = -rv.Length;
                double radius = Convert.ToDouble(rv.Diameter) / 2;
                // Closed profile in the XZ plane at negative X, head above z = 0 and shank below.
                // For size 3, length 4: radius 1.5, the head rim at x = -3 rises to the top at z =
                // 1, a bore at radius 1 runs down to z = -4.5, a flare reaches out to radius 2
                // between z = -4.5 and -4, and the outer shank at radius 1.5 returns to z = 0.
                List<Point3d> ptList = new List<Point3d>
                {
                    new Point3d(-radius - 1.5, 0, 0),
                    new Point3d(-radius - 1.5, 0, 0.5),
                    new Point3d(-radius, 0, 1),
                    new Point3d(-radius + 0.5, 0, 1),
                    new Point3d(-radius + 0.5, 0, l - 0.5),
                    new Point3d(-radius - 0.5, 0, l - 0.5),
                    new Point3d(-radius - 0.5,0, l),
                    new Point3d(-radius, 0, l),
                    new Point3d(-radius, 0,0),
                    new Point3d(-radius -1.5, 0,0)
                };
                var pc = new Polyline(ptList);
                var rvLine = new Line(Point3d.Origin, new Point3d(0.0, 0.0, 1.0));
                // Revolving about the world Z axis through the full 2π sweep turns the profile
                // into a closed body of revolution.
                var surface = RevSurface.Create(pc, rvLine,0.0,(360*(Math.PI/180)));
                // The brep sits at the world origin with the head's underside on z = 0, which
                // becomes the block base point and the contact plane on the surface.
                var brep =  Brep.CreateFromRevSurface(surface, false, false);

                rv.breps.Add(brep);
                SetScale(rv.breps);
                AddRivet(rv.breps,rv.Name);
            }
            else if (type == "Countersunk")
            {
                CounterSunk rv = new CounterSunk(size, length);
                double l = -rv.Length;
                double radius = Convert.ToDouble(rv.Diameter)/2;

                // Countersunk profile: a flat top 0.05 high, then a cone from the head rim at
                // radius + 1.5 on z = 0 down to the shank radius at z = -0.866, followed by the
                // same bored shank and flare as the blind rivet.
                List<Point3d> ptList = new List<Point3d>
                {
                    new Point3d(-radius - 1.5, 0, 0),
                    new Point3d(-radius - 1.45, 0, 0.05),
                    new Point3d(-radius + 0.45, 0, 0.05),
                    new Point3d(-radius + 0.5, 0, 0),
                    new Point3d(-radius + 0.5, 0, l - 0.5),
                    new Point3d(-radius - 0.5, 0, l - 0.5),
                    new Point3d(-radius - 0.5,0, l),
                    new Point3d(-radius, 0, l),
                    new Point3d(-radius, 0,-0.866),
                    new Point3d(-radius -1.5, 0,0)
                };

                var pc = new Polyline(ptList);
                var rvLine = new Line(Point3d.Origin, new Point3d(0.0, 0.0, 1.0));
                var surface = RevSurface.Create(pc, rvLine, 0.0, (360 * (Math.PI / 180)));
                var brep = Brep.CreateFromRevSurface(surface, false, false);

                rv.breps.Add(brep);
                SetScale(rv.breps);
                AddRivet(rv.breps, rv.Name);
            }
        }

        /// <summary>
        /// Scales each brep in place about the world origin from millimetres to the active
        /// document's model units; in a centimetre model the factor is 0.1.
        /// </summary>
        void SetScale(List<Brep> breps)
        {
            double scale = RhinoMath.UnitScale(UnitSystem.Millimeters, RhinoDoc.ActiveDoc.ModelUnitSystem);
            Transform t = Transform.Scale(Plane.WorldXY, scale, scale, scale);

            foreach (var brep in breps)
            {
                brep.Transform(t);
            }
        }

        void AddRivet(List<Brep> breps, string Name)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;

            // Osnap modes are saved so the cancel paths below can restore them after the point
            // pick forces Point and Center snapping.
            var oldOsnapModes = Rhino.ApplicationSettings.ModelAidSettings.OsnapModes;
            // Each pass places one instance; the loop ends only through a return when a pick is
            // cancelled or yields no object or surface.
            while (true)
            {
                MouseCursor.SetToolTip("select surface or face");
                GetObject go = new GetObject();
                go.SetCommandPrompt("Surface to orient on");
                go.GeometryFilter = ObjectType.Surface;
                go.Get();
                if (go.CommandResult() != Result.Success)
                {
                    Rhino.ApplicationSettings.ModelAidSettings.OsnapModes = oldOsnapModes;
                    MouseCursor.SetToolTip("");

                    return;
                }

                ObjRef objref = go.Object(0);
                RhinoObject obj = objref.Object();
                if (obj == null)
                {
                    Rhino.ApplicationSettings.ModelAidSettings.OsnapModes = oldOsnapModes;
                    return;
                }

                Surface surface = objref.Surface();
                if (surface == null)
                    return;

                obj.Select(false);

                Rhino.ApplicationSettings.ModelAidSettings.OsnapModes = Rhino.ApplicationSettings.OsnapModes.Point | Rhino.ApplicationSettings.OsnapModes.Center;
                GetPoint getPt = new GetPoint();
                getPt.SetCommandPrompt("Point on surface to orient to");
                // The point pick is limited to the chosen surface.
                getPt.Constrain(surface, false);

                double u;
                double v;
                // Preview: on each mouse move, find the nearest surface parameters, build the
                // surface frame there and draw transformed copies, so the original breps stay at
                // the origin for the block definition.
                getPt.DynamicDraw += (sender, e) =>
                {

                    bool rc = surface.ClosestPoint(e.CurrentPoint, out u, out v);
                    if (rc)
                    {
                        Plane plane;
                        surface.FrameAt(u, v, out plane);
                        Transform xform = Transform.PlaneToPlane(Plane.WorldXY, plane);

                        foreach (var clipbrep in breps)
                        {
                            var breppreview = clipbrep.DuplicateBrep();
                            breppreview.Transform(xform);
                            e.Display.DrawBrepWires(breppreview, Color.SteelBlue);
                        }
                    }
                };

                double u2;
                double v2;
                getPt.Get();
                if (getPt.CommandResult() != Result.Success)
                {
                    Rhino.ApplicationSettings.ModelAidSettings.OsnapModes = oldOsnapModes;
                    return;
                }

                if (surface.ClosestPoint(getPt.Point(), out u2, out v2))
                {
                    Plane plane;
                    if (surface.FrameAt(u2, v2, out plane))
                    {
                        // Maps world XY onto the surface frame, so the rivet's +Z follows the
                        // surface normal: the head rests on the surface and the shank runs along
                        // the negative normal.
                        Transform xform= Transform.PlaneToPlane(Plane.WorldXY, plane);

                        //rhino populates rivet blocks layer with rivet instances by default
                        string layerName = "Block_Definitions";
                        int layerIndex = doc.Layers.Find(layerName, true);
                        // When Find gives no positive index the layer is added; its index becomes
                        // the parent of the per-rivet layer.
                        if (layerIndex <= 0)
                        {
                            layerIndex = doc.Layers.Add(layerName, Color.Black);
                        }

                        //create rivet layer to poopulate instances
                        layerName = Name;
                        int layerIndex2 = doc.Layers.Find(layerName, true);
                        // A newly added rivet layer is nested under the Block_Definitions layer.
                        if (layerIndex2 <= 0)
                        {
                            layerIndex2 = doc.Layers.Add(layerName, Color.SteelBlue);

                            Guid parent_layer_id = doc.Layers[layerIndex].Id;
                            doc.Layers[layerIndex2].ParentLayerId = parent_layer_id;
                        }

                        doc.Views.RedrawEnabled = false;

                        // InstanceDefinitions.Add takes one attributes entry per geometry item, so
                        // the same attributes object is repeated for each brep, which puts every
                        // part on the rivet layer.
                        var rivet_attributes = new List<ObjectAttributes>();
                        ObjectAttributes att = new ObjectAttributes()
                        {
                            WireDensity = -1,
                            LayerIndex = layerIndex2
                        };
                        foreach (var brep in breps)
                        {
                            rivet_attributes.Add(att);
                        }

                        var testrivetdef = doc.InstanceDefinitions.Find(Name);
                        // The definition is added only the first time this name is seen; later
                        // placements reuse it and the freshly built breps go unused.
                        if (testrivetdef == null)
                        {
                            doc.InstanceDefinitions.Add(Name, "rivet",
                            Point3d.Origin, breps, rivet_attributes);
                        }

                        InstanceDefinition def = doc.InstanceDefinitions.Find(Name);
                        // Each placement is its own undo step.
                        uint sn = RhinoDoc.ActiveDoc.BeginUndoRecord("AddRivet");
                        doc.Objects.AddInstanceObject(def.Index, xform);
                        RhinoDoc.ActiveDoc.EndUndoRecord(sn);
                        doc.Views.RedrawEnabled = true;
                    }
                }
            }
        }
    }
}
