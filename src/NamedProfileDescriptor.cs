/*
 * Describes a named profile and the per-adapter selections it covers. NamedProfileDescriptor holds
 * display text, shortcut and launch flags, shutdown settings and a composition keyed by adapter
 * name. NamedProfileAdapterComposition holds one adapter's caste, names and a set of aspect
 * strings. Collection and object properties copy on the way in, and all but Composition also copy
 * on the way out, so callers don't share the stored dictionaries or settings objects. The copy
 * constructors depend on this: they read through getters and write through setters, which gives
 * the new object its own dictionaries and composition objects. Localized text is chosen on each
 * call from the current thread's UI culture, falling back to the plain name or description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace PRIRETIA.ACE.APM.Foundation
{
    [Serializable]
    public class NamedProfileDescriptor
    {
        #region Constructors

        /// <summary>
        /// Field initializers run before this body, so AppearesInJumplist_ and
        /// AppearesInProfilesMenu_ end up false here despite their true initializers.
        /// ModifiedByUser_ stays true.
        /// </summary>
        public NamedProfileDescriptor()
        {
            // Passing null through the setter leaves Composition_ null, so UseAllCCAASettings
            // reads true for a new descriptor.
            Composition = null;
            Name_ = null;
            Description_ = null;
            Application_ = null;
            AppearesInJumplist_ = false;
            HasDesktopShortcut_ = false;
            AppearesInProfilesMenu_ = false;
            ApplicationLaunch_ = false;
            ApplicationsShutdown_ = null;
            ModifiedByUser_ = true;
            ShowWarningWhenApplied_ = false;
        }

        /// <summary>
        /// sourceProfileDescriptor must not be null, because every line reads from it.
        /// </summary>
        public NamedProfileDescriptor(NamedProfileDescriptor sourceProfileDescriptor)
        {
            // The getter hands back the source's stored composition objects, and the setter copies
            // each one, so the new descriptor ends up with composition objects of its own.
            Composition = sourceProfileDescriptor.Composition;
            Name_ = sourceProfileDescriptor.Name;
            Description_ = sourceProfileDescriptor.Description;
            Application_ = sourceProfileDescriptor.Application;
            AppearesInJumplist_ = sourceProfileDescriptor.AppearesInJumplist;
            HasDesktopShortcut_ = sourceProfileDescriptor.HasDesktopShortcut;
            AppearesInProfilesMenu_ = sourceProfileDescriptor.AppearesInProfilesMenu;
            // This reads the raw field rather than the property, so the stored flag is kept even
            // when Application is null and the property would read false.
            ApplicationLaunch_ = sourceProfileDescriptor.ApplicationLaunch_;
            ApplicationsShutdown_ = new ApplicationsShutdown(sourceProfileDescriptor.ApplicationsShutdown_);
            ModifiedByUser_ = sourceProfileDescriptor.ModifiedByUser_;
            // The getters return fresh dictionaries, so the two descriptors don't share localized
            // text tables.
            LocalizedDisplayNames_ = sourceProfileDescriptor.LocalizedDisplayNames;
            LocalizedDisplayDescriptions_ = sourceProfileDescriptor.LocalizedDisplayDescriptions;
            // The source getter copies its settings and this setter copies them again, so the
            // final value is an independent object, or null when the source has none.
            ApplicationsShutdown = sourceProfileDescriptor.ApplicationsShutdown;
            ShowWarningWhenApplied = sourceProfileDescriptor.ShowWarningWhenApplied;
        }

        #endregion Constructors

        #region Fields

        private string Name_;
        private string Description_;
        /// <summary>
        /// Keyed by adapter name. Null stands for a profile that uses all CCAA settings, as
        /// UseAllCCAASettings reports, while an empty dictionary does not.
        /// </summary>
        private Dictionary<string, NamedProfileAdapterComposition> Composition_;
        private string Application_;
        private bool AppearesInJumplist_ = true;
        private bool HasDesktopShortcut_;
        private bool AppearesInProfilesMenu_ = true;
        private bool ApplicationLaunch_;
        private ApplicationsShutdown ApplicationsShutdown_;
        private bool ModifiedByUser_ = true; // Default to true because it is safer to preserve a user's settings than to overwrite them.
        private bool ShowWarningWhenApplied_;
        private Dictionary<string, string> LocalizedDisplayNames_;
        private Dictionary<string, string> LocalizedDisplayDescriptions_;

        #endregion Fields

        #region Properties

        public ApplicationsShutdown ApplicationsShutdown
        {
            set
            {
                if (value != null)
                {
                    // The value goes through the ApplicationsShutdown copy constructor, which also
                    // rebuilds the exemption entries, so later changes to the caller's object
                    // don't reach this descriptor.
                    ApplicationsShutdown_ = new ApplicationsShutdown(value);
                }
                else
                {
                    ApplicationsShutdown_ = null;
                }
            }
            // A second copy is returned, so changing the result has no effect on this descriptor
            // until it is assigned back.
            get
            {
                ApplicationsShutdown applicationsShutdownClone = null;
                if (ApplicationsShutdown_ != null)
                {
                    applicationsShutdownClone = new ApplicationsShutdown(ApplicationsShutdown_);
                }
                return applicationsShutdownClone;
            }
        }

        /// <remarks>
        /// This method creates a copy and returns that to the client to avoid
        /// causing side-effects by accident.
        /// </remarks>
        public Dictionary<string, string> LocalizedDisplayNames
        {
            get
            {
                Dictionary<string, string> localizedDisplayNames = null;

                if (LocalizedDisplayNames_ != null)
                {
                    // The new dictionary is presized to the stored count and filled pair by pair.
                    // Only the dictionary is new; the strings are the same immutable instances.
                    localizedDisplayNames = new Dictionary<string, string>(LocalizedDisplayNames_.Count);
                    foreach (KeyValuePair<string, string> pair in LocalizedDisplayNames_)
                    {
                        localizedDisplayNames[pair.Key] = pair.Value;
                    }
                }

                return localizedDisplayNames;
            }

            set
            {
                if (value != null)
                {
                    // A new dictionary is filled from value, so later changes the caller makes to
                    // value don't reach this descriptor. A null value removes the table, and
                    // ToString then falls back to Name.
                    LocalizedDisplayNames_ = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, string> pair in value)
                    {
                        LocalizedDisplayNames_[pair.Key] = pair.Value;
                    }
                }
                else
                {
                    LocalizedDisplayNames_ = null;
                }
            }
        }

        /// <remarks>
        /// This method creates a copy and returns that to the client to avoid
        /// causing side-effects by accident.
        /// </remarks>
        public Dictionary<string, string> LocalizedDisplayDescriptions
        {
            get
            {
                Dictionary<string, string> localizedDisplayDescriptions = null;

                if (LocalizedDisplayDescriptions_ != null)
                {
                    localizedDisplayDescriptions = new Dictionary<string, string>(LocalizedDisplayDescriptions_.Count);
                    foreach (KeyValuePair<string, string> pair in LocalizedDisplayDescriptions_)
                    {
                        localizedDisplayDescriptions[pair.Key] = pair.Value;
                    }
                }

                return localizedDisplayDescriptions;
            }

            set
            {
                if (value != null)
                {
                    // This mirrors LocalizedDisplayNames: the entries are copied into a new
                    // dictionary, and null makes LocalizedDescription fall back to Description.
                    LocalizedDisplayDescriptions_ = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, string> pair in value)
                    {
                        LocalizedDisplayDescriptions_[pair.Key] = pair.Value;
                    }
                }
                else
                {
                    LocalizedDisplayDescriptions_ = null;
                }
            }
        }

        public bool ModifiedByUser
        {
            set
            {
                ModifiedByUser_ = value;
            }
            get
            {
                return ModifiedByUser_;
            }
        }

        public bool ApplicationLaunch
        {
            set
            {
                ApplicationLaunch_ = value;
            }
            get
            {
                // The stored flag is kept but reported only while Application is set. For example,
                // setting true with Application null reads false, and after Application is
                // assigned the same flag reads true.
                return (Application != null) ? ApplicationLaunch_ : false;
            }
        }

        public bool ShowWarningWhenApplied
        {
            set
            {
                ShowWarningWhenApplied_ = value;
            }
            get
            {
                return ShowWarningWhenApplied_;
            }
        }

        public string Name
        {
            set
            {
                Name_ = value;
            }
            get
            {
                return Name_;
            }
        }
        public string Description
        {
            set
            {
                Description_ = value;
            }
            get
            {
                return Description_;
            }
        }

        public string LocalizedDescription
        {
            get
            {
                // This falls back to Description_ when there is no table or no key equal to the
                // exact UI culture name. A table keyed only "de" does not match a thread culture
                // "de-DE", because no parent culture is tried.
                string description = Description_;

                if (LocalizedDisplayDescriptions_ != null)
                {
                    // Use the calling thread's own UI culture explicitly.
                    Thread currentThread = Thread.CurrentThread;
                    if (currentThread != null)
                    {
                        String uiCultureName = currentThread.CurrentUICulture.Name;
                        if (LocalizedDisplayDescriptions_.ContainsKey(uiCultureName))
                        {
                            description = LocalizedDisplayDescriptions_[uiCultureName];
                        }
                    }
                }

                return description;
            }
        }

        public string Application
        {
            set
            {
                Application_ = value;
            }
            get
            {
                return Application_;
            }
        }
        public bool AppearesInJumplist
        {
            set
            {
                AppearesInJumplist_ = value;
            }
            get
            {
                return AppearesInJumplist_;
            }
        }
        public bool HasDesktopShortcut
        {
            set
            {
                HasDesktopShortcut_ = value;
            }
            get
            {
                return HasDesktopShortcut_;
            }
        }
        public bool AppearesInProfilesMenu
        {
            set
            {
                AppearesInProfilesMenu_ = value;
            }
            get
            {
                return AppearesInProfilesMenu_;
            }
        }
        public bool UseAllCCAASettings 
        {
            get
            {
                // This is true only when Composition_ is null. Assigning an empty array makes it
                // false even though no adapters are listed.
                return (this.Composition_ == null);
            }
        }
        /// <remarks>
        /// The returned array is new, but it holds the stored composition objects.
        /// </remarks>
        public NamedProfileAdapterComposition[] Composition 
        {
            set
            {
                if (value != null)
                {
                    // An existing dictionary is cleared and refilled, so the previous adapters are
                    // replaced rather than merged.
                    if (Composition_ == null)
                    {
                        Composition_ = new Dictionary<string, NamedProfileAdapterComposition>(value.Length);
                    }
                    else
                    {
                        Composition_.Clear();
                    }

                    foreach (NamedProfileAdapterComposition composition in value)
                    {
                        // Duplicate adapter names keep the first occurrence: [A(x), A(y), B]
                        // stores copies of A(x) and B. Each element and its AdapterName must be
                        // non-null for this key lookup to succeed.
                        if (Composition_.ContainsKey(composition.AdapterName) == false)
                        {
                            // Copy the composition object, instead of putting
                            // the reference into the dictionary
                            Composition_[composition.AdapterName] = new NamedProfileAdapterComposition(composition);
                        }
                    }
                }
                else
                {
                    Composition_ = null;
                }
            }
            get
            {
                NamedProfileAdapterComposition[] compositionArray = null;

                if (Composition_ != null)
                {
                    compositionArray = new NamedProfileAdapterComposition[Composition_.Count];
                    int index = 0;
                    // Array order follows the dictionary's enumeration. The elements are the
                    // stored objects themselves, so changing one changes this descriptor.
                    foreach (NamedProfileAdapterComposition composition in Composition_.Values)
                    {
                        compositionArray[index++] = composition;
                    }
                }

                return compositionArray;
            }
        }

        #endregion Properties

        #region Public Methods

        public NamedProfileAdapterComposition GetAdapterComposition(string adapterName)
        {
            NamedProfileAdapterComposition adapterComposition = null;
            
            if (Composition_ != null)
            {
                // This returns a copy, or null when Composition_ is null or has no such adapter. A
                // null adapterName throws from ContainsKey only when Composition_ is non-null.
                if (Composition_.ContainsKey(adapterName))
                {
                    adapterComposition = new NamedProfileAdapterComposition(Composition_[adapterName]);
                }
            }

            return adapterComposition;
        }

        public override string ToString()
        {
            string displayName = Name;

            if (LocalizedDisplayNames_ != null)
            {
                // Use the calling thread's own UI culture explicitly.
                Thread currentThread = Thread.CurrentThread;
                if (currentThread != null)
                {
                    // Only an exact match on the thread's UI culture name picks a localized name.
                    // Otherwise Name is returned, which may be null.
                    String uiCultureName = currentThread.CurrentUICulture.Name;
                    if (LocalizedDisplayNames_.ContainsKey(uiCultureName))
                    {
                        displayName = LocalizedDisplayNames_[uiCultureName];
                    }
                }
            }

            return displayName;
        }

        public override bool Equals(object obj)
        {
            bool equals = false;

            NamedProfileDescriptor otherProfile = obj as NamedProfileDescriptor;
            if (otherProfile != null)
            {
                // Equality depends on Name alone, compared ordinally by string ==, so two
                // descriptors with null names are equal. GetHashCode matches this by hashing only
                // Name_ and using 0 for null.
                equals = Name == otherProfile.Name;
            }

            return equals;
        }

        public override int GetHashCode()
        {
            return (Name_ != null) ? Name_.GetHashCode() : 0;
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Holds one adapter's part of a profile. Aspects are kept as dictionary keys with null values,
    /// so the dictionary acts as a set without duplicates.
    /// </summary>
    [Serializable]
    public class NamedProfileAdapterComposition
    {
        #region Constructors

        public NamedProfileAdapterComposition()
        {
            AdapterName_ = null;
            FriendlyAdapterName_ = null;
            CasteName_ = null;
            // Assigning null through the property clears Aspects_ and leaves it empty, not null,
            // so Aspects never returns null.
            Aspects = null;
        }

        public NamedProfileAdapterComposition(NamedProfileAdapterComposition sourceComposition)
        {
            AdapterName_ = sourceComposition.AdapterName_;
            FriendlyAdapterName_ = sourceComposition.FriendlyAdapterName_;
            CasteName_ = sourceComposition.CasteName_;
            // The getter builds a new array and the setter refills this object's own dictionary,
            // so the copy shares no aspect set with the source. sourceComposition must not be
            // null.
            Aspects = sourceComposition.Aspects;
        }
        #endregion

        #region FIELDS

        private string CasteName_;
        private string AdapterName_;
        private string FriendlyAdapterName_;
        /// <summary>
        /// The dictionary is created here so the constructors' calls to the Aspects setter can
        /// Clear it.
        /// </summary>
        private Dictionary<string, object> Aspects_ = new Dictionary<string, object>();

        #endregion FIELDS

        #region PROPERTIES

        public string CasteName
        {
            set
            {
                CasteName_ = value;
            }
            get
            {
                return CasteName_;
            }
        }
        public string AdapterName
        {
            set
            {
                AdapterName_ = value;
            }
            get
            {
                return AdapterName_;
            }
        }
        public string FriendlyName
        {
            set
            {
                FriendlyAdapterName_ = value;
            }
            get
            {
                return FriendlyAdapterName_;
            }
        }

        /// <remarks>
        /// This method creates a copy and returns that to the client to avoid
        /// causing side-effects by accident.
        /// </remarks>
        public string[] Aspects
        {
            set
            {
                // Clearing first makes assignment a replacement: assigning [a, b, a] after [c]
                // leaves a and b. A null element throws from ContainsKey.
                Aspects_.Clear();
                if (value != null)
                {
                    foreach (string aspect in value)
                    {
                        if (Aspects_.ContainsKey(aspect) == false)
                        {
                            Aspects_[aspect] = null;
                        }
                    }
                }
            }
            get
            {
                // Order follows the dictionary's enumeration, and an empty set gives an empty
                // array.
                string[] aspects = new string[Aspects_.Count];
                int i = 0;
                foreach (string key in Aspects_.Keys)
                {
                    aspects[i++] = key;
                }
                return aspects;
            }
        }

        #endregion PROPERTIES

        #region PUBLIC METHODS

        public bool ContainsAspect(string aspectName)
        {
            return Aspects_.ContainsKey(aspectName);
        }

        /// <summary>
        /// Returns whether the aspect was present. A missing aspect leaves the set unchanged and
        /// returns false.
        /// </summary>
        public bool RemoveAspect(string aspectName)
        {
            bool containsAspect = Aspects_.ContainsKey(aspectName);
            if (containsAspect)
            {
                Aspects_.Remove(aspectName);
            }
            return containsAspect;
        }

        /// <summary>
        /// Returns true only when the aspect was newly added. A duplicate leaves the set unchanged
        /// and returns false.
        /// </summary>
        public bool AddAspect(string aspectName)
        {
            bool alreadyContainsAspect = Aspects_.ContainsKey(aspectName);
            if (alreadyContainsAspect == false)
            {
                Aspects_[aspectName] = null;
            }
            return alreadyContainsAspect == false;
        }

        #endregion PUBLIC METHODS
    }
}
