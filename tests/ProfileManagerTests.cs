/*
 * Exercises ProfileManager end to end against real XML files in temporary folders, observing its
 * effects through the DisplayDriver and WindowsShell it is given. xUnit creates a new instance for
 * each fact, so each test gets its own folders, driver and shell, and Dispose deletes the folders
 * afterwards. Managers built over the same folders share state only through those files, which are
 * reread on each call. The facts cover persistence, migration of Platform A's profiles, applying
 * to all or one adapter, composition text, shortcut removal and unknown names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRETIA.ACE.APM.Foundation;
using PRIRETIA.ACE.CLI.Foundation;
using Stubs;
using Xunit;

namespace Tests
{
    public class ProfileManagerTests : IDisposable
    {
        /// <summary>
        /// These initializers run per test instance, so no two facts share a folder.
        /// </summary>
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

        /// <summary>
        /// ModifiedByUser defaults to true, which keeps a stored profile from being replaced during
        /// migration unless false is passed.
        /// </summary>
        private static NamedProfileDescriptor Profile(String name, String description, bool modifiedByUser = true)
        {
            NamedProfileDescriptor profile = new NamedProfileDescriptor();
            profile.Name = name;
            profile.Description = description;
            profile.ModifiedByUser = modifiedByUser;
            return profile;
        }

        /// <summary>
        /// Two adapters, the profile "All" with every setting, and "LogonProfile" with compositions.
        /// </summary>
        private ProfileManager ManagerWithAdapters()
        {
            // The adapters are set before anything is applied. "All" has no composition, so it
            // applies to every adapter with that adapter's own caste; LogonProfile lists GPU1
            // before GPU0.
            displayDriver.Adapters["GPU0"] = "Fast";
            displayDriver.Adapters["GPU1"] = "Quiet";
            ProfileManager manager = NewManager();
            manager.CreateNamedProfile(Profile("All", null));
            NamedProfileDescriptor logon = Profile("LogonProfile", null);
            logon.Composition = new[] { ProfileDescriptorTests.Composition("GPU1", "Quiet", "Vsync"), ProfileDescriptorTests.Composition("GPU0", "Fast", "AA", "AF") };
            manager.CreateNamedProfile(logon);
            return manager;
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
            // Storing "Game" again replaces the first entry in place, so the listing keeps Game
            // before Office. Deleting an unknown name changes nothing.
            first.CreateNamedProfile(Profile("Game", "new"));
            first.DeleteNamedProfile("Unknown");

            ProfileManager second = NewManager();
            Assert.Equal("Game=new, Office=quiet", Describe(second.GetNamedProfiles()));
            // The second manager's deletion is seen by the first, since every call rereads the
            // file.
            second.DeleteNamedProfile("Game");
            Assert.Equal("Office=quiet", Describe(first.GetNamedProfiles()));
        }

        [Fact]
        public void ListingMigratesPlatformAProfilesAndRevertRestoresThem()
        {
            ProfileManager manager = NewManager();
            manager.CreateNamedProfile(Profile("Kept", "mine"));
            manager.CreateNamedProfile(Profile("Replaced", "old", false));
            // The folders are swapped, so this manager writes into the user profiles file that the
            // first one migrates from.
            ProfileManager platformA = new ProfileManager(userProfilesFolder, profilesFolder, displayDriver, windowsShell);
            platformA.CreateNamedProfile(Profile("Kept", "theirs"));
            platformA.CreateNamedProfile(Profile("Replaced", "new"));
            platformA.CreateNamedProfile(Profile("Added", "added"));

            // Kept stays "mine" because the stored one was modified by the user. Replaced was not,
            // so it takes "new", and Added is appended. Platform A's file is deleted afterwards.
            Assert.Equal("Kept=mine, Replaced=new, Added=added", Describe(manager.GetNamedProfiles()));
            Assert.False(File.Exists(Path.Combine(userProfilesFolder, "NamedProfiles.xml")));

            manager.CreateNamedProfile(Profile("Replaced", "changed"));
            manager.DeleteNamedProfile("Added");
            // Revert copies every imported profile back regardless of ModifiedByUser. Kept and
            // Replaced are overwritten in place and the deleted Added is appended, giving
            // Kept=theirs, Replaced=new, Added=added.
            manager.RevertUserChangesInImportedProfiles();
            Assert.Equal("Kept=theirs, Replaced=new, Added=added", Describe(manager.GetNamedProfiles()));
        }

        [Fact]
        public void ApplyingShowsClosesSetsAndLaunches()
        {
            ProfileManager manager = ManagerWithAdapters();
            ApplicationShutdownExempt anywhere = new ApplicationShutdownExempt();
            ApplicationShutdownExempt elsewhere = new ApplicationShutdownExempt();
            elsewhere.Path = "/other/chat.exe";
            ApplicationsShutdown shutdown = new ApplicationsShutdown();
            shutdown.IgnoreApplicationInFocus = true;
            // player.exe has no path, so it is exempt anywhere; chat.exe is exempt only at
            // /other/chat.exe, so /apps/chat.exe is closed.
            shutdown.ApplicationsShutdownExempts = new Dictionary<String, ApplicationShutdownExempt> { { "player.exe", anywhere }, { "chat.exe", elsewhere } };
            NamedProfileDescriptor game = Profile("Game", null);
            game.ApplicationsShutdown = shutdown;
            game.Application = "/apps/game.exe";
            game.ApplicationLaunch = true;
            game.Composition = new[] { ProfileDescriptorTests.Composition("GPU0", "Fast", "AA"), ProfileDescriptorTests.Composition("GPU1", "Quiet") };
            manager.CreateNamedProfile(game);
            windowsShell.RunningApplications.AddRange(new[] { "/apps/player.exe", "/apps/chat.exe", "/apps/browser.exe", "/apps/mail.exe" });
            windowsShell.ApplicationInFocus = "/apps/browser.exe";

            manager.ApplyNamedProfile("Game", true);

            Assert.Equal(new[] { "Applying profile Game" }, windowsShell.Messages);
            // mail.exe is closed, browser.exe survives as the focused application, and game.exe is
            // launched last.
            Assert.Equal(new[] { "/apps/player.exe", "/apps/browser.exe", "/apps/game.exe" }, windowsShell.RunningApplications);
            Assert.Equal("Game: Fast: AA", displayDriver.AppliedSettings["GPU0"]);
            // GPU1's composition has an empty aspect set rather than null, so nothing follows the
            // caste instead of "*".
            Assert.Equal("Game: Quiet: ", displayDriver.AppliedSettings["GPU1"]);
        }

        [Fact]
        public void ApplyingAllSettingsReachesEveryAdapterAndClosesNothingWithoutRules()
        {
            ProfileManager manager = ManagerWithAdapters();
            windowsShell.RunningApplications.Add("/apps/mail.exe");

            // This overload shows no message, and "All" has no shutdown rules, so
            // CloseApplications returns at once and mail.exe keeps running.
            manager.ApplyNamedProfile("All");

            Assert.Empty(windowsShell.Messages);
            Assert.Equal(new[] { "/apps/mail.exe" }, windowsShell.RunningApplications);
            Assert.Equal("All: Fast: *", displayDriver.AppliedSettings["GPU0"]);
            Assert.Equal("All: Quiet: *", displayDriver.AppliedSettings["GPU1"]);
        }

        [Fact]
        public void ApplyingToOneAdapterNeedsItsCaste()
        {
            ProfileManager manager = ManagerWithAdapters();

            // GPU0's composition has caste Fast, not Quiet, and GPU2 has no composition, so
            // neither call reaches the driver.
            manager.ApplyLogonProfileToAdapter("Quiet", "GPU0");
            manager.ApplyNamedProfile("LogonProfile", "Fast", "GPU2");
            Assert.Empty(displayDriver.AppliedSettings);

            SCaste caste = new SCaste();
            caste.Name = "Fast";
            SAdapter adapter = new SAdapter();
            adapter.Name = "GPU0";
            manager.ApplyLogonProfileToAdapter(caste, adapter);
            // "All" uses every setting, so the given caste is applied without checking any
            // composition.
            manager.ApplyNamedProfile("All", "Quiet", "GPU1");
            Assert.Equal("LogonProfile: Fast: AA, AF", displayDriver.AppliedSettings["GPU0"]);
            Assert.Equal("All: Quiet: *", displayDriver.AppliedSettings["GPU1"]);
        }

        [Fact]
        public void CcaaCompositionFollowsTheOptions()
        {
            ProfileManager manager = ManagerWithAdapters();
            ProfileControllingOptions options = new ProfileControllingOptions();
            options.ProfileName = "LogonProfile";

            // Entries follow the composition's order, GPU1 before GPU0, each written as
            // caste/adapter followed by its aspects.
            Assert.Equal("Quiet/GPU1: Vsync; Fast/GPU0: AA, AF", manager.GetCcaaComposition(options));
            options.AdapterName = "GPU0";
            Assert.Equal("Fast/GPU0: AA, AF", manager.GetCcaaComposition(options));
            options.ProfileName = "All";
            // For an all-settings profile the adapter filter is ignored, and every driver adapter
            // is listed with "*".
            Assert.Equal("Fast/GPU0: *; Quiet/GPU1: *", manager.GetCcaaComposition(options));
        }

        [Fact]
        public void ShortcutsAreRemovedOnlyForProfilesThatHaveOne()
        {
            ProfileManager manager = NewManager();
            NamedProfileDescriptor game = Profile("Game", null);
            game.HasDesktopShortcut = true;
            manager.CreateNamedProfile(game);
            manager.CreateNamedProfile(Profile("Office", null));
            windowsShell.Shortcuts.AddRange(new[] { "Game", "Office" });

            // Only Game has HasDesktopShortcut set, so only its shortcut is removed.
            manager.RemoveProfileShortcuts();

            Assert.Equal(new[] { "Office" }, windowsShell.Shortcuts);
        }

        [Fact]
        public void UnknownProfilesCannotBeAppliedOrComposed()
        {
            ProfileManager manager = NewManager();
            ProfileControllingOptions options = new ProfileControllingOptions();
            options.ProfileName = "Missing";

            Assert.Contains("Missing", Assert.Throws<ArgumentException>(() => manager.ApplyNamedProfile("Missing")).Message);
            Assert.Contains("Missing", Assert.Throws<ArgumentException>(() => manager.GetCcaaComposition(options)).Message);
            // With no profiles stored, even the logon profile lookup throws.
            Assert.Throws<ArgumentException>(() => manager.ApplyLogonProfileToAdapter("Fast", "GPU0"));
        }
    }
}
