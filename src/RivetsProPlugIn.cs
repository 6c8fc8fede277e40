using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;

namespace RivetsPro
{
    ///<summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    /// <para>To complete plug-in information, please also see all PlugInDescription
    /// attributes in AssemblyInfo.cs (you might need to click "Project" ->
    /// "Show All Files" to see it in the "Solution Explorer" window).</para>
    ///</summary>
    public class RivetsProPlugIn : PlugIn
    {
        public RivetsProPlugIn()
        {
            Instance = this;
        }

        ///<summary>Gets the only instance of the RivetsProPlugIn plug-in.</summary>
        public static RivetsProPlugIn Instance
        {
            get; private set;
        }
    }

    /// <summary>
    /// Base rivet data. Sizes are whole millimetres, and Name has the form "Rivet D{d}mm x {l}",
    /// which becomes the block and layer name.
    /// </summary>
    public class Rivet
    {
        public string Name;
        public int Diameter;
        public int Length;
        public List<Brep> breps = new List<Brep>();
        public List<Curve> curves = new List<Curve>();

        public Rivet(int aDim, int aLen)
        {
            Diameter = aDim;
            Length = aLen;
            // AddRivetCutters reads the diameter from this layout, seven characters from the end,
            // so changing the format breaks that parsing.
            Name = string.Format("Rivet D{0}mm x {1}", Diameter.ToString(), Length.ToString());
        }
    }

    public class CounterSunk : Rivet
    {
        public CounterSunk(int aDim, int aLen)  : base(aDim, aLen)
        {
            // Subclasses add a type prefix, giving names like "Countersunk_Rivet D3mm x 2", which
            // AddRivetCutters looks for.
            Name = "Countersunk_" + Name;

        }
    }

    public class Blind : Rivet
    {
        public Blind(int aDim, int aLen) : base(aDim, aLen)
        {

            Name = "Blind_" + Name;
        }
    }

}
