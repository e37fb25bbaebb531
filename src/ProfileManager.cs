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
            throw new NotImplementedException();
        }

        public void ApplyNamedProfile(String profileName, bool needToShowMessage)
        {
            throw new NotImplementedException();
        }

        public void ApplyNamedProfile(String profileName, string appliedCaste, string appliedAdapter)
        {
            throw new NotImplementedException();
        }

        public void ApplyLogonProfileToAdapter(String casteName, String adapterName)
        {
            throw new NotImplementedException();
        }

        public void ApplyLogonProfileToAdapter(SCaste sCaste, SAdapter sAdapter)
        {
            throw new NotImplementedException();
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

        public String GetCcaaComposition(ProfileControllingOptions controllingOptions)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }

        #endregion Public Methods

        #region Private Methods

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
