using System;

namespace PRIRETIA.ACE.CLI.Foundation
{
    // An instance of this class names a graphics adapter that a profile can be applied to.
    [Serializable]
    public class SAdapter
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
