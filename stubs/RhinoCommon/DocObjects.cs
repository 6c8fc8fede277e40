// Stands in for Rhino's RhinoCommon API: the objects of a document and its tables, as the Rhino
// program keeps them. Geometry, attributes and layers are Rhino3dm's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class RhinoObject
    {
        internal RhinoObject(GeometryBase geometry, ObjectAttributes attributes)
        {
            Geometry = geometry;
            Attributes = attributes ?? new ObjectAttributes();
            if (Attributes.ObjectId == Guid.Empty)
                Attributes.ObjectId = Guid.NewGuid();
        }

        public Guid Id => Attributes.ObjectId;
        public GeometryBase Geometry { get; }
        public ObjectAttributes Attributes { get; }

        /// <summary>Headless: there is no selection to show, so this only reports the one object.</summary>
        public int Select(bool on) => 1;
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(InstanceDefinition definition, Transform xform)
            : base(new InstanceReferenceGeometry(definition.Id, xform), null)
        {
            InstanceDefinition = definition;
        }

        public InstanceDefinition InstanceDefinition { get; }
        public Transform InstanceXform => ((InstanceReferenceGeometry)Geometry).Xform;
    }

    public class InstanceDefinition
    {
        readonly RhinoDoc doc;
        readonly RhinoObject[] objects;

        internal InstanceDefinition(RhinoDoc doc, int index, string name, RhinoObject[] objects)
        {
            this.doc = doc;
            this.objects = objects;
            Index = index;
            Name = name;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public int Index { get; }
        public string Name { get; }

        public RhinoObject[] GetObjects() => objects;

        /// <summary>The document's instances of this definition.</summary>
        public InstanceObject[] GetReferences(int wheretoLook) =>
            doc.Objects.OfType<InstanceObject>().Where(o => o.InstanceDefinition == this).ToArray();
    }

    public class ObjRef
    {
        readonly RhinoObject obj;

        internal ObjRef(RhinoObject obj) => this.obj = obj;

        public RhinoObject Object() => obj;

        /// <summary>The surface, or the face of a one-face Brep; null for other geometry.</summary>
        public Surface Surface() => obj.Geometry is Brep brep && brep.Faces.Count == 1 ? brep.Faces[0] : obj.Geometry as Surface;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class RhinoDocCommonTable<T> : IEnumerable<T>
    {
        internal readonly List<T> Items = new List<T>();

        public int Count => Items.Count;
        public T this[int index] => Items[index];

        internal int Append(T item)
        {
            Items.Add(item);
            return Items.Count - 1;
        }

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ObjectTable : RhinoDocCommonTable<RhinoObject>
    {
        readonly RhinoDoc doc;

        internal ObjectTable(RhinoDoc doc) => this.doc = doc;

        /// <summary>Adds an object; an id already in the attributes is kept.</summary>
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes) => Add(new RhinoObject(geometry, attributes));

        public Guid AddExtrusion(Extrusion extrusion) => Add(extrusion, null);

        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform) =>
            Add(new InstanceObject(doc.InstanceDefinitions[instanceDefinitionIndex], instanceXform));

        public RhinoObject FindId(Guid id) => Items.Find(o => o.Id == id);

        Guid Add(RhinoObject obj) => Items[Append(obj)].Id;
    }

    public class LayerTable : RhinoDocCommonTable<Layer>
    {
        /// <summary>The index of the layer of that name, or -1.</summary>
        public int Find(string layerName, bool ignoreDeletedLayers) => Items.FindIndex(l => l.Name == layerName);

        public int Add(string layerName, Color layerColor) =>
            Append(new Layer { Name = layerName, Color = layerColor, Id = Guid.NewGuid() });
    }

    /// <summary>The group names; an object's groups are kept in its attributes.</summary>
    public class GroupTable : RhinoDocCommonTable<string>
    {
        readonly RhinoDoc doc;

        internal GroupTable(RhinoDoc doc) => this.doc = doc;

        /// <summary>Adds a group; as in Rhino, a name already in use is refused with -1.</summary>
        public int Add(string groupName) => Find(groupName) >= 0 ? -1 : Append(groupName);

        /// <summary>The index of the group of that name, or -1.</summary>
        public int Find(string groupName) => Items.IndexOf(groupName);

        public bool AddToGroup(int groupIndex, Guid objectId)
        {
            var obj = doc.Objects.FindId(objectId);
            obj?.Attributes.AddToGroup(groupIndex);
            return obj != null;
        }
    }

    public class InstanceDefinitionTable : RhinoDocCommonTable<InstanceDefinition>
    {
        readonly RhinoDoc doc;

        internal InstanceDefinitionTable(RhinoDoc doc) => this.doc = doc;

        public InstanceDefinition Find(string instanceDefinitionName) => Items.Find(d => d.Name == instanceDefinitionName);

        /// <summary>Adds a block of copies of the geometry, moved so that basePoint is its origin.</summary>
        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            var objects = geometry.Zip(attributes, (g, a) =>
            {
                var copy = g.Duplicate();
                copy.Transform(Transform.Translation(Point3d.Origin - basePoint));
                return new RhinoObject(copy, a.Duplicate());
            });
            return Append(new InstanceDefinition(doc, Count, name, objects.ToArray()));
        }
    }

    public class ViewTable
    {
        public bool RedrawEnabled { get; set; } = true;

        /// <summary>Headless: there are no views to draw.</summary>
        public void Redraw() { }
    }
}
