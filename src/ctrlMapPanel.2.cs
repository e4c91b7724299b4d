/*
 * Hosts the map control supplied by an IMapProvider inside a panel and forwards location, route
 * and print requests to that provider. The constructor stores the provider, fills the panel with
 * the provider's control and then hooks Load. Release closes the provider and detaches its control
 * from the panel.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Map.GoogleMap;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Client.Map.VirtualEarth;
using log4net;

namespace PELDEBEX.Client.Map.Main
{
	/// <summary>
	/// Summary description for ctrlMapPanel.
	/// </summary>
	public class ctrlMapPanel : XtraUserControl
	{
		/// <summary>
		/// Every public operation is delegated to this provider, and the same provider supplies the
		/// control shown in the panel.
		/// </summary>
		private readonly IMapProvider m_mapProvider;
		private readonly static ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private Control m_mapCtrl;
		private System.ComponentModel.IContainer components = null;

		public ctrlMapPanel(IMapProvider mapProvider)
		{
			InitializeComponent();

			m_mapProvider = mapProvider;

			InitControls();
			InitEvents();
		}

	
		private void InitControls()
		{
			SuspendLayout();

			// The provider's control is docked to fill, so it covers the whole panel and resizes
			// with it.
			m_mapCtrl = m_mapProvider.Ctrl;
			m_mapCtrl.Dock = DockStyle.Fill;

			Controls.Add(m_mapCtrl);

			ResumeLayout(false);
		}

		private void InitEvents()
		{
			Load += new EventHandler(ctrlMapPanel_Load);
		}

		#region Public Region

		public bool AddLocation(Location location)
    	{
    		return m_mapProvider.AddLocation(location);
    	}

		public void CenterLocation(Location location)
		{
			m_mapProvider.CenterLocation(location);
		}

		public bool RemoveLocation(Location location)
		{
			return m_mapProvider.RemoveLocation(location);
		}

		public void ShowRoute(Location[] locations)
		{
			// A route needs at least two points. With zero or one location the provider is never
			// called, so no route is drawn and any existing route stays as it was.
			if(locations.Length < 2)
				return;

			m_mapProvider.ShowRoute(locations);
		}

		public void ClearRoute()
		{
			m_mapProvider.ClearRoute();
		}

		public void Print()
		{
			m_mapProvider.Print();
		}

		public void Release()
		{
			// Any exception from closing or detaching is logged and swallowed, so callers never
			// see a failure from Release.
			try
			{				
                m_mapProvider.Close();
                Focus();

                Controls.Remove(m_mapCtrl);
                m_mapCtrl = null;
			}
			catch(Exception ex)
			{
				m_logger.Error("Failed to release map panel!", ex);
			}
		}

		#endregion

		#region Event handler region

		private void ctrlMapPanel_Load(object sender, EventArgs e)
		{
			// The provider's control is repainted once, when the panel first loads.
			m_mapCtrl.Refresh();
		}
		
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// Designer support - required method to support the Designer
		// Use the code editor to modify the contents of this method.
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ctrlMapPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ctrlMapPanel";
			this.Size = new System.Drawing.Size(672, 496);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
