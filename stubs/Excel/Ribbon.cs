// Stand-in for the VSTO ribbon (Microsoft.Office.Tools.Ribbon): tabs, groups and buttons that a host shows.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control)
        {
            Control = control;
        }

        public RibbonControl Control { get; private set; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public abstract class RibbonControl
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    public class RibbonButton : RibbonControl
    {
        public event RibbonControlEventHandler Click;

        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public System.Drawing.Image Image { get; set; }
        public bool ShowImage { get; set; }

        /// <summary>What the host does when the button is pressed.</summary>
        public void PerformClick()
        {
            // PerformClick exists only in this stub, as the host's way of pressing a button, and
            // it fires Click only while Enabled. The VSTO RibbonButton has no such method, because
            // Office itself raises Click.
            if (Enabled)
            {
                Click?.Invoke(this, new RibbonControlEventArgs(this));
            }
        }
    }

    public class RibbonGroup : RibbonControl
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonTab : RibbonControl
    {
        public string ControlId { get; set; }
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
    }

    /// <summary>Base of a ribbon designer class; the host reads its tabs.</summary>
    public abstract class RibbonBase
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; private set; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public event EventHandler<RibbonUIEventArgs> Load;

        /// <summary>Called by the host once the ribbon is shown.</summary>
        public void OnLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs());
        }
    }
}
