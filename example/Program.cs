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
            String folder = (args.Length > 0) ? args[0] : Directory.CreateTempSubdirectory("profiles").FullName;
            String profilesFolder = Directory.CreateDirectory(Path.Combine(folder, "Profiles")).FullName;
            String userProfilesFolder = Directory.CreateDirectory(Path.Combine(folder, "UserProfiles")).FullName;
            DisplayDriver displayDriver = new DisplayDriver();
            WindowsShell windowsShell = new WindowsShell();
            ProfileManager profileManager = new ProfileManager(profilesFolder, userProfilesFolder, displayDriver, windowsShell);
            Console.WriteLine("Profiles kept in " + folder);

            NamedProfileDescriptor game = new NamedProfileDescriptor();
            game.Name = "Game";
            game.LocalizedDisplayNames = new Dictionary<string, string> { { CultureInfo.CurrentUICulture.Name, "Gaming" } };
            profileManager.CreateNamedProfile(game);
            NamedProfileDescriptor trial = new NamedProfileDescriptor();
            trial.Name = "Trial";
            profileManager.CreateNamedProfile(trial);
            Print("Created:", profileManager.GetNamedProfiles());

            profileManager.DeleteNamedProfile("Trial");
            Print("After deleting Trial:", profileManager.GetNamedProfiles());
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
