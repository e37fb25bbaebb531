/*
 * Runs a console walkthrough of ProfileManager against an in-memory DisplayDriver and
 * WindowsShell. It stores two named profiles, lists them and deletes one. It then fills the
 * driver's adapters and the shell's running applications and shortcut, applies profiles, and
 * prints what the driver and shell hold afterwards. The manager rereads its XML files on each
 * call, so every step sees the result of the one before.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using PRIRETIA.ACE.APM.Foundation;
using Stubs;

namespace Example
{
    // Keeps named profiles in the folder given as the argument, else in a new temporary folder.
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no argument a fresh temporary folder is made. With one, CreateDirectory below
            // leaves existing subfolders and files in place, so profiles from an earlier run are
            // kept and same-named ones are replaced.
            String folder = (args.Length > 0) ? args[0] : Directory.CreateTempSubdirectory("profiles").FullName;
            String profilesFolder = Directory.CreateDirectory(Path.Combine(folder, "Profiles")).FullName;
            String userProfilesFolder = Directory.CreateDirectory(Path.Combine(folder, "UserProfiles")).FullName;
            DisplayDriver displayDriver = new DisplayDriver();
            WindowsShell windowsShell = new WindowsShell();
            ProfileManager profileManager = new ProfileManager(profilesFolder, userProfilesFolder, displayDriver, windowsShell);
            Console.WriteLine("Profiles kept in " + folder);

            NamedProfileDescriptor game = new NamedProfileDescriptor();
            game.Name = "Game";
            // The entry is keyed by the current UI culture's name, so ToString shows "Gaming" when
            // run under that same culture; a profile without such an entry shows its Name.
            game.LocalizedDisplayNames = new Dictionary<string, string> { { CultureInfo.CurrentUICulture.Name, "Gaming" } };
            game.Application = "/apps/game.exe";
            game.ApplicationLaunch = true;
            game.HasDesktopShortcut = true;
            // The exemption has no Path, so player.exe is exempt at any path. Applying Game
            // therefore closes only /apps/mail.exe, leaving player.exe followed by the launched
            // game.exe.
            game.ApplicationsShutdown = new ApplicationsShutdown { ApplicationsShutdownExempts = new Dictionary<string, ApplicationShutdownExempt> { { "player.exe", new ApplicationShutdownExempt() } } };
            game.Composition = new[] { new NamedProfileAdapterComposition { AdapterName = "GPU0", CasteName = "Fast", Aspects = new[] { "AA", "AF" } } };
            profileManager.CreateNamedProfile(game);
            NamedProfileDescriptor trial = new NamedProfileDescriptor();
            trial.Name = "Trial";
            profileManager.CreateNamedProfile(trial);
            Print("Created:", profileManager.GetNamedProfiles());

            profileManager.DeleteNamedProfile("Trial");
            Print("After deleting Trial:", profileManager.GetNamedProfiles());

            NamedProfileDescriptor logon = new NamedProfileDescriptor();
            logon.Name = "LogonProfile";
            profileManager.CreateNamedProfile(logon);
            // Adapters, running applications and the shortcut must be set before the apply and
            // shortcut calls, which read them. LogonProfile has no Composition, so it uses all
            // settings: applying it to GPU1 records "LogonProfile: Quiet: *", and its CCAA
            // composition lists every adapter with "*".
            displayDriver.Adapters["GPU0"] = "Fast";
            displayDriver.Adapters["GPU1"] = "Quiet";
            windowsShell.RunningApplications.AddRange(new[] { "/apps/player.exe", "/apps/mail.exe" });
            windowsShell.Shortcuts.Add("Game");
            Console.WriteLine("Running: " + String.Join(", ", windowsShell.RunningApplications));
            profileManager.ApplyNamedProfile("Game", true);
            profileManager.ApplyLogonProfileToAdapter("Quiet", "GPU1");
            Console.WriteLine("CCAA composition of Game: " + profileManager.GetCcaaComposition(new ProfileControllingOptions { ProfileName = "Game" }));
            Console.WriteLine("CCAA composition of LogonProfile: " + profileManager.GetCcaaComposition(new ProfileControllingOptions { ProfileName = "LogonProfile" }));
            foreach (KeyValuePair<String, String> applied in displayDriver.AppliedSettings)
            {
                Console.WriteLine("Adapter " + applied.Key + " has " + applied.Value);
            }
            Console.WriteLine("Running after applying Game: " + String.Join(", ", windowsShell.RunningApplications));
            profileManager.RemoveProfileShortcuts();
            Console.WriteLine("Desktop shortcuts left: " + windowsShell.Shortcuts.Count);
        }

        private static void Print(String heading, NamedProfileDescriptor[] profiles)
        {
            Console.WriteLine(heading);
            foreach (NamedProfileDescriptor profile in profiles)
            {
                Console.WriteLine("  " + profile.Name + ", shown as " + profile);
            }
        }
    }
}
