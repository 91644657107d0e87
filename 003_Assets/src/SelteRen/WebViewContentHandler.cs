using System;
using UnityEngine;

namespace SelteRen
{
    /// <summary>
    /// Content of a web view: what page is shown and which content provider (YouTube, Vimeo ...) plays it
    /// </summary>
    public class WebViewContentHandler : MonoBehaviour
    {
        /// <summary>
        /// A page or a bookmark: url, title, provider and play position of its video
        /// </summary>
        public class WebViewData
        {
            /// <summary>
            /// Set only by SetId or by the copy constructor; every other constructor leaves it 0.
            /// </summary>
            private long id;

            public string ContentProvider { get; set; }
            public string Url { get; set; }
            public string Title { get; set; }
            public bool IsLive { get; set; }
            public float PlayTime { get; set; }
            public int Order { get; set; }
            public long Id { get { return id; } }

            /// <summary>
            /// A bare url: no provider or title, not live, play time 0 and order 0.
            /// </summary>
            public WebViewData(string url) : this(string.Empty, url, string.Empty, false, 0f, 0)
            {
            }

            public WebViewData(string contentProvider, string url, string title, bool isLive, float playTime, int order)
            {
                // Null arguments are stored as empty strings, so the string properties start out
                // non-null.
                ContentProvider = contentProvider ?? string.Empty;
                Url = url ?? string.Empty;
                Title = title ?? string.Empty;
                IsLive = isLive;
                PlayTime = playTime;
                Order = order;
            }

            /// <summary>
            /// A null serialData gives an empty page. Order is always 0 because the serial form
            /// carries no order.
            /// </summary>
            public WebViewData(SerialWebPageData serialData)
                : this(serialData != null ? serialData.contentProvider : string.Empty, serialData != null ? serialData.url : string.Empty,
                      serialData != null ? serialData.title : string.Empty, serialData != null && serialData.isLive, serialData != null ? serialData.playTime : 0f, 0)
            {
            }

            public WebViewData(WebViewData other)
            {
                // Copying null gives empty strings and default numbers and flags, with id 0.
                if (other == null)
                {
                    ContentProvider = string.Empty;
                    Url = string.Empty;
                    Title = string.Empty;
                    return;
                }
                // The id is copied too, so the copy refers to the same entry as the original.
                id = other.id;
                ContentProvider = other.ContentProvider;
                Url = other.Url;
                Title = other.Title;
                IsLive = other.IsLive;
                PlayTime = other.PlayTime;
                Order = other.Order;
            }

            public void SetId(long newId)
            {
                id = newId;
            }

            public long GetId()
            {
                return id;
            }

            public SerialWebPageData ToSerialWebPageData()
            {
                // Id and Order are not written, and createTimeStamp is always 0.
                return new SerialWebPageData
                {
                    url = Url,
                    title = Title,
                    contentProvider = ContentProvider,
                    isLive = IsLive,
                    playTime = PlayTime,
                    createTimeStamp = 0
                };
            }

            public override string ToString()
            {
                return string.Format("[WebViewData] provider: {0}, url: {1}, title: {2}, live: {3}, playTime: {4}", ContentProvider, Url, Title, IsLive, PlayTime);
            }
        }

        /// <summary>
        /// Web page data as synced in the published content window json
        /// </summary>
        [Serializable]
        public class SerialWebPageData
        {
            public string url;
            public string title;
            public string contentProvider;
            public bool isLive;
            public float playTime;
            public long createTimeStamp;

            public override string ToString()
            {
                return string.Format("url: {0}, title: {1}, provider: {2}, live: {3}, playTime: {4}, created: {5}", url, title, contentProvider, isLive, playTime, createTimeStamp);
            }
        }
    }
}
