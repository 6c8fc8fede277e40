/*
 * Runs the plug-in's commands end to end against a new document for each test. The static
 * constructor loads the plug-in once, and each instance adds a tube. Tests then open the Rivets
 * Pro window, set its dropdowns, feed picks through console input, click its buttons and check the
 * blocks, layers, groups and cutters that result. Setting SelectedIndex goes through the headless
 * handler, which raises the dropdown's change event as a user's choice would.
 */
using System;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.UI;
using RivetsPro;
using Xunit;

// One class, so xunit runs the tests one at a time: they share the active document and the
// command line.
public class RivetsProTests
{
    /// <summary>
    /// Runs once for the class. Loading also starts the headless platform and the main window
    /// before any test makes a document.
    /// </summary>
    static RivetsProTests() => PlugIn.LoadPlugIn(Path.Combine(AppContext.BaseDirectory, "RivetsPro.dll"));

    /// <summary>
    /// Creating the document makes it RhinoDoc.ActiveDoc, so object ids typed at a pick are looked
    /// up in this test's document.
    /// </summary>
    readonly RhinoDoc doc = RhinoDoc.Create(null);
    // A tube of radius 10 about the Z axis, 40 long.
    readonly Guid tube;

    public RivetsProTests() =>
        tube = doc.Objects.Add(new Cylinder(new Circle(Plane.WorldXY, 10), 40).ToNurbsSurface(), null);

    Form OpenWindow()
    {
        // Windows opened by earlier tests stay in the application, so the new window is the one
        // not there before. Single fails if the command shows no window or several.
        var before = Application.Instance.Windows.ToList();
        Assert.True(RhinoApp.ExecuteCommand(doc, "RivetsPro"));
        return (Form)Application.Instance.Windows.Except(before).Single();
    }

    static DropDown[] DropDowns(Form window) => window.Children.OfType<DropDown>().ToArray();

    static void Click(Form window, string text) => window.Children.OfType<Button>().Single(b => b.Text == text).PerformClick();

    /// <summary>
    /// The Get prompts read these lines in order. Once they run out, ReadLine returns null, which
    /// cancels just as an empty line does.
    /// </summary>
    static void Type(params string[] lines) => Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));

    // Diameter 4, length 3, the given type, then Select with the typed picks.
    static void Place(Form window, int type, params string[] picks)
    {
        // Index 1 is the second item of each list: diameter 4 of 3, 4, 5 and length 3 of 2 to 6,
        // which gives the "D4mm x 3" block names.
        DropDowns(window)[0].SelectedIndex = 1;
        DropDowns(window)[1].SelectedIndex = 1;
        DropDowns(window)[2].SelectedIndex = type;
        // The appended empty line ends the command's pick loop after the last typed pick.
        Type(picks.Append("").ToArray());
        Click(window, "Select");
    }

    [Fact]
    public void LoadingCreatesThePlugInAndEachCommand()
    {
        Assert.NotNull(RivetsProPlugIn.Instance);
        Assert.Equal("RivetsPro", RivetsProCommand.Instance.EnglishName);
        Assert.Equal("AddRivetCutters", AddRivetCutters.Instance.EnglishName);
    }

    [Fact]
    public void RivetsProShowsTheWindowOwnedByTheMainWindow()
    {
        var window = OpenWindow();
        Assert.Equal("Rivets Pro", window.Title);
        Assert.Same(RhinoEtoApp.MainWindow, window.Owner);
        Assert.True(window.Visible);
        Assert.Equal(new[] { new[] { "3", "4", "5" }, new[] { "2", "3", "4", "5", "6" }, new[] { "Blind", "Countersunk" } },
            DropDowns(window).Select(d => d.Items.Select(i => i.Text).ToArray()));
        Assert.Equal(new[] { "Select", "Insert Cutters" }, window.Children.OfType<Button>().Select(b => b.Text));
    }

    [Fact]
    public void ChoosingTheTypeSwapsThePicture()
    {
        var window = OpenWindow();
        var picture = window.Children.OfType<ImageView>().Single();
        var blind = picture.Image;
        // Setting the index raises the change event through the headless handler, so the picture
        // is swapped here without a click.
        DropDowns(window)[2].SelectedIndex = 1;
        Assert.NotSame(blind, picture.Image);
        DropDowns(window)[2].SelectedIndex = 0;
        Assert.Same(blind, picture.Image);
    }

    [Fact]
    public void SelectPlacesRivetsAtThePickedPointsAlongTheNormal()
    {
        ModelAidSettings.OsnapModes = OsnapModes.Center;
        var window = OpenWindow();
        // Each point is pulled onto the tube. 15,0,20 lies 5 outside radius 10, so it lands at
        // 10,0,20 with normal 1,0,0. 0,12,10 lands at 0,10,10 with normal 0,1,0.
        Place(window, 0, tube.ToString(), "15,0,20", tube.ToString(), "0,12,10");

        var definition = Assert.Single(doc.InstanceDefinitions);
        Assert.Equal("Blind_Rivet D4mm x 3", definition.Name);
        var rivets = definition.GetReferences(0);
        Assert.Equal(2, rivets.Length);
        AssertNear(new Point3d(10, 0, 20), rivets[0].InstanceXform * Point3d.Origin);
        AssertNear(new Point3d(1, 0, 0), new Point3d(rivets[0].InstanceXform * Vector3d.ZAxis));
        AssertNear(new Point3d(0, 10, 10), rivets[1].InstanceXform * Point3d.Origin);
        AssertNear(new Point3d(0, 1, 0), new Point3d(rivets[1].InstanceXform * Vector3d.ZAxis));
        var layer = doc.Layers[definition.GetObjects().Single().Attributes.LayerIndex];
        Assert.Equal(definition.Name, layer.Name);
        Assert.Equal("Block_Definitions", doc.Layers.Single(l => l.Id == layer.ParentLayerId).Name);
        Assert.True(window.Visible);
        // The snap setting after the command must equal the one set before it.
        Assert.Equal(OsnapModes.Center, ModelAidSettings.OsnapModes);
    }

    [Fact]
    public void RivetsAreScaledFromMillimetresToTheModelUnits()
    {
        doc.ModelUnitSystem = UnitSystem.Inches;
        Place(OpenWindow(), 1, tube.ToString(), "15,0,20");

        var definition = Assert.Single(doc.InstanceDefinitions);
        Assert.Equal("Countersunk_Rivet D4mm x 3", definition.Name);
        // The countersunk head is 7 mm across; the rivet runs from 3.5 mm below it to 0.05 mm above.
        var size = definition.GetObjects().Single().Geometry.GetBoundingBox(true).Diagonal;
        // A 7 mm head and a 3.55 mm height, each divided by 25.4 mm per inch.
        AssertNear(new Point3d(7, 7, 3.55) / 25.4, new Point3d(size));
    }

    [Fact]
    public void AnEmptyPointEndsTheLoopWithNothingAdded()
    {
        ModelAidSettings.OsnapModes = OsnapModes.None;
        var window = OpenWindow();
        // Only the object pick is typed. The point prompt then reads the empty line and cancels,
        // leaving only the tube and no block.
        Place(window, 0, tube.ToString());
        Assert.Single(doc.Objects);
        Assert.Empty(doc.InstanceDefinitions);
        Assert.Equal(OsnapModes.None, ModelAidSettings.OsnapModes);
        Assert.True(window.Visible);
    }

    [Fact]
    public void InsertCuttersAddsTheCutters()
    {
        var window = OpenWindow();
        Place(window, 0, tube.ToString(), "15,0,20");
        Click(window, "Insert Cutters");
        Assert.Single(doc.Objects, o => o.Geometry is Extrusion);
    }

    [Fact]
    public void AddRivetCuttersCentresOneGroupedCylinderOnEachRivet()
    {
        Place(OpenWindow(), 0, tube.ToString(), "15,0,20", tube.ToString(), "0,12,10");
        Assert.True(RhinoApp.ExecuteCommand(doc, "AddRivetCutters"));

        var rivets = doc.Objects.OfType<InstanceObject>().ToArray();
        var cutters = doc.Objects.Where(o => o.Geometry is Extrusion).ToArray();
        Assert.Equal(2, cutters.Length);
        for (int i = 0; i < 2; i++)
        {
            Assert.True(rivets[i].InstanceXform.TryGetInverse(out var toRivet));
            // The box is measured in the rivet's own frame. A cutter 4.3 across and 12 long,
            // centred on the rivet, gives ±2.15 and ±6.
            var box = cutters[i].Geometry.GetBoundingBox(toRivet);
            AssertNear(new Point3d(-2.15, -2.15, -6), box.Min);
            AssertNear(new Point3d(2.15, 2.15, 6), box.Max);
            // Both cutters join group 0, the document's only group, whose name is checked below.
            Assert.Equal(new[] { 0 }, cutters[i].Attributes.GetGroupList());
        }
        Assert.Equal("rivet-hole-cutters", Assert.Single(doc.Groups));
    }

    [Fact]
    public void AddRivetCuttersFailsWithoutRivetBlocks()
    {
        var output = new StringWriter();
        // RhinoApp.WriteLine writes to Console.Out, so the command's message is captured here.
        Console.SetOut(output);
        Assert.False(RhinoApp.ExecuteCommand(doc, "AddRivetCutters"));
        Assert.Contains("no rivet block items found in this document", output.ToString());
        Assert.Empty(doc.Groups);
    }

    static void AssertNear(Point3d expected, Point3d actual) =>
        Assert.True(expected.DistanceTo(actual) < 1e-6, $"expected {expected}, got {actual}");
}
