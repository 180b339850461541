// Stand-in for the phone's page navigation (System.Windows.Navigation, Microsoft.Phone.Controls) and for
// Silverlight's DispatcherTimer: pages are found by their XAML path in the app and shown one at a time.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public bool IsNavigationInitiator { get; internal set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public sealed class NavigationService
    {
        readonly PhoneApplicationFrame m_frame;
        readonly Stack<KeyValuePair<Uri, PhoneApplicationPage>> m_back = new Stack<KeyValuePair<Uri, PhoneApplicationPage>>();
        bool m_navigating;
        Uri m_next;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            m_frame = frame;
        }

        public bool CanGoBack
        {
            get { return m_back.Count > 0; }
        }

        public void RemoveBackEntry()
        {
            m_back.Pop();
        }

        // Creates the page that the XAML at the address's path declares; an address asked for while a
        // navigation runs is navigated to when it ends
        public bool Navigate(Uri source)
        {
            if (m_navigating)
            {
                m_next = source;
                return true;
            }

            string address = source.OriginalString;
            int query = address.IndexOf('?');
            Type type = Stubs.Xaml.ClassOf(Application.Current.GetType().Assembly, query < 0 ? address : address.Substring(0, query));
            if (type == null)
            {
                m_frame.RaiseNavigationFailed(new NavigationFailedEventArgs());
                return false;
            }

            m_navigating = true;
            PhoneApplicationService.Current.Launch();

            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationContext = new NavigationContext();
            if (query >= 0)
            {
                foreach (string pair in address.Substring(query + 1).Split('&'))
                {
                    int equals = pair.IndexOf('=');
                    if (equals > 0)
                        page.NavigationContext.QueryString[Uri.UnescapeDataString(pair.Substring(0, equals))] = Uri.UnescapeDataString(pair.Substring(equals + 1));
                }
            }

            if (m_frame.Content != null)
                m_back.Push(new KeyValuePair<Uri, PhoneApplicationPage>(m_frame.CurrentSource, (PhoneApplicationPage)m_frame.Content));
            // The page shows before Navigate returns; on the phone navigation is asynchronous and
            // Navigate returns before the new page appears.
            Show(source, page);
            m_navigating = false;

            Uri next = m_next;
            m_next = null;
            return next == null || Navigate(next);
        }

        public void GoBack()
        {
            KeyValuePair<Uri, PhoneApplicationPage> entry = m_back.Pop();
            Show(entry.Key, entry.Value);
        }

        void Show(Uri source, PhoneApplicationPage page)
        {
            // The app itself navigates, but for the phone's start of the app
            var e = new NavigationEventArgs { IsNavigationInitiator = m_frame.Content != null };
            page.NavigationService = this;
            // The page being left is not told here; the phone calls OnNavigatedFrom on it first.
            m_frame.Content = page;
            m_frame.CurrentSource = source;
            m_frame.RaiseNavigated(e);
            page.OnNavigatedTo(e);
            page.RaiseLoaded();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        readonly NavigationService m_service;

        public PhoneApplicationFrame()
        {
            m_service = new NavigationService(this);
        }

        public Uri CurrentSource { get; internal set; }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool Navigate(Uri source)
        {
            return m_service.Navigate(source);
        }

        internal void RaiseNavigated(NavigationEventArgs e)
        {
            if (Navigated != null)
                Navigated(this, e);
        }

        internal void RaiseNavigationFailed(NavigationFailedEventArgs e)
        {
            if (NavigationFailed != null)
                NavigationFailed(this, e);
        }

        // The back key: the page may cancel it; else the frame goes back, or the app closes
        internal void BackKey()
        {
            var e = new CancelEventArgs();
            ((PhoneApplicationPage)Content).OnBackKeyPress(e);
            if (e.Cancel)
                return;

            if (m_service.CanGoBack)
            {
                m_service.GoBack();
            }
            else
            {
                Content = null;
                CurrentSource = null;
                PhoneApplicationService.Current.Close();
            }
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }
}

namespace System.Windows.Threading
{
    // Ticks run on the page's own thread: each running timer ticks once after each input the phone delivers
    public class DispatcherTimer
    {
        static readonly List<DispatcherTimer> s_running = new List<DispatcherTimer>();

        /// <summary>
        /// Kept but never read: ticks come per input here, not per Interval as on the phone.
        /// </summary>
        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (!s_running.Contains(this))
                s_running.Add(this);
        }

        public void Stop()
        {
            s_running.Remove(this);
        }

        internal static void TickAll()
        {
            foreach (DispatcherTimer timer in s_running.ToArray())
            {
                if (timer.Tick != null)
                    timer.Tick(timer, EventArgs.Empty);
            }
        }
    }
}
