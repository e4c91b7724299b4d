using System;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;

namespace Example
{
    /// <summary>
    /// Does the shell's part: opens the map module by its module name in a window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string moduleName = args.Length > 0 ? args[0] : "Map.Modules.CtrlMain";
            var form = new Form { Size = new Size(1080, 820) };
            IModule module = ModuleInfoCollection.InstanceOf()[moduleName].CreateModule(form, null, false);
            module.ShowUI(false, form);
            form.Text = ((Control)module).Text;
            Application.Run(form);
        }
    }
}
