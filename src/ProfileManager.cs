using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using PRIRETIA.ACE.CLI.Foundation;
using Stubs;

namespace PRIRETIA.ACE.APM.Foundation
{
    /// <summary>
    /// Keeps the named profiles in XML files and applies them through the display driver and the
    /// desktop shell. The profiles folder holds Platform B's profiles (elevated context) and the
    /// profiles as they were imported; the user profiles folder holds Platform A's profiles
    /// (normal user context), which listing migrates to Platform B. Files are read on each call
    /// and written after each change.
    /// </summary>
    public class ProfileManager : IProfileManager
    {
        #region Fields

        private const String ProfilesFileName = "NamedProfiles.xml";
        private const String ImportedProfilesFileName = "ImportedProfiles.xml";
        private const String LogonProfileName = "LogonProfile";

        private String profilesFile;
        private String userProfilesFile;
        private String importedProfilesFile;
        private DisplayDriver displayDriver;
        private WindowsShell windowsShell;

        #endregion Fields

        #region Constructors

        public ProfileManager(String profilesFolder, String userProfilesFolder, DisplayDriver displayDriver, WindowsShell windowsShell)
        {
            profilesFile = Path.Combine(profilesFolder, ProfilesFileName);
            userProfilesFile = Path.Combine(userProfilesFolder, ProfilesFileName);
            importedProfilesFile = Path.Combine(profilesFolder, ImportedProfilesFileName);
            this.displayDriver = displayDriver;
            this.windowsShell = windowsShell;
        }

        #endregion Constructors

        #region Public Methods

        public void CreateNamedProfile(NamedProfileDescriptor namedProfile)
        {
            List<NamedProfileDescriptor> profiles = ReadProfiles(profilesFile);
            StoreProfile(profiles, namedProfile);
            WriteProfiles(profilesFile, profiles);
        }

        public void DeleteNamedProfile(String profileName)
        {
            List<NamedProfileDescriptor> profiles = ReadProfiles(profilesFile);
            if (profiles.RemoveAll(profile => profile.Name == profileName) > 0)
            {
                WriteProfiles(profilesFile, profiles);
            }
        }

        public void ApplyNamedProfile(String profileName)
        {
            ApplyNamedProfile(profileName, false);
        }

        /// <summary>
        /// Shows the message when asked, closes the applications that the profile does not
        /// exempt, applies its settings and launches its application.
        /// </summary>
        public void ApplyNamedProfile(String profileName, bool needToShowMessage)
        {
            NamedProfileDescriptor profile = FindProfile(profileName);

            if (needToShowMessage)
            {
                windowsShell.ShowMessage("Applying profile " + profile);
            }

            CloseApplications(profile.ApplicationsShutdown);

            if (profile.UseAllCCAASettings)
            {
                foreach (KeyValuePair<String, String> adapter in displayDriver.Adapters)
                {
                    displayDriver.Apply(profile.Name, adapter.Value, adapter.Key, null);
                }
            }
            else
            {
                foreach (NamedProfileAdapterComposition composition in profile.Composition)
                {
                    displayDriver.Apply(profile.Name, composition.CasteName, composition.AdapterName, composition.Aspects);
                }
            }

            if (profile.ApplicationLaunch)
            {
                windowsShell.LaunchApplication(profile.Application);
            }
        }

        /// <summary>
        /// Applies the profile's settings to the one adapter: all of them, or the adapter's
        /// composition when its caste is the applied one; otherwise nothing.
        /// </summary>
        public void ApplyNamedProfile(String profileName, string appliedCaste, string appliedAdapter)
        {
            NamedProfileDescriptor profile = FindProfile(profileName);

            if (profile.UseAllCCAASettings)
            {
                displayDriver.Apply(profile.Name, appliedCaste, appliedAdapter, null);
            }
            else
            {
                NamedProfileAdapterComposition composition = profile.GetAdapterComposition(appliedAdapter);
                if (composition != null && composition.CasteName == appliedCaste)
                {
                    displayDriver.Apply(profile.Name, appliedCaste, appliedAdapter, composition.Aspects);
                }
            }
        }

        public void ApplyLogonProfileToAdapter(String casteName, String adapterName)
        {
            ApplyNamedProfile(LogonProfileName, casteName, adapterName);
        }

        public void ApplyLogonProfileToAdapter(SCaste sCaste, SAdapter sAdapter)
        {
            ApplyLogonProfileToAdapter(sCaste.Name, sAdapter.Name);
        }

        /// <summary>
        /// Migrates Platform A's profiles first: each is recorded as imported and replaces the
        /// Platform B profile of its name unless the user has modified that one; Platform A's
        /// file is then deleted.
        /// </summary>
        public NamedProfileDescriptor[] GetNamedProfiles()
        {
            List<NamedProfileDescriptor> profiles = ReadProfiles(profilesFile);

            if (File.Exists(userProfilesFile))
            {
                List<NamedProfileDescriptor> importedProfiles = ReadProfiles(importedProfilesFile);
                foreach (NamedProfileDescriptor userProfile in ReadProfiles(userProfilesFile))
                {
                    StoreProfile(importedProfiles, userProfile);
                    int index = profiles.IndexOf(userProfile);
                    if (index < 0 || profiles[index].ModifiedByUser == false)
                    {
                        StoreProfile(profiles, userProfile);
                    }
                }
                WriteProfiles(importedProfilesFile, importedProfiles);
                WriteProfiles(profilesFile, profiles);
                File.Delete(userProfilesFile);
            }

            return profiles.ConvertAll(profile => new NamedProfileDescriptor(profile)).ToArray();
        }

        /// <summary>
        /// Gives "Caste/Adapter: aspect, aspect" for each adapter of the profile, or only for the
        /// options' adapter when that is set, joined by "; "; "*" stands for all aspects.
        /// </summary>
        public String GetCcaaComposition(ProfileControllingOptions controllingOptions)
        {
            NamedProfileDescriptor profile = FindProfile(controllingOptions.ProfileName);
            List<String> entries = new List<String>();

            if (profile.UseAllCCAASettings)
            {
                foreach (KeyValuePair<String, String> adapter in displayDriver.Adapters)
                {
                    entries.Add(adapter.Value + "/" + adapter.Key + ": *");
                }
            }
            else
            {
                foreach (NamedProfileAdapterComposition composition in profile.Composition)
                {
                    if (String.IsNullOrEmpty(controllingOptions.AdapterName) || composition.AdapterName == controllingOptions.AdapterName)
                    {
                        entries.Add(composition.CasteName + "/" + composition.AdapterName + ": " + String.Join(", ", composition.Aspects));
                    }
                }
            }

            return String.Join("; ", entries);
        }

        public void RevertUserChangesInImportedProfiles()
        {
            List<NamedProfileDescriptor> profiles = ReadProfiles(profilesFile);
            foreach (NamedProfileDescriptor importedProfile in ReadProfiles(importedProfilesFile))
            {
                StoreProfile(profiles, importedProfile);
            }
            WriteProfiles(profilesFile, profiles);
        }

        public void RemoveProfileShortcuts()
        {
            foreach (NamedProfileDescriptor profile in ReadProfiles(profilesFile))
            {
                if (profile.HasDesktopShortcut)
                {
                    windowsShell.RemoveShortcut(profile.Name);
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        private NamedProfileDescriptor FindProfile(String profileName)
        {
            NamedProfileDescriptor profile = ReadProfiles(profilesFile).Find(storedProfile => storedProfile.Name == profileName);
            if (profile == null)
            {
                throw new ArgumentException("No profile is named " + profileName);
            }
            return profile;
        }

        /// <summary>
        /// Closes every running application but those exempt by file name (and by full path where
        /// the exemption gives one), and but the one in focus when that is to be left open.
        /// </summary>
        private void CloseApplications(ApplicationsShutdown applicationsShutdown)
        {
            if (applicationsShutdown == null)
            {
                return;
            }

            Dictionary<String, ApplicationShutdownExempt> exempts = applicationsShutdown.ApplicationsShutdownExempts;
            foreach (String application in windowsShell.RunningApplications.ToArray())
            {
                ApplicationShutdownExempt exempt = null;
                bool isExempt = exempts != null && exempts.TryGetValue(Path.GetFileName(application), out exempt)
                    && (String.IsNullOrEmpty(exempt.Path) || exempt.Path == application);
                bool isKeptInFocus = applicationsShutdown.IgnoreApplicationInFocus && application == windowsShell.ApplicationInFocus;
                if (isExempt == false && isKeptInFocus == false)
                {
                    windowsShell.CloseApplication(application);
                }
            }
        }

        /// <summary>
        /// Stores a copy of the profile, in place of the one of the same name if there is one.
        /// </summary>
        private static void StoreProfile(List<NamedProfileDescriptor> profiles, NamedProfileDescriptor profile)
        {
            int index = profiles.IndexOf(profile);
            NamedProfileDescriptor copy = new NamedProfileDescriptor(profile);
            if (index < 0)
            {
                profiles.Add(copy);
            }
            else
            {
                profiles[index] = copy;
            }
        }

        private static List<NamedProfileDescriptor> ReadProfiles(String file)
        {
            List<NamedProfileDescriptor> profiles = new List<NamedProfileDescriptor>();
            if (File.Exists(file))
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    profiles = (List<NamedProfileDescriptor>)new DataContractSerializer(typeof(List<NamedProfileDescriptor>)).ReadObject(stream);
                }
            }
            return profiles;
        }

        private static void WriteProfiles(String file, List<NamedProfileDescriptor> profiles)
        {
            using (FileStream stream = File.Create(file))
            {
                new DataContractSerializer(typeof(List<NamedProfileDescriptor>)).WriteObject(stream, profiles);
            }
        }

        #endregion Private Methods
    }
}
