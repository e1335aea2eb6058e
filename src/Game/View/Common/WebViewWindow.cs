/*
 * Shows a web page in a popup, laid over a RectTransform placeholder. Open(url) or Open(url,
 * script) stores the address and an optional script. The shared Open() then sets up the web view
 * object on first use, clears cookies, loads the page and runs the script. It also converts the
 * placeholder's layout rectangle into screen-pixel margins for the view. OnClose collapses the
 * view, closes the popup with the callback from SetOnClose and plays the cancel sound.
 */
using UnityEngine;
using Core;
using Game.Common;
using Game.Lib;

namespace Game.View.Common
{
    public class WebViewWindow : BasePopup
    {
        [SerializeField]
        private RectTransform m_webView = null;

        private WebViewObject m_webViewObject = null;
        private string m_url = string.Empty;
        private string m_script = string.Empty;

        /// <summary>
        /// Last margins passed to the web view, ordered left, top, right, bottom in screen pixels.
        /// </summary>
        private Vector4 m_corners = Vector4.zero;

        private MyMonoBehaviour.Callback m_onClose;

        //-------------------------------------------------------------------------
        public static GameObject Build(string prefabName = "")
        {
            // An empty or null name falls back to the default web view window prefab.
            if (string.IsNullOrEmpty(prefabName))
            {
                prefabName = "Prefab/Common/Window/WebViewWindow";
            }

            return BasePopup.Build(prefabName, new BasePopup.Param(true, false, false));
        }

        //-------------------------------------------------------------------------
        protected override void Initialize()
        {
            // Open() does nothing while m_url is empty, so this call loads a page only if a URL
            // was set before initialization.
            Open();
        }

        //-------------------------------------------------------------------------
        public void Open(string url)
        {
            m_url = url;
            Open();
        }

        //-------------------------------------------------------------------------
        public void Open(string url, string srcipt)
        {
            m_url = url;
            // Open(string) leaves m_script as it was, so a script set here is evaluated again on
            // later opens.
            m_script = srcipt;
            Open();
        }

        //-------------------------------------------------------------------------
        private void Open()
        {
            if (string.IsNullOrEmpty(m_url))
            {
                return;
            }

            if (m_webViewObject == null)
            {
                // The web view object is fetched and initialised only once, and its message
                // callback ignores every message from the page.
                m_webViewObject = GetComponent<WebViewObject>(m_webView);
                m_webViewObject.Init(((msg) => { return; }));
            }

            // Cookies are cleared before every load.
            m_webViewObject.RemoveAllCookie();
            m_webViewObject.LoadURL(m_url);
            m_webViewObject.SetVisibility(true);

            if (string.IsNullOrEmpty(m_script) == false)
            {
                m_webViewObject.EvaluateJS(m_script);
            }

            var webViewX = m_webView.localPosition.x;
            var webViewY = m_webView.localPosition.y;

            var webViewWidth = m_webView.rect.width;
            var webViewHeight = m_webView.rect.height;

            // The space is the rect size minus its sizeDelta, the area that the margins are
            // measured against.
            var webViewSpaceWidth = (m_webView.rect.width - m_webView.sizeDelta.x);
            var webViewSpaceHeight = (m_webView.rect.height - m_webView.sizeDelta.y);

            var webViewRectWidth = m_webView.rect.width;
            var webViewRectHeight = m_webView.rect.height;

            var webViewWidthSpaceHalf = webViewSpaceWidth / 2f;
            var webViewLeftSpace = (webViewWidthSpaceHalf + webViewX) - (webViewRectWidth / 2f);
            var webViewRightSpace = webViewSpaceWidth - (webViewLeftSpace + webViewWidth);

            var webViewHeightSpaceHalf = webViewSpaceHeight / 2f;
            // y is subtracted because a higher local y moves the view up, which shrinks the top
            // margin.
            var webViewTopSpace = (webViewHeightSpaceHalf) - webViewY - (webViewRectHeight / 2f);
            var webViewBottomSpace = webViewSpaceHeight - (webViewTopSpace + webViewHeight);

            // Example: rect width 1000 and sizeDelta.x -80 give a space of 1080. At x 0 the left
            // space is 540 + 0 - 500 = 40 and the right space is 1080 - 1040 = 40. On a
            // 2160-pixel-wide screen these become margins of 80 and 80.
            var left = webViewLeftSpace * Screen.width / webViewSpaceWidth;
            var right = webViewRightSpace * Screen.width / webViewSpaceWidth;
            var top = webViewTopSpace * Screen.height / webViewSpaceHeight;
            var bottom = webViewBottomSpace * Screen.height / webViewSpaceHeight;

            m_corners = new Vector4(left, top, right, bottom);
            m_webViewObject.SetMargins(m_corners);
        }

        //-------------------------------------------------------------------------
        public void SetOnClose(MyMonoBehaviour.Callback callback)
        {
            m_onClose = callback;
        }

        //-------------------------------------------------------------------------
        public void OnClose()
        {
            // Shrinks the view to zero size at the screen centre before closing, so it no longer
            // covers the screen.
            m_webViewObject.SetPositionAndSize(Screen.width / 2, Screen.height / 2, 0, 0, 0.5f ,0.5f);

            Close(m_onClose);

            SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Cancel);
        }
    }
}
