using DevExpress.XtraEditors;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Map.Main
{
    /// <summary>
    /// CtrlMapPanel: Map control. Used by CtrlMain
    /// </summary>
    public class CtrlMapPanel : XtraUserControl
    {
        // Static logger instance shared across CtrlMapPanel instances
        private static readonly ILogger Logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        // Map provider
        private readonly IMapProvider _mapProvider;
        // Map
        private Control _ctrlMap;
        private IContainer components;

        /// <summary>
        /// Constructor. Create map Plugin control and set up map
        /// </summary>
        public CtrlMapPanel(IMapProvider mapProvider)
        {
            InitializeComponent();
            _mapProvider = mapProvider;
            // The provider is stored before InitializeCtrlMap, which reads its control.
            InitializeCtrlMap();
            RegisterHandlers();
        }

        /// <summary>
        /// Adds the provider's map control
        /// </summary>
        private void InitializeCtrlMap()
        {
            SuspendLayout();
            // Take the provider's map control and add to Controls
            _ctrlMap = _mapProvider.Ctrl;
            // The provider's control fills this panel; the provider keeps ownership and closes it
            // in Release.
            _ctrlMap.Dock = DockStyle.Fill;
            Controls.Add(_ctrlMap);
            ResumeLayout(false);
        }

        /// <summary>
        /// Register load event handler
        /// </summary>
        private void RegisterHandlers()
        {
            // Load fires once the control is first shown, when the map control has a size to
            // redraw at.
            Load += this_Load;
        }

        /// <summary>
        /// Add a location to the map.
        /// </summary>
        /// <returns>true on success</returns>
        public bool AddLocation(Location location)
        {
            return _mapProvider.AddLocation(location);
        }

        /// <summary>
        /// Center current map on location
        /// </summary>
        public void CenterLocation(Location location)
        {
            _mapProvider.CenterLocation(location);
        }

        /// <summary>
        /// Remove location from the map
        /// </summary>
        public void RemoveLocation(int index)
        {
            _mapProvider.RemoveLocation(index);
        }


        /// <summary>
        /// Show route on map
        /// </summary>
        public void ShowRoute(Location[] locations)
        {
            // Fewer than two locations have no route, so the provider is not called.
            if (locations.Length < 2)
                return;
            _mapProvider.ShowRoute(locations);
        }

        /// <summary>
        /// Clear route previously displayed on map
        /// </summary>
        public void ClearRoute()
        {
            _mapProvider.ClearRoute();
        }


        /// <summary>
        /// Prints map.
        /// </summary>
        public void Print()
        {
            _mapProvider.Print();
        }

        /// <summary>
        /// Release resources
        /// </summary>
        public void Release()
        {
            try
            {
                // The provider is closed before its control is removed from this panel.
                _mapProvider.Close();

                //Give up focus
                Focus();
                // Focus is moved to this panel first so the removed control does not keep the
                // input focus.
                Controls.Remove(_ctrlMap);
                // After Release the map control is gone; a later Load or Refresh on it would
                // throw.
                _ctrlMap = null;
            }
            catch (Exception ex)
            {
                // Errors are only logged so that disposing the parent can continue.
                Logger.LogError(ex, MethodBase.GetCurrentMethod()?.Name);
            }
        }

        private void this_Load(object sender, System.EventArgs e)
        {
            // Redraws the provider control once this panel is shown.
            _ctrlMap.Refresh();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            SuspendLayout();
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "CtrlMapPanel";
            Size = new System.Drawing.Size(672, 496);
            ResumeLayout(false);
        }
        #endregion
    }
}
