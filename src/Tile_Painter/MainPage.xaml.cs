/*
 * Entry page that reads the launch value from the query string and starts the matching phone task
 * (marketplace, browser, call, text, email or map directions) with the launchData value, then
 * navigates to the home page. Missing or unrecognized launch values start no task, and for every
 * task but marketplace a missing launchData also starts nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;

namespace Tile_Painter
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Carry out a call, mail, etc. requested through the query string
            string response;
            // The same response variable is reused below to receive launchData, once launch has
            // already been compared.
            if (NavigationContext.QueryString.TryGetValue("launch", out response))
            {
                if (response == "market")
                {
                    MarketplaceHubTask marketplaceHubTask = new MarketplaceHubTask();
                    marketplaceHubTask.ContentType = MarketplaceContentType.Applications;
                    marketplaceHubTask.Show();
                }
                else if (response == "web")
                {
                    if (NavigationContext.QueryString.TryGetValue("launchData", out response))
                    {
                        // The launchData text is escaped before it becomes a Uri, and
                        // RelativeOrAbsolute accepts it with or without a scheme.
                        response = Uri.EscapeUriString(response);
                        WebBrowserTask webBrowserTask = new WebBrowserTask();
                        webBrowserTask.Uri = new Uri(response, UriKind.RelativeOrAbsolute);
                        webBrowserTask.Show();
                    }
                }
                else if (response == "call")
                {
                    if (NavigationContext.QueryString.TryGetValue("launchData", out response))
                    {
                        PhoneCallTask phoneCallTask = new PhoneCallTask();
                        // launchData holds a number and a display name separated by '|'; for
                        // 123|Desk the number is 123 and the name is Desk.
                        string[] data = response.Split('|');
                        phoneCallTask.PhoneNumber = data[0];
                        // Everything after the first '|' becomes the name, so 1|A|B gives A|B;
                        // with no '|', IndexOf returns -1 and the name is the whole string.
                        phoneCallTask.DisplayName = response.Substring(response.IndexOf('|') + 1);
                        phoneCallTask.Show();
                    }
                }
                else if (response == "text")
                {
                    if (NavigationContext.QueryString.TryGetValue("launchData", out response))
                    {
                        SmsComposeTask smsComposeTask = new SmsComposeTask();
                        // Only the text before the first '|' is used as the recipient.
                        string[] data = response.Split('|');
                        smsComposeTask.To = data[0];
                        smsComposeTask.Show();
                    }
                }
                else if (response == "email")
                {
                    if (NavigationContext.QueryString.TryGetValue("launchData", out response))
                    {
                        EmailComposeTask composeTask = new EmailComposeTask();
                        composeTask.To = response;
                        composeTask.Show();
                    }
                }
                else if (response == "map")
                {
                    if (NavigationContext.QueryString.TryGetValue("launchData", out response))
                    {
                        BingMapsDirectionsTask bingMapsTask = new BingMapsDirectionsTask();
                        // The destination carries only the label text and no coordinate.
                        LabeledMapLocation destination = new LabeledMapLocation(response, null);
                        bingMapsTask.End = destination;
                        bingMapsTask.Show();
                    }
                }
            }

            // Runs whether or not a task was shown, so this page never stays on screen; Home then
            // removes it from the back stack.
            NavigationService.Navigate(new Uri("/Home.xaml", UriKind.Relative));
            
        }
    }
}
