// Stand-in for the VSTO add-in base (Microsoft.Office.Tools): the host creates the add-in, hands it the
// Application, starts it and shows the ribbons it creates, as Excel does with a VSTO add-in.
using System;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>The designer part of the add-in wires its Startup and Shutdown handlers here.</summary>
        protected abstract void InternalStartup();

        /// <summary>The ribbons of the add-in.</summary>
        protected virtual RibbonBase[] CreateRibbonObjects()
        {
            return new RibbonBase[0];
        }

        /// <summary>Called by the host: creates the ribbons, then starts the add-in; returns the ribbons.</summary>
        public RibbonBase[] Start()
        {
            InternalStartup();
            var ribbons = CreateRibbonObjects();
            Startup?.Invoke(this, EventArgs.Empty);
            foreach (var ribbon in ribbons)
            {
                ribbon.OnLoad();
            }
            return ribbons;
        }

        /// <summary>Called by the host when it closes.</summary>
        public void Stop()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }
}
