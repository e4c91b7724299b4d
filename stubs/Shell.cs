// Stand-in for the client shell the module plugs into: the module framework, its registry and
// event args, and the selecting panel that lists the stand-in server's drivings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Framework.Attributes
{
    /// <summary>
    /// Names the module under which the shell opens a class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleAttribute : Attribute
    {
        public ModuleAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace PELDEBEX.Client.Framework.Business
{
    /// <summary>
    /// An entity picked in a selecting panel.
    /// </summary>
    public class EntityItem
    {
        public EntityItem(string name, object entity) { Name = name; Entity = entity; }
        public string Name { get; }
        public object Entity { get; }
        public override string ToString() { return Name; }
    }
}

namespace PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs
{
    public class MultiEntityArgs : System.EventArgs
    {
        public MultiEntityArgs(IList<EntityItem> entities) { Entities = entities; }
        public IList<EntityItem> Entities { get; }
    }

    public class SelectItemsArgs : System.EventArgs
    {
        public SelectItemsArgs(string panelType, IList<EntityItem> entities) { PanelType = panelType; Entities = entities; }
        public string PanelType { get; }
        public IList<EntityItem> Entities { get; }
    }
}

namespace PELDEBEX.Client.Framework.Map.EventArgs
{
    public class FindLocationEventArgs : System.EventArgs
    {
        public string PanelType { get; set; }
        public IList<EntityItem> Entities { get; set; }
        public PostAddress[] EntityAddresses { get; set; }
        public PostAddress MyAddress { get; set; }
    }

    public class IsMapLoadedEventArgs : System.EventArgs
    {
        public IsMapLoadedEventArgs(bool isMapLoaded) { IsMapLoaded = isMapLoaded; }
        public bool IsMapLoaded { get; }
    }
}

namespace PELDEBEX.Client.Framework
{
    public delegate EventArgs EventModuleHandler(string key, object sender, EventArgs e);

    public delegate EventArgs ActionModuleHandler(string key, object sender, EventArgs e);

    public interface IModule
    {
        void ShowUI(bool inOwnWindow, Control host, bool fill = true);
        void AddSupportedEvent(string key, EventModuleHandler handler, bool onUiThread = false);
        EventArgs PerformAction(string key, object sender, EventArgs e);
    }

    /// <summary>
    /// How the shell asks a module to load: which panels to show and whether several items can
    /// be selected.
    /// </summary>
    public class LoadOptionsArgs : EventArgs
    {
        public LoadOptionsArgs(bool external, bool leftPanel, bool rightPanel, bool bottomPanel, bool multiSelect,
            string addressHitLabel = null, string drivingHitLabel = null, string workOrderHitLabel = null,
            string resourceHitLabel = null, string customerHitLabel = null)
        {
            MultiSelect = multiSelect;
        }

        public bool MultiSelect { get; }
    }

    /// <summary>
    /// A module: a control with actions other modules perform on it and events they listen to.
    /// </summary>
    public class BaseUserControl : UserControl, IModule
    {
        private readonly Dictionary<string, Func<string, object, EventArgs, EventArgs>> m_actions =
            new Dictionary<string, Func<string, object, EventArgs, EventArgs>>();
        private readonly Dictionary<string, List<Func<string, object, EventArgs, EventArgs>>> m_events =
            new Dictionary<string, List<Func<string, object, EventArgs, EventArgs>>>();

        public LoadOptionsArgs Options { get; internal set; }

        public virtual void RegisterHandlers() { }

        public void ShowUI(bool inOwnWindow, Control host, bool fill = true)
        {
            if (inOwnWindow)
                host = new Form { Text = Text, Owner = host?.FindForm(), Size = Size };
            if (fill) Dock = DockStyle.Fill;
            host.Controls.Add(this);
            if (inOwnWindow) host.Show();
        }

        public void AddSupportedAction(string key, ActionModuleHandler handler, bool onUiThread = false)
        {
            m_actions[key] = Dispatch(handler.Invoke, onUiThread);
        }

        public void AddSupportedEvent(string key, EventModuleHandler handler, bool onUiThread = false)
        {
            if (!m_events.ContainsKey(key)) m_events[key] = new List<Func<string, object, EventArgs, EventArgs>>();
            m_events[key].Add(Dispatch(handler.Invoke, onUiThread));
        }

        public EventArgs PerformAction(string key, object sender, EventArgs e)
        {
            return m_actions[key](key, sender, e);
        }

        /// <summary>
        /// Calls every handler registered for the event key.
        /// </summary>
        protected void RaiseEvent(string key, EventArgs e)
        {
            if (!m_events.TryGetValue(key, out var handlers)) return;
            foreach (var handler in handlers.ToList()) handler(key, this, e);
        }

        private Func<string, object, EventArgs, EventArgs> Dispatch(Func<string, object, EventArgs, EventArgs> handler, bool onUiThread)
        {
            if (!onUiThread) return handler;
            return (key, sender, e) => InvokeRequired ? (EventArgs)Invoke(handler, key, sender, e) : handler(key, sender, e);
        }
    }

    /// <summary>
    /// The shell's module registry: finds module classes by their ModuleAttribute name.
    /// </summary>
    public class ModuleInfoCollection
    {
        private static ModuleInfoCollection s_instance;
        private readonly Dictionary<string, ModuleInfo> m_modules = new Dictionary<string, ModuleInfo>();

        private ModuleInfoCollection()
        {
            foreach (Type type in typeof(ModuleInfoCollection).Assembly.GetTypes())
                foreach (ModuleAttribute attribute in type.GetCustomAttributes(typeof(ModuleAttribute), false))
                    m_modules[attribute.Name] = new ModuleInfo(type);
        }

        public static ModuleInfoCollection InstanceOf()
        {
            return s_instance ?? (s_instance = new ModuleInfoCollection());
        }

        public ModuleInfo this[string moduleName] { get { return m_modules[moduleName]; } }

        /// <summary>
        /// A module tells the shell it is closing; the shell shows the text as its status.
        /// </summary>
        public static void OnModuleDisposing(object module, string text)
        {
            Console.WriteLine(text ?? module.GetType().Name);
        }

        public static void OnModuleDisposed(object module, string text)
        {
            Console.WriteLine(text ?? module.GetType().Name + " closed");
        }
    }

    public class ModuleInfo
    {
        private readonly Type m_type;

        internal ModuleInfo(Type type) { m_type = type; }

        public IModule CreateModule(Control owner, LoadOptionsArgs options, bool show)
        {
            var module = (IModule)Activator.CreateInstance(m_type);
            if (module is BaseUserControl control) control.Options = options;
            if (show) module.ShowUI(false, owner);
            return module;
        }
    }
}

namespace PELDEBEX.Client.Framework.Main
{
    /// <summary>
    /// The selecting panel: lists the server's drivings; a selection raises the selection event
    /// with the selected entities, and the select action selects the entities it is given.
    /// </summary>
    [Module("SelectItems.Driving")]
    [Module("Main.BusinessPanel.Modules.ctrlBusinessPanel")]
    public class DrivingPanel : BaseUserControl
    {
        private readonly ListBox m_lstDrivings = new ListBox { Dock = DockStyle.Fill, Name = "m_lstDrivings", IntegralHeight = false };

        public DrivingPanel()
        {
            foreach (var driving in ServerProvider.Server.Drivings)
                m_lstDrivings.Items.Add(new EntityItem(driving.Name, driving.Id));
            Controls.Add(m_lstDrivings);
            HandleCreated += (sender, e) =>
                m_lstDrivings.SelectionMode = Options != null && Options.MultiSelect ? SelectionMode.MultiExtended : SelectionMode.One;
            m_lstDrivings.SelectedIndexChanged += (sender, e) => OnSelectionChanged();
            AddSupportedAction("SelectItems.Driving", SelectItems);
            AddSupportedAction("Main.BusinessPanel.SupportedKeys.SelectItems", SelectItems);
        }

        private void OnSelectionChanged()
        {
            var args = new MultiEntityArgs(m_lstDrivings.SelectedItems.Cast<EntityItem>().ToList());
            RaiseEvent("SelectItems.SelectItemsChanged", args);
            RaiseEvent("Main.BusinessPanel.EventKeys.SelectedEntitiesChanged", args);
        }

        private EventArgs SelectItems(string key, object sender, EventArgs e)
        {
            var wanted = ((SelectItemsArgs)e).Entities.Select(item => item.Entity).ToList();
            m_lstDrivings.ClearSelected();
            for (int i = 0; i < m_lstDrivings.Items.Count; i++)
                if (wanted.Contains(((EntityItem)m_lstDrivings.Items[i]).Entity))
                    m_lstDrivings.SetSelected(i, true);
            return null;
        }
    }
}
