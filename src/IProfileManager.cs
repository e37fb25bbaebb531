using System;
using PRIRETIA.ACE.CLI.Foundation;

namespace PRIRETIA.ACE.APM.Foundation
{
    public interface IProfileManager
    {
        // ================================================
        // I.  Public Methods
        // ================================================

        // Creating a Named Profile (for the APM UI)
        // Test and consumer: Profile Selector
        void CreateNamedProfile(NamedProfileDescriptor namedProfile);

        // Deletion a Named Profile
        // Would be used by: Lifecycle API
        // Test and Consumer: Profile Selector or Command-Line App
        void DeleteNamedProfile(String profileName);

        // Applying a Named Profile (by the GUI or APIs like the Lifecycle API and the Windows OS Power management features)
        // Tests and consumer: Profile Selector or Command-line App
        void ApplyNamedProfile(String profileName);

        /// <summary>
        /// The flag says whether a message should be shown while the profile is applied.
        /// </summary>
        void ApplyNamedProfile(String profileName, bool needToShowMessage);

        //Applies a profile to a specific adapter
        void ApplyNamedProfile(String profileName, string appliedCaste, string appliedAdapter);

        // Applying LogonProfile to a specific adapter
        // Tests and consumer: ACEL
        void ApplyLogonProfileToAdapter(String casteName, String adapterName);
        /// <summary>
        /// Overload taking the caste and adapter objects in place of their names.
        /// </summary>
        void ApplyLogonProfileToAdapter(SCaste sCaste, SAdapter sAdapter);

        // Retrieving the Named Profiles (for the APM UI and APIs)
        // One of the features of this method is that it triggers a migration of any custom named profile data from Platform A (normal users/normal context)
        // to Platform B (elevated user/elevated context)
        // Adding to this the "expected" semantics for migrated profiles, we'll want to add a flag for "needs APM initialization"
        // Tests: All tests that apply a named profile (unit tests and automated feature tests in the case of version 0.5.6.2)
        // Tests and consumer: Profile Selector or Command-line App
        NamedProfileDescriptor[] GetNamedProfiles();

        //Calculates CCAA composition of a profile according to the controlling options.
        String GetCcaaComposition(ProfileControllingOptions controllingOptions);

        // Profile UI Reversion Support
        // Tests and consumer: Profile Selector
        void RevertUserChangesInImportedProfiles();

        /// <summary>
        /// Removes the shortcuts created for profiles.
        /// </summary>
        void RemoveProfileShortcuts();
    }
}
