/*
 * Opens the Rivets Pro window as a modeless form owned by Rhino's main window and reports Success
 * once it is shown, so the window stays open after the command ends; an exception while showing is
 * printed to the command line and reported as Failure.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace RivetsPro
{
    public class RivetsProCommand : Command
    {
        public RivetsProCommand()
        {
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static RivetsProCommand Instance
        {
            get; private set;
        }

        public override string EnglishName => "RivetsPro";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var RivetForm = new RivetsDialog();
            RivetForm.Owner = RhinoEtoApp.MainWindow;

            try
            {
                RivetForm.Show();
            }

            catch (Exception except)
            {
                RhinoApp.WriteLine(except.ToString());
                return Result.Failure;
            }

            return Result.Success;
        }
    }
}
