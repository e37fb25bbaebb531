// Stand-in for the desktop shell, which this machine lacks: it holds the running applications
// (full paths), the one in focus and the names of the profiles' desktop shortcuts, and keeps the
// messages it shows. Closing and launching only change the list of running applications.
using System;
using System.Collections.Generic;

namespace Stubs
{
    public class WindowsShell
    {
        private List<String> runningApplications = new List<String>();
        public List<String> RunningApplications
        {
            get
            {
                return runningApplications;
            }
        }

        private String applicationInFocus;
        public String ApplicationInFocus
        {
            get
            {
                return applicationInFocus;
            }
            set
            {
                applicationInFocus = value;
            }
        }

        private List<String> shortcuts = new List<String>();
        public List<String> Shortcuts
        {
            get
            {
                return shortcuts;
            }
        }

        private List<String> messages = new List<String>();
        public List<String> Messages
        {
            get
            {
                return messages;
            }
        }

        public void CloseApplication(String path)
        {
            runningApplications.Remove(path);
        }

        public void LaunchApplication(String path)
        {
            runningApplications.Add(path);
        }

        public void RemoveShortcut(String name)
        {
            shortcuts.Remove(name);
        }

        public void ShowMessage(String message)
        {
            Console.WriteLine(message);
            messages.Add(message);
        }
    }
}
