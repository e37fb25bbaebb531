/*
 * Holds the settings for closing applications as two serializable classes. ApplicationsShutdown
 * keeps a flag about the focused application and a dictionary of ApplicationShutdownExempt entries
 * keyed by file name. Every read and write of that dictionary through the
 * ApplicationsShutdownExempts property builds fresh entry objects, so the caller and this object
 * never share entries. The copy constructor uses the same property to copy a source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRETIA.ACE.APM.Foundation
{
    // An instance of this class represents an application excluded from having its window closed.
    [Serializable]
    public class ApplicationShutdownExempt
    {
        /// <value>The path to the exe - for verification</value>
        private String path;
        public String Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        /// <value>The filename for the exe - excluded from closing</value>
        private String fileName;
        public String FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }
    }
    
    // An instance of this class contains all the properties for the behavior of closing background and foreground applications.
    [Serializable]
    public class ApplicationsShutdown
    {
        /// <summary>
        /// Keyed by executable file name. Null means there is no exemption list at all, and the
        /// property keeps that apart from an empty dictionary because the getter returns null only
        /// in this case.
        /// </summary>
        private Dictionary<String, ApplicationShutdownExempt> applicationsShutdownExempts;

        // /ApplicationsShutdown/AppclicationsShutdownExempt_<index>/FileName
        // /ApplicationsShutdown/AppclicationsShutdownExempt_<index>/Path

        /// <remarks>
        /// This method creates a copy and returns that to the client to avoid
        /// causing side-effects by accident.
        /// </remarks>
        public Dictionary<string, ApplicationShutdownExempt> ApplicationsShutdownExempts
        {
            get
            {
                Dictionary<string, ApplicationShutdownExempt> applicationsShutdownExemptsClone = null;
                if (applicationsShutdownExempts != null)
                {
                    applicationsShutdownExemptsClone = new Dictionary<string, ApplicationShutdownExempt>();
                    // Each clone takes its FileName from the dictionary key, not from the stored
                    // entry's FileName, so in the returned copy a key and its entry's FileName
                    // always agree.
                    foreach (String exemptFileName in applicationsShutdownExempts.Keys)
                    {
                        ApplicationShutdownExempt exempt = new ApplicationShutdownExempt();
                        exempt.FileName = exemptFileName;
                        exempt.Path = applicationsShutdownExempts[exemptFileName].Path;
                        applicationsShutdownExemptsClone[exemptFileName] = exempt;
                    }
                }

                return applicationsShutdownExemptsClone;
            }
            set
            {
                // Clear any existing settings
                if (value != null)
                {
                    this.applicationsShutdownExempts = new Dictionary<string, ApplicationShutdownExempt>();
                    foreach (String exemptFileName in value.Keys)
                    {
                        // Only Path is taken from the caller's entry, and FileName is reset to the
                        // key. For example, key "a.exe" whose entry says FileName "b.exe" is
                        // stored with FileName "a.exe".
                        ApplicationShutdownExempt exempt = new ApplicationShutdownExempt();
                        exempt.FileName = exemptFileName;
                        exempt.Path = value[exemptFileName].Path;
                        this.applicationsShutdownExempts[exemptFileName] = exempt;
                    }
                }
                else
                {
                    // A null value returns the object to the state the parameterless constructor
                    // gives, with no exemption list.
                    applicationsShutdownExempts = null;
                }
            }
        }

        private bool ignoreApplicationInFocus;

        // /ApplicationsShutdown/IgnoreApplicationInFocus
        public bool IgnoreApplicationInFocus
        {
            get
            {
                return (this.ignoreApplicationInFocus);
            }
            set
            {
                this.ignoreApplicationInFocus = value;
            }
        }

        public ApplicationsShutdown()
        {
            applicationsShutdownExempts = null;
            this.ignoreApplicationInFocus = false;
        }

        /// <summary>
        /// With a null source nothing is assigned, so the fields keep their defaults: no exemption
        /// dictionary and the flag false, the same as the parameterless constructor.
        /// </summary>
        public ApplicationsShutdown(ApplicationsShutdown source)
        {
            if (source != null)
            {
                // This goes through the property setter with the source's raw field, so the
                // entries are rebuilt as new objects rather than shared with source. A null source
                // dictionary stays null.
                ApplicationsShutdownExempts = source.applicationsShutdownExempts;
                this.ignoreApplicationInFocus = source.ignoreApplicationInFocus;
            }
        }
    }
}
