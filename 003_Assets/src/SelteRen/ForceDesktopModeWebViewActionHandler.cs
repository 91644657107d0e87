/*
 * Decides per URL whether a page should switch to a desktop user agent by matching the URL's
 * authority against a fixed host list. The web view's auto user-agent query gets that match
 * result. On a URL change in freedom mode on a mobile platform, a match calls the base class's
 * ForceToDesktopViewMode.
 */
using System;
using System.Linq;
using UnityEngine;
namespace SelteRen
{
    public class ForceDesktopModeWebViewActionHandler : IVVideoWebViewActionHandler
    {
        private static string[] validAuthorities = new string[] {
            "disneyplus.com", "www.disneyplus.com"
        };

        public override bool IsUrlAutoChangeUA(string Url)
        {
            return CheckForceToDesktopMode(Url);
        }
        public static bool CheckForceToDesktopMode(string uri)
        {
            try
            {
                string title = new UriBuilder(uri).Uri.Authority.ToLower();
                foreach (var item in validAuthorities)
                {
                    // This is a substring test on the lower-cased authority, so a subdomain or an
                    // authority that includes a non-default port still matches an entry.
                    if (title.Contains(item))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // don't need anything here;
            }
            return false;
        }

        public override void DoUrlChangedOnFreedomMode(string url, string title)
        {
            // Off mobile platforms nothing changes. ForceToDesktopViewMode adds its own check of
            // WebView.IsMobileView.
            if (!Application.isMobilePlatform)
            {
                return;
            }

            if (CheckForceToDesktopMode(url))
            {
                Debug.Log("[ForceDesktopModeWebViewActionHandler::DoUrlChangedOnFreedomMode] ForceToDesktopViewMode");
                ForceToDesktopViewMode(url);
            }
        }
    }
}
