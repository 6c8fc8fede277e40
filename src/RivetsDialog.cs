/*
 * Builds the modeless rivet picker window: drop-downs for diameter, length and type, a preview
 * image that follows the type, and two buttons. The drop-downs write their selected indices into
 * local variables that the button handlers capture. Select turns those indices back into item text
 * and passes the numbers and type name to CreateRivet. Insert Cutters runs the AddRivetCutters
 * command inside one undo record.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using System.Reflection;
using Rhino;

namespace RivetsPro
{
    class RivetsDialog : Form
    {

        public RivetsDialog()
        {
            Title = "Rivets Pro";
            Size = new Size(290,315);
            Resizable = false;


            var gridView = new GridView
            {
                BackgroundColor = Colors.Gainsboro,
                Border = BorderType.Bezel
            };


            Bitmap blindBitmap,countersunkBitmap;
            // Selected indices shared by the change handlers and the button handlers; each one
            // starts at the first item.
            int r_size = 0;
            int r_length = 0;
            int r_type = 0;

            var assembly = Assembly.GetExecutingAssembly();
            // Both preview images are loaded once from embedded resources and later swapped
            // without reloading.
            var stream = assembly.GetManifestResourceStream("RivetsPro.EmbeddedResources.blind_rivet.png");

            blindBitmap = new Bitmap(stream);

            stream = assembly.GetManifestResourceStream("RivetsPro.EmbeddedResources.countersunk_rivet.png");
            countersunkBitmap = new Bitmap(stream);

            var imageView = new ImageView();
            // The starting image follows the initial type index, which is 0, so Blind is shown
            // first.
            if (r_type == 0)
            {
                imageView.Image = blindBitmap;
            }
            else
            {
                imageView.Image = countersunkBitmap;
            }


            DropDown r_sizes = new DropDown();
            r_sizes.Items.Add("3");
            r_sizes.Items.Add("4");
            r_sizes.Items.Add("5");
            r_sizes.SelectedIndex = r_size;
            r_sizes.SelectedValueChanged += (sender, e) =>
            {
                r_size = r_sizes.SelectedIndex;
            };


            DropDown r_lengths = new DropDown();
            r_lengths.Items.Add("2");
            r_lengths.Items.Add("3");
            r_lengths.Items.Add("4");
            r_lengths.Items.Add("5");
            r_lengths.Items.Add("6");
            r_lengths.SelectedIndex = r_length;
            r_lengths.SelectedValueChanged += (sender, e) =>
            {
                r_length = r_lengths.SelectedIndex;
            };

            DropDown r_types = new DropDown();
            r_types.Items.Add("Blind");
            r_types.Items.Add("Countersunk");
            r_types.SelectedIndex = r_type;
            // Keeps the preview in step with the type: index 0 shows Blind and any other index
            // shows Countersunk.
            r_types.SelectedValueChanged += (sender, e) =>
            {
                r_type = r_types.SelectedIndex;
                if (r_types.SelectedIndex == 0)
                {
                    imageView.Image = blindBitmap;
                }
                else
                {
                    imageView.Image = countersunkBitmap;
                }
            };



            var rivet_select = new Button { Text = "Select" };
            rivet_select.Click += (sender, e) =>
            {
                try
                {
                    // Turns item text back into numbers; size index 1 and length index 2 give size
                    // 4 and length 4.
                    int size = Convert.ToInt32(r_sizes.Items[r_size].Text);
                    int length = Convert.ToInt32(r_lengths.Items[r_length].Text);
                    string type = r_types.Items[r_type].Text;

                    // The window is hidden while CreateRivet runs its pick loop in the viewport
                    // and shown again when that loop returns.
                    Visible = false;

                    new CreateRivet(size, length,type);

                    Visible = true;
                }

                catch (Exception except)
                {
                    RhinoApp.WriteLine(except.ToString());
                }
            };

            var rivet_cutters = new Button { Text = "Insert Cutters" };
            rivet_cutters.Click += (sender, e) =>
            {
                try
                {
                    // Wrapping the command in one undo record lets a single undo remove every
                    // cutter from that run.
                    uint undoRecordSerialNumber = RhinoDoc.ActiveDoc.BeginUndoRecord("rivetcutters");
                    RhinoApp.ExecuteCommand(RhinoDoc.ActiveDoc, "AddRivetCutters");
                    RhinoDoc.ActiveDoc.EndUndoRecord(undoRecordSerialNumber);
                }

                catch (Exception except)
                {
                    RhinoApp.WriteLine(except.ToString());
                }
            };

            // create a few controls for the form
            var layout = new DynamicLayout // container for other controls
            {
                Padding = new Padding(10), // space from the Dialog's border
                DefaultSpacing = new Size(5, 5), // space between each control
                BackgroundColor = Colors.Gainsboro
            };

            layout.BeginVertical();
            // Null cells act as spacers on both sides.
            layout.AddRow(null, imageView, null); //this centers the image
            layout.EndVertical();

            layout.EndBeginVertical();
            layout.AddRow("Rivet Diameter Ø (mm): ", null, r_sizes,null);
            layout.AddRow("Rivet Length h (mm): ", null, r_lengths,null);
            layout.AddRow("Rivet Type: ", null, r_types,null);
            layout.AddRow("Surface to orient on: ",null, rivet_select,null);
            layout.AddRow("",null,"",null);
            layout.AddRow("Cutter objects for rivets: ",null,rivet_cutters,null);
            layout.EndVertical();
            layout.AddRow(null);

            // set the content of the dialog to the controls created in the above steps
            Content = layout;
        }
    }
}
