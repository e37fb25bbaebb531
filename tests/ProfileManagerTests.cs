using System;
using System.IO;
using PRIRETIA.ACE.APM.Foundation;
using Stubs;
using Xunit;

namespace Tests
{
    public class ProfileManagerTests : IDisposable
    {
        private readonly String profilesFolder = Directory.CreateTempSubdirectory("profiles").FullName;
        private readonly String userProfilesFolder = Directory.CreateTempSubdirectory("userProfiles").FullName;
        private readonly DisplayDriver displayDriver = new DisplayDriver();
        private readonly WindowsShell windowsShell = new WindowsShell();

        public void Dispose()
        {
            Directory.Delete(profilesFolder, true);
            Directory.Delete(userProfilesFolder, true);
        }

        private ProfileManager NewManager()
        {
            return new ProfileManager(profilesFolder, userProfilesFolder, displayDriver, windowsShell);
        }

        private static NamedProfileDescriptor Profile(String name, String description, bool modifiedByUser = true)
        {
            NamedProfileDescriptor profile = new NamedProfileDescriptor();
            profile.Name = name;
            profile.Description = description;
            profile.ModifiedByUser = modifiedByUser;
            return profile;
        }

        private static String Describe(NamedProfileDescriptor[] profiles)
        {
            return String.Join(", ", Array.ConvertAll(profiles, profile => profile.Name + "=" + profile.Description));
        }

        [Fact]
        public void ProfilesAreKeptAcrossInstances()
        {
            ProfileManager first = NewManager();
            first.CreateNamedProfile(Profile("Game", "old"));
            first.CreateNamedProfile(Profile("Office", "quiet"));
            first.CreateNamedProfile(Profile("Game", "new"));
            first.DeleteNamedProfile("Unknown");

            ProfileManager second = NewManager();
            Assert.Equal("Game=new, Office=quiet", Describe(second.GetNamedProfiles()));
            second.DeleteNamedProfile("Game");
            Assert.Equal("Office=quiet", Describe(first.GetNamedProfiles()));
        }

        [Fact]
        public void ListingMigratesPlatformAProfilesAndRevertRestoresThem()
        {
            ProfileManager manager = NewManager();
            manager.CreateNamedProfile(Profile("Kept", "mine"));
            manager.CreateNamedProfile(Profile("Replaced", "old", false));
            ProfileManager platformA = new ProfileManager(userProfilesFolder, profilesFolder, displayDriver, windowsShell);
            platformA.CreateNamedProfile(Profile("Kept", "theirs"));
            platformA.CreateNamedProfile(Profile("Replaced", "new"));
            platformA.CreateNamedProfile(Profile("Added", "added"));

            Assert.Equal("Kept=mine, Replaced=new, Added=added", Describe(manager.GetNamedProfiles()));
            Assert.False(File.Exists(Path.Combine(userProfilesFolder, "NamedProfiles.xml")));

            manager.CreateNamedProfile(Profile("Replaced", "changed"));
            manager.DeleteNamedProfile("Added");
            manager.RevertUserChangesInImportedProfiles();
            Assert.Equal("Kept=theirs, Replaced=new, Added=added", Describe(manager.GetNamedProfiles()));
        }
    }
}
