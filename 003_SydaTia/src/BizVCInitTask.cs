using SydaTia.Service;
using System;
using System.IO;
using System.Windows;

namespace SydaTia
{
    /// <summary>
    /// Start-up and exit housekeeping of the application.
    /// </summary>
    public static class BizVCInitTask
    {
        private static bool exiting;

        /// <summary>
        /// Per-user data folder; the SDK records into its RecordFiles (Meeting.SetFixedRecordingPath).
        /// </summary>
        public static readonly string AppPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarnenorVideoMeeting");

        public static void Start()
        {
            // Also creates AppPath.
            Directory.CreateDirectory(Path.Combine(AppPath, "RecordFiles"));
        }

        /// <summary>
        /// Releases the SDK, the tray icon and the invitation window, then shuts the app down.
        /// </summary>
        public static void ExitApplication()
        {
            // Shutdown closes LoginWindow, whose Closed handler calls here again.
            if (exiting)
            {
                return;
            }
            exiting = true;
            Meeting.SharedInstance.ReleaseSDK();
            if (App.trayIcon != null)
            {
                App.trayIcon.Visible = false;
                App.trayIcon.Dispose();
                App.trayIcon = null;
            }
            if (App.InvitationWindow != null)
            {
                App.InvitationWindow.ForceClose = true;
                App.InvitationWindow.Close();
                App.InvitationWindow = null;
            }
            Application.Current.Shutdown();
        }
    }
}
