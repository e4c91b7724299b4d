/*
 * Implements a map module as a user control with three parts: a business panel module on the top
 * left, a location list on the bottom left and a map panel on the right. The location list and the
 * map panel share one selected map provider. When exactly one entity is selected in the business
 * panel, that entity's post addresses are loaded into the list. The FindLocation action first
 * selects the given entities in the business panel, then loads their addresses into the list, with
 * the user's own address first when the config allows it. The business panel module must exist
 * before handlers are registered on it.
 */
#region directives

using System;
using System.Windows.Forms;
using BaseUserControl = PELDEBEX.Client.Framework.BaseUserControl;
using IMapProvider = PELDEBEX.Client.Map.IProvider.IMapProvider;
using Location = PELDEBEX.Client.Map.IProvider.Location;
using ProviderFactory = PELDEBEX.Client.Map.IProvider.ProviderFactory;
using PostAddress = PELDEBEX.ServerCluster.Property.PostAddress;

using DevExpress.XtraEditors;
using log4net;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Map.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Library.ClientLibrary;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Property;

#endregion

namespace PELDEBEX.Client.Map.Main
{
    [ModuleAttribute("Map.Modules.ctrlMain")]
	public sealed class ctrlMain : BaseUserControl
	{
		#region constants
		private static readonly ILog m_logger = LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );
		#endregion
		#region	Class Members

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Server proxy captured at construction; the selection handler reads post addresses
		/// through it.
		/// </summary>
		private readonly IClientImpl m_server = ServerProvider.Server;

		#endregion

		#region Class Interface

		#region Constructors
		public ctrlMain()
		{
			InitializeComponent();
			// Must run before RegisterHandlers, because it creates m_modBusinessPanel, which
			// RegisterHandlers subscribes to.
			InitControls();

			RegisterHandlers();

			//Init events
			InitEvents();
			
			//check if we should show the user address.
			if(PELDEBEX.Client.Config.Map.IfShowMyAddress)
				ShowUserAddressMapLocation();
        }


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				ModuleInfoCollection.OnModuleDisposing(this, LanguageService.GetString("Form.Main.Shell.Progress.Close.5"));
				// LanguageService exposes a static event, so unsubscribing here stops it from
				// holding or calling into this disposed control.
				LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;
				m_ctrlMapPanel.Release();
                if( components != null )
				{
					components.Dispose();
				}

				ModuleInfoCollection.OnModuleDisposed(this, null);
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Initializes controls.
		/// </summary>
		private void InitControls()
		{
			this.SuspendLayout();
			// Progress form for child creation; it is closed in the finally block even if a module
			// or provider call throws.
			frmProgress frm = new AsyncProgress(false, false).Frm;
			frm.Maximum = 5;
			try
			{
				frm.step("Initializing business panel...");
				//Initialize business panel
				frm.step(LanguageService.GetString("Progress.Map.1"));
				// Looks up the business panel module by key in the module registry and creates it
				// with this control as owner; ShowUI then hosts its UI inside m_pnlBusiness.
				m_modBusinessPanel = ModuleInfoCollection.InstanceOf()["Main.BusinessPanel.Modules.ctrlBusinessPanel"].
					CreateModule(
					this,
					new LoadOptionsArgs(false,true,true,false,false),
					false
				);
				m_modBusinessPanel.ShowUI( false,  m_pnlBusiness );

				//Initialize location list
				frm.step(LanguageService.GetString("Progress.Map.2"));
				// One provider instance is passed to both the location list and the map panel, and
				// later centered on the user's address.
				m_mapProvider = IProvider.ProviderFactory.SelectedProvider;
				m_ctrlLocationList = new ctrlLocationList(m_mapProvider);
				m_ctrlLocationList.Dock = DockStyle.Fill;
				m_pnlAddress.Controls.Add(m_ctrlLocationList);

				//Initialize map
				frm.step(string.Format(LanguageService.GetString("Progress.Map.3"), m_mapProvider.Name));
				m_ctrlMapPanel = new ctrlMapPanel(m_mapProvider);
				m_ctrlMapPanel.Dock = DockStyle.Fill;
				m_pnlMap.Controls.Add(m_ctrlMapPanel);
			}
			finally
			{
				frm.close();
			}
			this.ResumeLayout(false);
			// Sets the localized title once the layout is complete.
			ChangeUILanguage();
		}

        /// <summary>
		/// Register event handlers and action handlers.
		/// </summary>
		public override void RegisterHandlers()
		{
			/////////////////////////////////
			//Action handlers.
			/////////////////////////////////
			AddSupportedAction("Map.SupportedKeys.FindLocation", new ActionModuleHandler(OnFindLocation));

			/////////////////////////////////
			//Event handlers
			/////////////////////////////////
			m_modBusinessPanel.AddSupportedEvent("Main.BusinessPanel.EventKeys.SelectedEntitiesChanged", new EventModuleHandler(OnSelectedEntityChanged));
		}

		private void InitEvents()
		{
			LanguageService.OnLanguageChanged				+= LanguageService_OnLanguageChanged;
		}


		#endregion

		#region Events handlers.

		/// <summary>
		/// Null or empty address text, or text that fails to parse to an address, shows nothing;
		/// otherwise the address is added to the list and the map is centered on it.
		/// </summary>
		private void ShowUserAddressMapLocation()
		{
			string addressText = UserDB.CurrentUserPublicInfo().PostAddress;
            var postAddress = string.IsNullOrEmpty(addressText) ? null : PELDEBEX.Library.ClientLibrary.PostAddress.ParsePostAddress(addressText);
            if (postAddress != null)
			{
				var currentUserAddressLocation = new Location(postAddress);
				
                m_ctrlLocationList.AddLocation(currentUserAddressLocation);
                m_mapProvider.CenterLocation(currentUserAddressLocation);
			}
		}
		#endregion

		#region Action handlers
		/// <summary>
		/// The list is cleared on every selection change, so selecting zero or several entities
		/// leaves it empty. A server read failure is logged and also leaves the list empty. Each
		/// address is labelled with the entity name; for example, one entity with three addresses
		/// gives three locations loaded from index 0.
		/// </summary>
		private EventArgs OnSelectedEntityChanged(string key, object sender, EventArgs e)
		{
			m_ctrlLocationList.Clear();
			var ea = (MultiEntityArgs)e;
			if(ea.Entities.Count != 1)
				return null;

            System.Collections.Generic.IList<PostAddress> addressList;
			try
			{
				addressList = m_server.PostAddressDB.ReadAll(ea.Entities[0].Entity);
			}
			catch (Exception exception)
			{
				m_logger.Error("Failed to retrieve post addresses!", exception);
				return null;
			}
            var locations = new Location[addressList.Count];
			for (int i = 0; i < locations.Length; i++)
			{
				addressList[i].Label = ea.Entities[0].Name;
				locations[i] = new Location(addressList[i]);
			}

			if( locations.Length != 0)
				m_ctrlLocationList.LoadLocations(locations, 0, false, false);
			return null;
		}

		/// <summary>
		/// Builds the address list with the user's address, labelled by the login contact, first
		/// when enabled. Entity addresses follow, each labelled by the entity at the same index, so
		/// Entities must be at least as long as EntityAddresses. For example, the user's address
		/// plus two entity addresses gives three entries, with the user's at index 0.
		/// </summary>
		private EventArgs OnFindLocation(string key, object sender, EventArgs e)
		{
			var findLocationEventArgs = (FindLocationEventArgs)e;
			var ea = new SelectItemsArgs(findLocationEventArgs.PanelType, findLocationEventArgs.Entities);
			m_modBusinessPanel.PerformAction("Main.BusinessPanel.SupportedKeys.SelectItems", this, ea);
            var addressList = new System.Collections.Generic.List<PostAddress>(); 
			if(PELDEBEX.Client.Config.Map.IfShowMyAddress && findLocationEventArgs.MyAddress != null)
			{
				findLocationEventArgs.MyAddress.Label = PELDEBEX.Client.Global.Global.LoginContact.ToString();
				addressList.Add(findLocationEventArgs.MyAddress);
			}
			for (int i = 0; i < findLocationEventArgs.EntityAddresses.Length; i++)
			{
				findLocationEventArgs.EntityAddresses[i].Label = findLocationEventArgs.Entities[i].Name;
				addressList.Add(findLocationEventArgs.EntityAddresses[i]);
			}
			FindLocation(addressList);
			return null;
		}

		/// <summary>
		/// Clears the list, markers and route before loading the new locations.
		/// </summary>
		private void FindLocation(System.Collections.Generic.IList<PostAddress> addressList)
		{
			m_ctrlLocationList.Clear();
			foreach (Location location in m_ctrlLocationList.Locations)
				m_ctrlMapPanel.RemoveLocation(location);
			m_ctrlMapPanel.ClearRoute();
            var locations = new Location[addressList.Count] ;
			for(int i=0; i<locations.Length; i++)
				locations[i] = new Location(addressList[i]);
			frmProgress frm = new AsyncProgress(false, false).Frm;
			try
			{
				frm.step(LanguageService.GetString("Progress.Map.4"));
				// A route is requested only when the config enables it and there are at least two
				// locations; a single address is shown without a route.
				m_ctrlLocationList.LoadLocations(locations, 1, true, PELDEBEX.Client.Config.Map.IfShowRoute&&locations.Length>1);
			}
			finally
			{
				frm.close();
			}
		}
		#endregion

		/// <summary>
		/// The event may fire off the UI thread, so BeginInvoke queues the title update onto the UI
		/// thread without blocking the caller.
		/// </summary>
		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			if (InvokeRequired)
				BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
			else
				ChangeUILanguage();
		}
		private void ChangeUILanguage()
		{
			// Does nothing when the language service is disabled, leaving the title unchanged.
			if(!LanguageService.Enabled) return;
			Text = LanguageService.GetString("Form.Map.Main.ctrlMain.Title");
		}

		private delegate void ChangeUILanguageDlg();

		#region designer code
		private DevExpress.XtraEditors.PanelControl m_pnlAddress;
		private DevExpress.XtraEditors.PanelControl m_pnlBusiness;
		private DevExpress.XtraEditors.PanelControl m_pnlLeft;
		private DevExpress.XtraEditors.PanelControl m_pnlMap;
		private DevExpress.XtraEditors.SplitterControl m_splitterLeftRight;
		private DevExpress.XtraEditors.SplitterControl m_splitterTopBottom;
		private ctrlLocationList m_ctrlLocationList;
		private ctrlMapPanel m_ctrlMapPanel;
		private IMapProvider m_mapProvider;
		private IModule m_modBusinessPanel;
		/// <summary>
		/// Controls docked to the same parent are laid out in reverse add order, so the Fill panels
		/// are added first; the Bottom and Left panels then claim their edges before the Fill
		/// panels take the remaining space.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_pnlAddress = new DevExpress.XtraEditors.PanelControl();
			this.m_pnlBusiness = new DevExpress.XtraEditors.PanelControl();
			this.m_pnlMap = new DevExpress.XtraEditors.PanelControl();
			this.m_pnlLeft = new DevExpress.XtraEditors.PanelControl();
			this.m_splitterTopBottom = new DevExpress.XtraEditors.SplitterControl();
			this.m_splitterLeftRight = new DevExpress.XtraEditors.SplitterControl();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlAddress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlBusiness)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlMap)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlLeft)).BeginInit();
			this.m_pnlLeft.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_pnlAddress
			// 
			this.m_pnlAddress.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.m_pnlAddress.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_pnlAddress.Location = new System.Drawing.Point(0, 460);
			this.m_pnlAddress.Name = "m_pnlAddress";
			this.m_pnlAddress.Size = new System.Drawing.Size(342, 326);
			this.m_pnlAddress.TabIndex = 0;
			// 
			// m_pnlBusiness
			// 
			this.m_pnlBusiness.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.m_pnlBusiness.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_pnlBusiness.Location = new System.Drawing.Point(0, 0);
			this.m_pnlBusiness.Name = "m_pnlBusiness";
			this.m_pnlBusiness.Size = new System.Drawing.Size(342, 454);
			this.m_pnlBusiness.TabIndex = 0;
			// 
			// m_pnlMap
			// 
			this.m_pnlMap.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.m_pnlMap.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_pnlMap.Location = new System.Drawing.Point(348, 0);
			this.m_pnlMap.Name = "m_pnlMap";
			this.m_pnlMap.Size = new System.Drawing.Size(704, 786);
			this.m_pnlMap.TabIndex = 6;
			// 
			// m_pnlLeft
			// 
			this.m_pnlLeft.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.m_pnlLeft.Controls.Add(this.m_pnlBusiness);
			this.m_pnlLeft.Controls.Add(this.m_splitterTopBottom);
			this.m_pnlLeft.Controls.Add(this.m_pnlAddress);
			this.m_pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.m_pnlLeft.Location = new System.Drawing.Point(0, 0);
			this.m_pnlLeft.Name = "m_pnlLeft";
			this.m_pnlLeft.Size = new System.Drawing.Size(342, 786);
			this.m_pnlLeft.TabIndex = 0;
			// 
			// m_splitterTopBottom
			// 
			this.m_splitterTopBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_splitterTopBottom.Location = new System.Drawing.Point(0, 454);
			this.m_splitterTopBottom.Name = "m_splitterTopBottom";
			this.m_splitterTopBottom.Size = new System.Drawing.Size(342, 6);
			this.m_splitterTopBottom.TabIndex = 0;
			this.m_splitterTopBottom.TabStop = false;
			// 
			// m_splitterLeftRight
			// 
			this.m_splitterLeftRight.Location = new System.Drawing.Point(342, 0);
			this.m_splitterLeftRight.Name = "m_splitterLeftRight";
			this.m_splitterLeftRight.Size = new System.Drawing.Size(6, 786);
			this.m_splitterLeftRight.TabIndex = 1;
			this.m_splitterLeftRight.TabStop = false;
			// 
			// ctrlMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_pnlMap);
			this.Controls.Add(this.m_splitterLeftRight);
			this.Controls.Add(this.m_pnlLeft);
			this.Name = "ctrlMain";
			this.Size = new System.Drawing.Size(1052, 786);
			((System.ComponentModel.ISupportInitialize)(this.m_pnlAddress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlBusiness)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlMap)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlLeft)).EndInit();
			this.m_pnlLeft.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
