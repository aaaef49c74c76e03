/*
 * Holds show-level options and tracks whether the window is maximized. Fullscreen changes only
 * through UpdateWindowState, where Maximized sets it and Normal or Minimized clear it.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using QuaraRix.Shared.Parameters;
using System.Numerics;

namespace QuaraRix.Shared
{
    public class ShowSettings
    {
        public string Name { get; set; }

        public bool ExternalElements { get; set; }

        public bool Fullscreen { get; private set; }

        public bool AutoSaveProject { get; set; }

        public UInt32 AutoSaveIntervalMinutes { get; set; }

        /// <summary>
        /// Clears the name, the external-element flag and fullscreen only; the auto-save settings
        /// keep their values.
        /// </summary>
        public void Reset()
        {
            Name = null;
            ExternalElements = false;
            Fullscreen = false;
        }

        public void UpdateWindowState(FormWindowState state)
        {
            switch(state)
            {
                case FormWindowState.Normal:
                    Fullscreen = false;
                    break;
                case FormWindowState.Minimized:
                    Fullscreen = false;
                    break;
                case FormWindowState.Maximized:
                    Fullscreen = true;
                    break;
            }
        }
    }
}
