// Stand-in for the phone's shell (Microsoft.Phone.Shell, Microsoft.Phone.Tasks): the app's lifetime, the
// app bar, start-screen tiles, and the choosers and launchers. The phone's start screen and its own apps
// are not rebuilt: tiles are kept in a list, a launcher prints one line naming itself and what it was
// given, and a chooser waits for the phone's part to answer it (Stubs.Phone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        bool m_launched;

        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        /// <summary>
        /// Activated and Deactivated are never raised by this stub; the phone raises them when the
        /// app is put in the background and resumed.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void Launch()
        {
            if (!m_launched && Launching != null)
                Launching(this, new LaunchingEventArgs());
            m_launched = true;
        }

        internal void Close()
        {
            if (Closing != null)
                Closing(this, new ClosingEventArgs());
        }
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        internal void OnClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBar
    {
        public IList MenuItems { get; } = new List<ApplicationBarMenuItem>();
    }

    public class StandardTileData
    {
        public Uri BackgroundImage { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    public class ShellTile
    {
        static readonly List<ShellTile> s_tiles = new List<ShellTile>();

        /// <summary>
        /// Starts empty here; on the phone the first entry is always the application's own tile,
        /// pinned or not.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return s_tiles; }
        }

        public Uri NavigationUri { get; private set; }

        // What the tile shows; the phone keeps it with the tile
        public StandardTileData Data { get; private set; }

        public static void Create(Uri navigationUri, StandardTileData initialData)
        {
            // Duplicates are added here; the phone throws InvalidOperationException when a tile
            // with the same NavigationUri already exists.
            s_tiles.Add(new ShellTile { NavigationUri = navigationUri, Data = initialData });
        }
    }
}

namespace System.Device.Location
{
    public class GeoCoordinate
    {
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        None,
        OK,
        Cancel
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
    }

    public class PhoneNumberResult : TaskEventArgs
    {
        public string PhoneNumber { get; internal set; }
        public string DisplayName { get; internal set; }
    }

    public class EmailResult : TaskEventArgs
    {
        public string Email { get; internal set; }
    }

    // Show() hands the chooser to the phone; Completed fires when the phone's part answers it
    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs, new()
    {
        public event EventHandler<TTaskEventArgs> Completed;

        public void Show()
        {
            Stubs.Phone.s_chooser = this;
            Stubs.Phone.s_cancel = () => Complete(new TTaskEventArgs { TaskResult = TaskResult.Cancel });
        }

        internal void Complete(TTaskEventArgs e)
        {
            if (Completed != null)
                Completed(this, e);
        }
    }

    public class PhotoChooserTask : ChooserBase<PhotoResult>
    {
    }

    public class PhoneNumberChooserTask : ChooserBase<PhoneNumberResult>
    {
    }

    public class EmailAddressChooserTask : ChooserBase<EmailResult>
    {
    }

    public abstract class Launcher
    {
        protected void Print(params object[] given)
        {
            Console.WriteLine(GetType().Name + " " + string.Join(" ", given));
        }
    }

    public class WebBrowserTask : Launcher
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Print(Uri);
        }
    }

    public class PhoneCallTask : Launcher
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }

        public void Show()
        {
            Print(PhoneNumber, DisplayName);
        }
    }

    public class SmsComposeTask : Launcher
    {
        public string To { get; set; }

        public void Show()
        {
            Print(To);
        }
    }

    public class EmailComposeTask : Launcher
    {
        public string To { get; set; }

        public void Show()
        {
            Print(To);
        }
    }

    public class LabeledMapLocation
    {
        public LabeledMapLocation(string label, System.Device.Location.GeoCoordinate location)
        {
            // The location argument is dropped; the phone's class keeps it as Location.
            Label = label;
        }

        public string Label { get; private set; }
    }

    public class BingMapsDirectionsTask : Launcher
    {
        public LabeledMapLocation End { get; set; }

        public void Show()
        {
            Print(End.Label);
        }
    }

    public enum MarketplaceContentType
    {
        Applications,
        Music
    }

    public class MarketplaceHubTask : Launcher
    {
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Print(ContentType);
        }
    }
}
