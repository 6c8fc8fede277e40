// Stands in for the Eto platform that the Rhino program supplies. It draws nothing: one handler
// class serves every control that a window makes, keeping what is set on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Eto;
using Eto.Forms;

namespace Rhino.UI
{
    class HeadlessPlatform : Platform
    {
        public override string ID => "Headless";

        /// <summary>Starts the platform and its application once, and makes Rhino's main window.</summary>
        internal static void Start()
        {
            if (Application.Instance != null)
                return;
            var platform = new HeadlessPlatform();
            foreach (var type in new[] { typeof(Application.IHandler), typeof(Form.IHandler), typeof(Panel.IHandler),
                typeof(TableLayout.IHandler), typeof(Label.IHandler), typeof(Button.IHandler), typeof(DropDown.IHandler),
                typeof(ImageView.IHandler), typeof(GridView.IHandler), typeof(Eto.Drawing.Bitmap.IHandler) })
                platform.Add(type, () => DispatchProxy.Create(type, typeof(HeadlessHandler)));
            Initialize(platform);
            new Application(platform);
            RhinoEtoApp.MainWindow = new Form { Title = "Rhino" };
        }
    }

    class HeadlessHandler : DispatchProxy
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object> { ["Enabled"] = true, ["Visible"] = true };

        protected override object Invoke(MethodInfo method, object[] args)
        {
            string name = method.Name;
            if (name.StartsWith("get_"))
            {
                if (values.TryGetValue(name.Substring(4), out var value))
                    return value;
            }
            else if (name.StartsWith("set_"))
            {
                values[name.Substring(4)] = args[0];
                // A native dropdown tells its widget when its selection changes.
                if (name == "set_SelectedIndex")
                    values["Widget"].GetType().GetMethod("OnSelectedIndexChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(values["Widget"], new object[] { EventArgs.Empty });
            }
            else if (name == "Show")
                values["Visible"] = true;
            else if (name == "Create" && args.Length == 1 && method.GetParameters()[0].ParameterType == typeof(Stream))
                ((Stream)args[0]).CopyTo(Stream.Null);
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
