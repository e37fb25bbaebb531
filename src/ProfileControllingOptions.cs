using System;

namespace PRIRETIA.ACE.APM.Foundation
{
    // An instance of this class selects the profile, and optionally the adapter, that an operation works on.
    [Serializable]
    public class ProfileControllingOptions
    {
        private String profileName;
        public String ProfileName
        {
            get
            {
                return profileName;
            }
            set
            {
                profileName = value;
            }
        }

        /// <value>The adapter to work on; null for all adapters</value>
        private String adapterName;
        public String AdapterName
        {
            get
            {
                return adapterName;
            }
            set
            {
                adapterName = value;
            }
        }
    }
}
