// Stands in for Rhino's RhinoCommon API: the document, the command line, commands and plug-in
// loading, as the Rhino program gives them to a plug-in. Geometry comes from Rhino3dm.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.UI;

namespace Rhino
{
    public class RhinoDoc
    {
        uint undoRecord;

        RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Groups = new GroupTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
            Layers.Add("Default", System.Drawing.Color.Black);
            ActiveDoc = this;
        }

        public static RhinoDoc ActiveDoc { get; private set; }
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; } = new LayerTable();
        public GroupTable Groups { get; }
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public ViewTable Views { get; } = new ViewTable();

        /// <summary>Makes a new, active document in millimetres; no template is read.</summary>
        public static RhinoDoc Create(string modelTemplateFileName) => new RhinoDoc();

        /// <summary>Makes a new, active document holding the units and objects of a .3dm file.</summary>
        public static RhinoDoc OpenHeadless(string path)
        {
            var doc = new RhinoDoc();
            var file = File3dm.Read(path);
            doc.ModelUnitSystem = file.Settings.ModelUnitSystem;
            foreach (var item in file.Objects)
                doc.Objects.Add(item.Geometry, item.Attributes);
            return doc;
        }

        public uint BeginUndoRecord(string description) => ++undoRecord;

        public bool EndUndoRecord(uint undoRecordSerialNumber) => undoRecordSerialNumber == undoRecord;
    }

    public static class RhinoApp
    {
        public static void WriteLine(string message) => Console.WriteLine(message);

        /// <summary>Runs a loaded command by its English name.</summary>
        public static bool ExecuteCommand(RhinoDoc document, string commandName)
        {
            if (!Command.Loaded.TryGetValue(commandName, out var command))
            {
                WriteLine("Unknown command: " + commandName);
                return false;
            }
            return command.Run(document) == Result.Success;
        }

        /// <summary>The command line: prints the prompt and reads one typed line, null at the end of input.</summary>
        internal static string ReadLine(string prompt)
        {
            Console.Write(prompt + ": ");
            return Console.ReadLine();
        }
    }
}

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Failure }

    public enum RunMode { Interactive }

    public abstract class Command
    {
        internal static readonly Dictionary<string, Command> Loaded = new Dictionary<string, Command>();

        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);
    }
}

namespace Rhino.PlugIns
{
    public abstract class PlugIn
    {
        /// <summary>
        /// What Rhino does when it loads a plug-in: starts the Eto platform, loads the assembly,
        /// creates its PlugIn class and one instance of each command, and registers the commands.
        /// </summary>
        public static PlugIn LoadPlugIn(string path)
        {
            HeadlessPlatform.Start();
            var types = Assembly.LoadFrom(path).GetTypes().Where(t => !t.IsAbstract).ToList();
            var plugIn = (PlugIn)Activator.CreateInstance(types.First(t => t.IsSubclassOf(typeof(PlugIn))));
            foreach (var type in types.Where(t => t.IsSubclassOf(typeof(Command))))
            {
                var command = (Command)Activator.CreateInstance(type);
                Command.Loaded[command.EnglishName] = command;
            }
            return plugIn;
        }
    }
}

namespace Rhino.ApplicationSettings
{
    [Flags]
    public enum OsnapModes { None = 0, Point = 1, Center = 2 }

    public static class ModelAidSettings
    {
        public static OsnapModes OsnapModes { get; set; }
    }
}

namespace Rhino.Display
{
    public class DisplayPipeline
    {
        /// <summary>Headless: there is no viewport, so nothing is drawn.</summary>
        public void DrawBrepWires(Geometry.Brep brep, System.Drawing.Color color) { }
    }
}

namespace Rhino.UI
{
    public static class MouseCursor
    {
        /// <summary>Headless: there is no screen to show a tooltip on.</summary>
        public static void SetToolTip(string tooltip) { }
    }

    public static class RhinoEtoApp
    {
        /// <summary>The Eto window standing for Rhino's main window.</summary>
        public static Eto.Forms.Window MainWindow { get; internal set; }
    }
}
