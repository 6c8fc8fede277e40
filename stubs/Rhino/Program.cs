// Stands in for the Rhino program, and is the start: it loads the plug-in built beside it, opens the
// .3dm named by its first argument (or a new document), reads a typed command line until the end of
// input, standing in for the mouse on a shown window, and then prints the document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;

PlugIn.LoadPlugIn(Path.Combine(AppContext.BaseDirectory, "RivetsPro.dll"));
var doc = args.Length > 0 ? RhinoDoc.OpenHeadless(args[0]) : RhinoDoc.Create(null);
foreach (var obj in doc.Objects)
    Console.WriteLine($"{obj.Id} {obj.Geometry.ObjectType}");

string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line == "")
        continue;
    if (!Shown().Any(window => Use(window, line)))
        RhinoApp.ExecuteCommand(doc, line);
    foreach (var window in Shown())
    {
        Console.WriteLine(window.Title);
        foreach (var (label, control) in Rows(window))
            Console.WriteLine($"  {label.Text}{(control is Button button ? $"[{button.Text}]" : ((DropDown)control).SelectedValue)}");
    }
}

foreach (var obj in doc.Objects)
{
    var groups = (obj.Attributes.GetGroupList() ?? Array.Empty<int>()).Select(g => doc.Groups[g]);
    Console.Write($"{obj.Geometry.ObjectType} on \"{doc.Layers[obj.Attributes.LayerIndex].Name}\" in [{string.Join(", ", groups)}]: ");
    if (obj is InstanceObject instance)
        Console.WriteLine($"block \"{instance.InstanceDefinition.Name}\" at {Show(instance.InstanceXform * Point3d.Origin)} Z {Show(new Point3d(instance.InstanceXform * Vector3d.ZAxis))}");
    else
    {
        var box = obj.Geometry.GetBoundingBox(true);
        Console.WriteLine($"box {Show(box.Min)} to {Show(box.Max)}");
    }
}
foreach (var layer in doc.Layers)
    Console.WriteLine($"layer \"{layer.Name}\" under \"{doc.Layers.FirstOrDefault(l => l.Id == layer.ParentLayerId)?.Name}\"");

static IEnumerable<Window> Shown() => Application.Instance.Windows.Where(w => w.Visible).ToList();

// Each row of a window: a label and the dropdown or button after it.
static IEnumerable<(Label, Control)> Rows(Window window)
{
    var children = window.Children.ToList();
    for (int i = 0; i + 1 < children.Count; i++)
    {
        if (children[i] is Label label && children[i + 1] is DropDown or Button)
            yield return (label, children[i + 1]);
    }
}

// A line equal to a visible button's text clicks it; a label's text followed by an item of the
// dropdown after that label chooses the item.
static bool Use(Window window, string line)
{
    foreach (var (label, control) in Rows(window))
    {
        if (control is Button button && button.Visible && button.Text == line)
        {
            button.PerformClick();
            return true;
        }
        if (control is DropDown dropDown && line.StartsWith(label.Text.Trim()))
        {
            int index = dropDown.Items.ToList().FindIndex(item => item.Text == line.Substring(label.Text.Trim().Length).Trim());
            if (index >= 0)
            {
                dropDown.SelectedIndex = index;
                return true;
            }
        }
    }
    return false;
}

static string Show(Point3d p) => $"{p.X:0.###},{p.Y:0.###},{p.Z:0.###}";
