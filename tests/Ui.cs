/*
 * Gives module tests a single-threaded apartment UI thread, a host window and readers for what the
 * module shows. The constructor resets shared static settings before each test. Parallel runs are
 * turned off because those settings are process-wide. Run executes the body, Open builds and shows
 * the module, and Map, Markers, MapLine and Rows parse the map panel's text.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Language;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELDEBEX.Client.Map.Tests
{
    /// <summary>
    /// Runs a test on a UI thread of its own and opens modules as the shell does.
    /// </summary>
    public abstract class Ui
    {
        /// <summary>
        /// Runs before every test, since xUnit creates a fresh instance each time. It undoes
        /// whatever settings an earlier test changed.
        /// </summary>
        protected Ui()
        {
            Config.Map.Provider = Config.Map.ProviderType.GoogleMap;
            Config.Map.ShowTraffic = Config.Map.ShowMyAddress = Config.Map.ShowRoute = true;
            Global.Global.PostAddressStateUseAbbreviation = false;
            LanguageService.Enabled = true;
            if (LanguageService.Language != "en") LanguageService.ChangeLanguage("en");
        }

        public const string Current = "Map.Modules.CtrlMain";
        public const string Earlier = "Map.Modules.ctrlMain";

        /// <summary>
        /// WinForms controls need an STA thread. Join waits with no timeout. Rethrowing through
        /// ExceptionDispatchInfo keeps the body's original stack trace.
        /// </summary>
        protected static void Run(Action body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Opens the module by name in a shown window.
        /// </summary>
        protected static Control Open(string moduleName, bool show = true)
        {
            var form = new Form { Width = 1000, Height = 800 };
            IModule module = ModuleInfoCollection.InstanceOf()[moduleName].CreateModule(form, null, false);
            module.ShowUI(false, form);
            if (show)
            {
                form.Show();
                // With no condition, Pump makes a single DoEvents pass, enough for the shown form
                // to load.
                Pump();
            }
            return (Control)module;
        }

        protected static void Close(Control module)
        {
            // The form is read before disposing the module, because disposing a control removes it
            // from its parent.
            Form form = module.FindForm();
            module.Dispose();
            form.Dispose();
        }

        protected static void Pump(Func<bool> until = null)
        {
            var watch = Stopwatch.StartNew();
            do Application.DoEvents();
            while (until != null && !until() && watch.ElapsedMilliseconds < 5000);
        }

        /// <summary>
        /// Does the work on the modal dialog once it is shown; the work must close it.
        /// </summary>
        protected static void OnDialog(Action<Form> work)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal && form.Visible);
                if (dialog == null) return;
                // The timer is disposed before calling work, so work runs only once even if the
                // dialog stays open.
                timer.Dispose();
                work(dialog);
            };
            timer.Start();
        }

        protected static T Find<T>(Control root, string name) where T : Control
        {
            // Find searches all descendants, and First throws if no control of that type has the
            // name.
            return root.Controls.Find(name, true).OfType<T>().First();
        }

        /// <summary>
        /// The lines the map shows.
        /// </summary>
        protected static string[] Map(Control module)
        {
            Control panel = Find<Control>(module, module is Main.CtrlMain ? "CtrlMapPanel" : "ctrlMapPanel");
            // Returns an empty array when the panel has no child; otherwise it splits the child's
            // text into lines.
            return panel.Controls.Count == 0 ? new string[0] : panel.Controls[0].Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        /// <summary>
        /// The rows of the module's location list.
        /// </summary>
        protected static IProvider.Location[] Rows(Control module)
        {
            return module is Main.CtrlMain
                ? Find<Main.CtrlLocationList>(module, "CtrlLocationList").Locations
                : Find<Main.ctrlLocationList>(module, "ctrlLocationList").Locations;
        }

        protected static string[] Markers(Control module)
        {
            // For example, the lines "Traffic: shown", "Markers:", "1. A", "Route: x" give just
            // "1. A". With no "Markers:" line, the result is empty.
            return Map(module).SkipWhile(line => line != "Markers:").Skip(1).TakeWhile(line => !line.StartsWith("Route:")).ToArray();
        }

        protected static string MapLine(Control module, string start)
        {
            // Throws if no line starts with the given prefix.
            return Map(module).First(line => line.StartsWith(start)).Substring(start.Length);
        }
    }
}
