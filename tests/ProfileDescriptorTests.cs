/*
 * Checks, through xUnit facts, the rules the profile types are expected to keep. The
 * NamedProfileDescriptor copy constructor should copy every part deeply, and absent parts should
 * stay null. Compositions should be kept once per adapter and handed out as copies, and aspects
 * should behave as a set. Display texts should follow the exact UI culture, and a profile's
 * identity should be its name alone. The Composition helper is also used by ProfileManagerTests to
 * build adapter compositions.
 */
using System.Collections.Generic;
using System.Globalization;
using PRIRETIA.ACE.APM.Foundation;
using Xunit;

namespace Tests
{
    public class ProfileDescriptorTests
    {
        /// <summary>
        /// Passing no aspects gives an empty array, not null; the Aspects setter is expected to
        /// drop repeats, as AspectsFormASet shows.
        /// </summary>
        internal static NamedProfileAdapterComposition Composition(string adapter, string caste, params string[] aspects)
        {
            NamedProfileAdapterComposition composition = new NamedProfileAdapterComposition();
            composition.AdapterName = adapter;
            composition.CasteName = caste;
            composition.Aspects = aspects;
            return composition;
        }

        [Fact]
        public void CopyKeepsEveryPartWithoutSharingState()
        {
            ApplicationShutdownExempt exempt = new ApplicationShutdownExempt();
            exempt.Path = "/apps/player.exe";
            ApplicationsShutdown shutdown = new ApplicationsShutdown();
            shutdown.IgnoreApplicationInFocus = true;
            shutdown.ApplicationsShutdownExempts = new Dictionary<string, ApplicationShutdownExempt> { { "player.exe", exempt } };
            NamedProfileDescriptor source = new NamedProfileDescriptor();
            source.Name = "Game";
            source.Description = "For games";
            source.Application = "/apps/game.exe";
            source.ApplicationLaunch = true;
            source.HasDesktopShortcut = true;
            source.ModifiedByUser = false;
            source.ShowWarningWhenApplied = true;
            source.LocalizedDisplayNames = new Dictionary<string, string> { { "de-DE", "Spiel" } };
            source.ApplicationsShutdown = shutdown;
            source.Composition = new[] { Composition("GPU0", "Fast", "AA") };

            // Source parts are changed only after copying, and the assertions then find the copy
            // unaffected, so nothing is expected to be shared by reference.
            NamedProfileDescriptor copy = new NamedProfileDescriptor(source);
            source.Composition[0].AddAspect("Vsync");
            source.ApplicationsShutdown = null;
            source.LocalizedDisplayNames = null;

            Assert.Equal("For games", copy.Description);
            Assert.Equal("/apps/game.exe", copy.Application);
            Assert.True(copy.ApplicationLaunch && copy.HasDesktopShortcut && copy.ShowWarningWhenApplied);
            Assert.False(copy.ModifiedByUser);
            Assert.Equal("Spiel", copy.LocalizedDisplayNames["de-DE"]);
            Assert.True(copy.ApplicationsShutdown.IgnoreApplicationInFocus);
            ApplicationShutdownExempt copiedExempt = copy.ApplicationsShutdown.ApplicationsShutdownExempts["player.exe"];
            // The source exempt never set FileName; the copy is expected to take it from the
            // dictionary key.
            Assert.Equal("player.exe", copiedExempt.FileName);
            Assert.Equal("/apps/player.exe", copiedExempt.Path);
            Assert.Equal(new[] { "AA" }, copy.GetAdapterComposition("GPU0").Aspects);
            Assert.Equal("Fast", copy.GetAdapterComposition("GPU0").CasteName);
        }

        [Fact]
        public void MissingPartsStayMissing()
        {
            NamedProfileDescriptor profile = new NamedProfileDescriptor();
            profile.ApplicationLaunch = true;

            // The source has no Application, yet ApplicationLaunch was set; the copy is expected
            // to report false. ModifiedByUser is expected to be true on a new profile.
            NamedProfileDescriptor copy = new NamedProfileDescriptor(profile);

            Assert.False(copy.ApplicationLaunch);
            Assert.Null(copy.ApplicationsShutdown);
            Assert.Null(copy.LocalizedDisplayNames);
            Assert.True(copy.ModifiedByUser);
            // Copying a shutdown without exemptions keeps them null rather than giving an empty
            // dictionary.
            Assert.Null(new ApplicationsShutdown(new ApplicationsShutdown()).ApplicationsShutdownExempts);
        }

        [Fact]
        public void CompositionsAreKeptPerAdapter()
        {
            NamedProfileDescriptor profile = new NamedProfileDescriptor();
            // UseAllCCAASettings is expected to be true only while no Composition array has been
            // assigned; assigning even an empty one at the end turns it off.
            Assert.True(profile.UseAllCCAASettings);
            Assert.Null(profile.GetAdapterComposition("GPU0"));

            // GPU1 appears twice: only its first entry, "Quiet", is expected to be kept, and
            // adapters keep their first-seen order.
            profile.Composition = new[] { Composition("GPU1", "Quiet"), Composition("GPU0", "Fast"), Composition("GPU1", "Loud") };

            Assert.False(profile.UseAllCCAASettings);
            Assert.Equal(new[] { "GPU1", "GPU0" }, System.Array.ConvertAll(profile.Composition, c => c.AdapterName));
            Assert.Equal("Quiet", profile.GetAdapterComposition("GPU1").CasteName);
            Assert.Null(profile.GetAdapterComposition("GPU2"));
            // GetAdapterComposition is expected to return a copy, so adding an aspect to it leaves
            // the stored composition without "AA".
            profile.GetAdapterComposition("GPU0").AddAspect("AA");
            Assert.False(profile.GetAdapterComposition("GPU0").ContainsAspect("AA"));

            profile.Composition = new NamedProfileAdapterComposition[0];
            Assert.False(profile.UseAllCCAASettings);
            Assert.Null(profile.GetAdapterComposition("GPU1"));
        }

        [Fact]
        public void AspectsFormASet()
        {
            NamedProfileAdapterComposition composition = Composition("GPU0", "Fast", "AA", "AA", "Vsync");

            // Repeats in the assigned aspects collapse to their first occurrences. AddAspect and
            // RemoveAspect report through their return value whether the set changed, and
            // assigning null leaves an empty set.
            Assert.Equal(new[] { "AA", "Vsync" }, composition.Aspects);
            Assert.False(composition.AddAspect("AA"));
            Assert.True(composition.AddAspect("AF"));
            Assert.True(composition.RemoveAspect("Vsync"));
            Assert.False(composition.RemoveAspect("Vsync"));
            Assert.False(composition.ContainsAspect("Vsync"));
            Assert.True(composition.ContainsAspect("AF"));

            composition.Aspects = null;
            Assert.Empty(composition.Aspects);
        }

        [Fact]
        public void DisplayTextsFollowTheUiCulture()
        {
            CultureInfo before = CultureInfo.CurrentUICulture;
            NamedProfileDescriptor profile = new NamedProfileDescriptor();
            profile.Name = "Game";
            profile.Description = "For games";
            profile.LocalizedDisplayNames = new Dictionary<string, string> { { "de-DE", "Spiel" } };
            profile.LocalizedDisplayDescriptions = new Dictionary<string, string> { { "de-DE", "Zum Spielen" } };
            try
            {
                // Only the exact culture name matches: "de-DE" finds the localized texts, while
                // the neutral "de" does not fall back to them and yields Name and Description.
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Spiel", profile.ToString());
                Assert.Equal("Zum Spielen", profile.LocalizedDescription);

                CultureInfo.CurrentUICulture = new CultureInfo("de");
                Assert.Equal("Game", profile.ToString());
                Assert.Equal("For games", profile.LocalizedDescription);
            }
            finally
            {
                // Restores the UI culture so that later tests on the same thread don't run under
                // German.
                CultureInfo.CurrentUICulture = before;
            }
        }

        [Fact]
        public void IdentityIsTheName()
        {
            NamedProfileDescriptor first = new NamedProfileDescriptor();
            first.Name = "Game";
            first.Description = "One";
            NamedProfileDescriptor second = new NamedProfileDescriptor();
            second.Name = "Game";
            second.Description = "Two";
            NamedProfileDescriptor other = new NamedProfileDescriptor();
            other.Name = "game";

            // Equality and hash code use only Name, compared case-sensitively: the descriptions
            // differ, "game" differs from "Game", and a string with the same text is not equal.
            Assert.True(first.Equals(second));
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
            Assert.False(first.Equals(other));
            Assert.False(first.Equals("Game"));
            // Two unnamed profiles are equal, and an unnamed one hashes to 0.
            Assert.True(new NamedProfileDescriptor().Equals(new NamedProfileDescriptor()));
            Assert.Equal(0, new NamedProfileDescriptor().GetHashCode());
        }
    }
}
