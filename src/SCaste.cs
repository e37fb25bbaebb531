using System;

namespace PRIRETIA.ACE.CLI.Foundation
{
    // An instance of this class names a caste that a profile can be applied to.
    [Serializable]
    public class SCaste
    {
        private String name;
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
    }
}
