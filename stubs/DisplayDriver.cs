// Stand-in for the graphics display driver, which this machine lacks: it holds the adapters
// present and records, per adapter, the settings applied to it last, so that a caller can read
// them back. Nothing reaches real hardware.
using System;
using System.Collections.Generic;

namespace Stubs
{
    public class DisplayDriver
    {
        /// <value>Adapter name to the name of its caste; filled by whoever creates the driver</value>
        private Dictionary<String, String> adapters = new Dictionary<String, String>();
        public Dictionary<String, String> Adapters
        {
            get
            {
                return adapters;
            }
        }

        /// <value>Adapter name to the settings applied to it last, as "profile: caste: aspects"</value>
        private Dictionary<String, String> appliedSettings = new Dictionary<String, String>();
        public Dictionary<String, String> AppliedSettings
        {
            get
            {
                return appliedSettings;
            }
        }

        /// <summary>
        /// Applies a profile's caste settings to an adapter; null aspects stand for all aspects.
        /// </summary>
        public void Apply(String profileName, String casteName, String adapterName, String[] aspects)
        {
            String aspectsText = (aspects != null) ? String.Join(", ", aspects) : "*";
            appliedSettings[adapterName] = profileName + ": " + casteName + ": " + aspectsText;
        }
    }
}
