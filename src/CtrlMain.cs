/*
 * Builds the map screen and keeps its parts in step: the left side hosts a driving-selection
 * module above a location list, and the right side hosts the map panel. The location list and the
 * map panel share one map provider taken from the provider factory. The constructor order matters:
 * the designer layout creates the panels, the child controls go into them, and only then are
 * actions registered, because that registration needs the selection module. Two paths fill the
 * location list: a "Find.Address" action with deduplicated addresses, and selection changes in the
 * module, whose addresses are read from the server.
 */
using DevExpress.XtraEditors;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Client.Framework.Map.EventArgs;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Map.Main
{
    /// <summary>
    /// Map user control
    /// </summary>
    [Module("Map.Modules.CtrlMain")]
    public sealed class CtrlMain : BaseUserControl
    {
        // Static logger instance shared across CtrlMain instances
        private static readonly ILogger Logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        // Client implementation for accessing server data
        private readonly IClientImpl _clientImpl;
        // Controls location address list
        private CtrlLocationList _ctrlLocationList;
        // Controls map panel
        private CtrlMapPanel _ctrlMapPanel;
        // Map provider
        private IMapProvider _mapProvider;
        // Module for driving selecting module (select driving) 
        private IModule m_selectModule;
        private IContainer components;
        private PanelControl m_pnlAddress;
        private PanelControl m_pnlBusiness;
        private PanelControl m_pnlLeft;
        private PanelControl m_pnlMap;
        private SplitterControl m_splitterBottom_BusinessPanel_LocationPanel;
        private SplitterControl m_splitterLeft_Panel_MapPanel;

        /// <summary>
        /// Constructor
        /// </summary>
        public CtrlMain()
        {
            // Server access is stored first; OnSelectItemsChanged later reads the selected
            // entity's addresses through it.
            _clientImpl = ServerProvider.Server;
            // The designer panels must exist before InitializeControls adds child controls to
            // them.
            InitializeComponent();
            InitializeControls();
            RegisterEventHandlers();
            // Must run after InitializeControls, because it subscribes to m_selectModule, which is
            // null until then.
            RegisterHandlers();
        }

        /// <summary>
        /// Initializes controls
        /// </summary>
        private void InitializeControls()
        {
            SuspendLayout();

            // Show Progress while initializing
            IProgressDialog progress = new AsyncProgress(false, false).Frm;
            progress.Maximum = 5;
            try
            {
                progress.Step(@"Driver module");

                // Creates selecting module to select drivings
                progress.Step(LanguageService.GetString("Status initializing"));
                // The selection module is looked up by key and created with this control as owner;
                // the flags are as commented, so it allows a single selection only.
                m_selectModule = ModuleInfoCollection.InstanceOf()[@"SelectItems.Driving"].CreateModule(this,
                    new LoadOptionsArgs(
                        true, // External Loadoption
                        true, // Left Panel
                        true, // Right Panel,
                        false, // Bottom Panel
                        false, // Allow Multiselect
                        null, // Address Hit Label
                        null, // Driving Hit Label
                        null, // Work Order Hit Label
                        null, // Resource Hit Label
                        null // Customer Hit Label
                    ), false);
                // Places the module's UI inside the upper-left business panel.
                m_selectModule.ShowUI(false, m_pnlBusiness, true);

                // Create and initialize Map Provider
                progress.Step(LanguageService.GetString("PlugIns"));
                // The same provider instance goes to both the location list and the map panel, so
                // both work against one map.
                _mapProvider = IProvider.ProviderFactory.SelectedProvider;

                // Create and initialize CtrlLocationList 
                //   and add it to LocationPanel
                _ctrlLocationList = new CtrlLocationList(_mapProvider)
                { Dock = DockStyle.Fill };
                m_pnlAddress.Controls.Add(_ctrlLocationList);

                // Create and initialize CtrlMapPanel 
                //   and add it to MapPanel
                progress.Step(string.Format(LanguageService.GetString("LoadPlugIn"), _mapProvider.Name));
                _ctrlMapPanel = new CtrlMapPanel(_mapProvider)
                { Dock = DockStyle.Fill };
                m_pnlMap.Controls.Add(_ctrlMapPanel);
            }
            finally
            {
                // Closed in finally so the progress dialog disappears even if module or provider
                // setup throws.
                progress.close();
            }

            ResumeLayout(false);

            // Sets Initial values
            InitializeMap();
        }

        /// <summary>
        /// Registers Load and language changed events.
        /// </summary>
        private void RegisterEventHandlers()
        {
            Load += OnLoad;
            // A global subscription; Dispose removes it so a disposed control is not kept alive or
            // called.
            LanguageService.LanguageChanged += OnLanguageChanged;
        }

        /// <summary>
        /// Registers additional event handlers.
        /// </summary>
        public override void RegisterHandlers()
        {
            // Register actions
            AddSupportedAction("Find.Address", FindAddressOnMap, false);
            // Lets other modules ask whether the map has finished loading.
            AddSupportedAction("IsMapLoaded", OnIsMapLoaded, false);
            // Each selection change in the module is routed to OnSelectItemsChanged.
            m_selectModule.AddSupportedEvent("SelectItems.SelectItemsChanged",
                OnSelectItemsChanged, false);
        }

        // Waits until the map is loaded, then shows traffic and own address.
        private async void OnLoad(object sender, System.EventArgs e)
        {
            // The handler is async void, so any exception must be caught here; otherwise it would
            // escape to the UI message loop.
            try
            {
                Stopwatch stopwatch = Stopwatch.StartNew();

                // Wait until the map is loaded. Max 15 sec. 
                while (!_mapProvider.IsMapLoaded)
                {
                    // Polls every 100 ms, about 150 checks at most; on timeout the loop just ends
                    // and traffic and own address are still attempted.
                    await System.Threading.Tasks.Task.Delay(100);

                    if (stopwatch.Elapsed > TimeSpan.FromSeconds(15))
                        break;
                }

                stopwatch.Stop();

                // Show traffic and own address
                if (Config.Map.ShowTraffic)
                    _mapProvider.ShowTraffic();
                if (Config.Map.ShowMyAddress)
                    ShowMyAddress();
            }
            catch (Exception ex)
            {
                // Don't disturb user...
                Logger.LogError(ex, MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Adds the logged-in contact's postal address to the list, labelled with the contact's
        /// name, and centres the map on it.
        /// </summary>
        private void ShowMyAddress()
        {
            ContactItem contactItem = PELDEBEX.Client.Access.Cache.Shared.ContactDB.ContactFromContactId(Global.Global.LoginContactId);
            PostAddress myAddress = contactItem.PostAddress;
            // An address whose text is blank is treated as no address, so nothing is added or
            // centred.
            if (myAddress == null || string.IsNullOrWhiteSpace(myAddress.ToString()))
            {
                return;
            }

            var myLocation = new Location(myAddress) { Label = contactItem.Name };
            _ctrlLocationList.AddLocation(myLocation);
            _mapProvider.CenterLocation(myLocation);
        }

        /// <summary>
        /// Loads the addresses of the selected entity into the location list
        /// </summary>
        private EventArgs OnSelectItemsChanged(
            string command, object sender, EventArgs e)
        {
            // Remove previous locations
            _ctrlLocationList.Clear();

            // Get result from selecting names
            MultiEntityArgs args = (MultiEntityArgs)e;
            // Only a single selected entity loads addresses; zero or several leave the list empty,
            // as it was cleared above.
            if (args.Entities.Count != 1)
                return null;

            IList<PostAddress> addresses;
            try
            {
                // On a read failure the error is logged and the list stays empty.
                addresses = _clientImpl.PostAddressDB.ReadAll(
                    args.Entities[0].Entity);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to read addresses for selected entity");
                return null;
            }
            Location[] locations = new Location[addresses.Count];
            for (int i = 0; i < locations.Length; i++)
            {
                // Every address gets the entity's name as label; an entity with 3 addresses gives
                // 3 locations with the same label.
                addresses[i].Label = args.Entities[0].Name;
                locations[i] = new Location(addresses[i]);
            }

            // If not 0, add locations to the location panel. 
            if (locations.Length != 0)
            {
                // This call uses different arguments from the one in LoadAddresses, which shows a
                // progress dialog and may draw a route.
                _ctrlLocationList.LoadLocations(
                    locations, 0,
                    false, false);
            }

            return null;
        }

        private EventArgs OnIsMapLoaded(string action, object sender, EventArgs e)
        {
            // Reports the provider's loaded flag at the moment of the call.
            return new IsMapLoadedEventArgs(_mapProvider.IsMapLoaded);
        }

        /// <summary>
        /// Find address on map. 
        /// Send selected driving address to locationlist
        /// </summary>
        private EventArgs FindAddressOnMap(
            string action, object sender, EventArgs e)
        {
            //// Handle event: Find.Address
            FindLocationEventArgs findLocation = (FindLocationEventArgs)e;

            // Select the entities in the selecting module
            SelectItemsArgs selectItemsArgs = new SelectItemsArgs(
                findLocation.PanelType, findLocation.Entities);
            // Passes the entities to the selection module so its UI reflects them.
            m_selectModule.PerformAction("SelectItems.Driving", this, selectItemsArgs);

            // Add my own address
            HashSet<string> addressesAdded = new HashSet<string>();
            List<PostAddress> addressesToAdd = new List<PostAddress>();

            // The own address goes first, and its text is recorded so that an equal entity address
            // is skipped below.
            if (Config.Map.ShowMyAddress && findLocation.MyAddress != null)
            {
                findLocation.MyAddress.Label = Global.Global.LoginContact.ToString();
                addressesAdded.Add(findLocation.MyAddress.ToString());
                addressesToAdd.Add(findLocation.MyAddress);
            }

            // Add entity addresses
            for (int j = 0; j < findLocation.EntityAddresses.Length; j++)
            {
                // Skip duplicates (same address)
                string addressString = findLocation.EntityAddresses[j].ToString();
                // Duplicates are found by address text: entity addresses A, B, A add A and B only.
                // Index j is used for both EntityAddresses and Entities, so the two arrays must
                // line up.
                if (!addressesAdded.Contains(addressString))
                {
                    addressesAdded.Add(addressString);
                    findLocation.EntityAddresses[j].Label =
                        findLocation.Entities[j].Name; // Add ToolTip text
                    addressesToAdd.Add(findLocation.EntityAddresses[j]);
                }
            }

            // Replaces whatever the list and map showed before with the collected addresses.
            LoadAddresses(addressesToAdd);

            return null;
        }


        // Clear previous locations and markers, then load the addresses
        private void LoadAddresses(IEnumerable<PostAddress> addresses)
        {
            _ctrlLocationList.Clear();
            // Clear only empties the address box, so Locations still holds the shown list; its
            // markers are removed from the last index down, as each removal shifts the later ones.
            for (int j = _ctrlLocationList.Locations.Length - 1; j >= 0; j--)
                _ctrlMapPanel.RemoveLocation(j);
            // Clears any route from the previous load before new locations arrive.
            _ctrlMapPanel.ClearRoute();

            // Convert addresses to Locations
            List<Location> locations = new List<Location>();
            foreach (PostAddress postAddress in addresses)
                locations.Add(new Location(postAddress));

            // A progress dialog is shown while coordinates are fetched and is closed in finally.
            IProgressDialog progress = new AsyncProgress(false, false).Frm;
            try
            {
                progress.Step(LanguageService.GetString("Fetch coordinates"));
                // A route is requested only when ShowRoute is on and there are at least two
                // locations; a single address gives markers only.
                _ctrlLocationList.LoadLocations(locations, 1,
                    true, Config.Map.ShowRoute && locations.Count > 1);
            }
            finally
            {
                progress.close();
            }
        }


        /// <summary>
        /// Called by LanguageService on language changed event
        /// </summary>
        private void OnLanguageChanged(object sender, string language)
        {
            // The event may be raised on a non-UI thread; BeginInvoke queues the title update on
            // the UI thread without blocking the caller.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(InitializeMap));
                return;
            }
            InitializeMap();
        }

        /// <summary>
        /// Sets the localized title
        /// </summary>
        private void InitializeMap()
        {
            // Only the title depends on the language here, so a language change re-runs just this.
            Text = LanguageService.GetString("Map");
        }

        /// <summary>
        /// Cleans up unused resources.
        /// Calls Base.Dispose to do the real cleaning 
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Notifies the module collection before any resources are released;
                // OnModuleDisposed follows after cleanup.
                ModuleInfoCollection.OnModuleDisposing(this, LanguageService.GetString("Map on close"));

                // Stops language callbacks before the map is torn down.
                LanguageService.LanguageChanged -= OnLanguageChanged;

                // Closes the provider and detaches its map control; errors there are logged inside
                // Release.
                _ctrlMapPanel.Release();

                if (components != null)
                    components.Dispose();

                ModuleInfoCollection.OnModuleDisposed(this, null);
            }
            // Base cleanup runs on both the disposing and the finalizer path.
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            m_pnlAddress = new PanelControl();
            m_pnlBusiness = new PanelControl();
            m_pnlMap = new PanelControl();
            m_pnlLeft = new PanelControl();
            m_splitterBottom_BusinessPanel_LocationPanel = new SplitterControl();
            m_splitterLeft_Panel_MapPanel = new SplitterControl();
            ((ISupportInitialize)m_pnlAddress).BeginInit();
            ((ISupportInitialize)m_pnlBusiness).BeginInit();
            ((ISupportInitialize)m_pnlMap).BeginInit();
            ((ISupportInitialize)m_pnlLeft).BeginInit();
            m_pnlLeft.SuspendLayout();
            SuspendLayout();
            // 
            // m_pnlAddress
            // 
            m_pnlAddress.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            m_pnlAddress.Dock = DockStyle.Bottom;
            m_pnlAddress.Location = new System.Drawing.Point(0, 460);
            m_pnlAddress.Name = "m_pnlAddress";
            m_pnlAddress.Size = new System.Drawing.Size(342, 326);
            m_pnlAddress.TabIndex = 0;
            // 
            // m_pnlBusiness
            // 
            m_pnlBusiness.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            m_pnlBusiness.Dock = DockStyle.Fill;
            m_pnlBusiness.Location = new System.Drawing.Point(0, 0);
            m_pnlBusiness.Name = "m_pnlBusiness";
            m_pnlBusiness.Size = new System.Drawing.Size(342, 454);
            m_pnlBusiness.TabIndex = 0;
            // 
            // m_pnlMap
            // 
            m_pnlMap.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            m_pnlMap.Dock = DockStyle.Fill;
            m_pnlMap.Location = new System.Drawing.Point(348, 0);
            m_pnlMap.Name = "m_pnlMap";
            m_pnlMap.Size = new System.Drawing.Size(704, 786);
            m_pnlMap.TabIndex = 6;
            // 
            // m_pnlLeft
            // 
            m_pnlLeft.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            m_pnlLeft.Controls.Add(m_pnlBusiness);
            m_pnlLeft.Controls.Add(m_splitterBottom_BusinessPanel_LocationPanel);
            m_pnlLeft.Controls.Add(m_pnlAddress);
            m_pnlLeft.Dock = DockStyle.Left;
            m_pnlLeft.Location = new System.Drawing.Point(0, 0);
            m_pnlLeft.Name = "m_pnlLeft";
            m_pnlLeft.Size = new System.Drawing.Size(342, 786);
            m_pnlLeft.TabIndex = 0;
            // 
            // m_splitterBottom_BusinessPanel_LocationPanel
            // 
            m_splitterBottom_BusinessPanel_LocationPanel.Dock = DockStyle.Bottom;
            m_splitterBottom_BusinessPanel_LocationPanel.Location = new System.Drawing.Point(0, 454);
            m_splitterBottom_BusinessPanel_LocationPanel.Name = "m_splitterBottom_BusinessPanel_LocationPanel";
            m_splitterBottom_BusinessPanel_LocationPanel.Size = new System.Drawing.Size(342, 6);
            m_splitterBottom_BusinessPanel_LocationPanel.TabIndex = 0;
            m_splitterBottom_BusinessPanel_LocationPanel.TabStop = false;
            // 
            // m_splitterLeft_Panel_MapPanel
            // 
            m_splitterLeft_Panel_MapPanel.Location = new System.Drawing.Point(342, 0);
            m_splitterLeft_Panel_MapPanel.Name = "m_splitterLeft_Panel_MapPanel";
            m_splitterLeft_Panel_MapPanel.Size = new System.Drawing.Size(6, 786);
            m_splitterLeft_Panel_MapPanel.TabIndex = 1;
            m_splitterLeft_Panel_MapPanel.TabStop = false;
            // 
            // CtrlMain
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_pnlMap);
            Controls.Add(m_splitterLeft_Panel_MapPanel);
            Controls.Add(m_pnlLeft);
            Name = "CtrlMain";
            Size = new System.Drawing.Size(1052, 786);
            ((ISupportInitialize)m_pnlAddress).EndInit();
            ((ISupportInitialize)m_pnlBusiness).EndInit();
            ((ISupportInitialize)m_pnlMap).EndInit();
            ((ISupportInitialize)m_pnlLeft).EndInit();
            m_pnlLeft.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
