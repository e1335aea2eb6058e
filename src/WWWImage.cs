/*
 * Loads an image from a URL into the UI Image on the same object. SetImageUrl, OnEnable and Start
 * all go through UpdateImage. UpdateImage does nothing before Awake or when the URL is empty or
 * already loaded; otherwise it cancels any running download and starts the LoadImage coroutine.
 * The coroutine shows the loading sprite and destroys the previous texture and sprite. It then
 * downloads with WWW and, on success, builds a sprite scaled to fit the RectTransform. m_loadedUrl
 * is set before the download finishes, so repeated requests for the same URL are ignored while it
 * is in flight.
 */
using System.Collections;
using Game.Common;
using Game.Lib;
using UnityEngine;
using UnityEngine.UI;
using Game.Model;

public class WWWImage : MyMonoBehaviour
{
    [SerializeField]
    private string m_url = string.Empty;

    [SerializeField]
    private Sprite m_loadingSprite = null;

    /// <summary>
    /// URL of the last started load, compared in UpdateImage to skip repeats.
    /// </summary>
    private string m_loadedUrl = string.Empty;
    private Coroutine m_currentLoadProcess = null;
    private Texture2D m_texture = null;
    private Sprite m_sprite = null;
    private WWW m_webRequest = null;
    /// <summary>
    /// Set in Awake; UpdateImage returns early until then.
    /// </summary>
    private bool m_isAwaked = false;


    //-------------------------------------------------------------------------
    private void Start()
    {
        UpdateImage();
    }

    //-------------------------------------------------------------------------
    private void OnEnable()
    {
        // Clearing the loaded URL forces a fresh download each time the object is enabled. On
        // first activation Unity calls OnEnable before Start, and the coroutine sets m_loadedUrl
        // before its first yield. Start's call then finds the URL already loaded and does nothing.
        m_loadedUrl = string.Empty;
        UpdateImage();
    }

    //-------------------------------------------------------------------------
    private void Awake()
    {
        m_isAwaked = true;
    }

    //-------------------------------------------------------------------------
    private void OnDisable()
    {
    }

    //-------------------------------------------------------------------------
    private void OnDestroy()
    {
        DisposeLoadingObjects();
    }

    //-------------------------------------------------------------------------
    public void SetImageUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        // A URL containing "http" anywhere is used as given; anything else, such as a relative
        // path, is turned into a CDN URL by RootProxy.
        var isDigest = url.IndexOf("http") > -1;

        m_url = isDigest ? url : RootProxy.MakeCdnUrl(url);
        UpdateImage();
    }

    //-------------------------------------------------------------------------
    public void Disabled()
    {
        var renderer = GetComponent<SpriteRenderer>();
        if (renderer == null)
        {
            return;
        }

        // Hides a sprite-renderer version by making its colour fully transparent rather than
        // disabling it.
        renderer.color = Color.clear;
    }

    //-------------------------------------------------------------------------
    public void Invisible()
    {
        // The UI Image takes precedence; the SpriteRenderer is disabled only when there is no
        // Image.
        var image = GetComponent<Image>();
        if (image != null)
        {
            image.enabled = false;
            return;
        }

        var renderer = GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            renderer.enabled = false;
        }
    }

    //-------------------------------------------------------------------------
    private void DisposeLoadingObjects()
    {
        if (m_currentLoadProcess != null)
        {
            // Stopping the coroutine and disposing the request cancels a download still in
            // progress, so its result cannot replace the newer one.
            StopCoroutine( m_currentLoadProcess );
            m_currentLoadProcess = null;
        }

        if (m_webRequest != null)
        {
            m_webRequest.Dispose();
            m_webRequest = null;
        }
    }

    //-------------------------------------------------------------------------
    private void UpdateImage()
    {
        if (m_isAwaked == false)
        {
            return;
        }

        if (string.IsNullOrEmpty(m_url) || m_url == m_loadedUrl)
        {
            return;
        }

        DisposeLoadingObjects();

        m_currentLoadProcess = StartCoroutine( LoadImage() );
    }

    //-------------------------------------------------------------------------
    private IEnumerator LoadImage()
    {
        if (m_loadingSprite != null)
        {
            SetImage(m_loadingSprite);
        }

        // This component creates a new texture and sprite for each load, so the previous pair is
        // destroyed before the next download.
        if (m_texture != null)
        {
            Destroy(m_texture);
            m_texture = null;
        }

        if (m_sprite != null)
        {
            Destroy(m_sprite);
            m_sprite = null;
        }

        using (m_webRequest = new WWW(m_url))
        {
            m_loadedUrl = m_url;
            yield return m_webRequest;
            // The result is used only for a finished request with no error whose URL still matches
            // the one last requested.
            if ((m_webRequest != null) && (m_webRequest.isDone) && (string.IsNullOrEmpty(m_webRequest.error))
                && (m_loadedUrl == m_webRequest.url))
            {
                m_texture = m_webRequest.texture;
                LoadedTexture();
            }
            m_currentLoadProcess = null;
        }

        m_webRequest = null;
    }

    //-------------------------------------------------------------------------
    private void LoadedTexture()
    {
        if (m_texture == null)
        {
            return;
        }

        var startTime = Time.realtimeSinceStartup;

        var rectTransform = GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            return;
        }

        var widthScale = m_texture.width / rectTransform.sizeDelta.x;
        var heightScale = m_texture.height / rectTransform.sizeDelta.y;
        // Using the larger ratio as pixels per unit makes the sprite fit inside the rect. For
        // example, a 512x256 texture in a 256x256 rect gives ratios 2 and 1, so ppu is 2 and the
        // sprite measures 256x128 units.
        var ppu = Mathf.Max(widthScale, heightScale);

        m_sprite = Sprite.Create(m_texture, new Rect(0, 0, m_texture.width, m_texture.height), new Vector2(0.5f, 0.5f), ppu);

        startTime = Time.realtimeSinceStartup;

        SetImage(m_sprite);
    }

    //-------------------------------------------------------------------------
    private void SetImage(Sprite sprite)
    {
        var image = GetComponent<Image>();
        if (image == null)
        {
            return;
        }

        // Re-enables the Image in case Invisible turned it off.
        image.enabled = true;

        image.sprite = sprite;
    }
}
