/*
 * Cycles a banner ad on this object's Animator and fills child sprites with ad textures as they
 * become available. Start marks four slots as not loaded, finds the sprite renderers of children
 * "Slot1" to "Slot4", and schedules AdController after StarTime seconds. AdController then fires
 * the "Show" trigger every AdDelay seconds. Update polls the three ads managers each frame and,
 * once a manager's AdBanner texture exists, starts LoadBanner for it. Slot3's texture fills both
 * the third and the fourth sprite.
 */
using System.Collections;
using System.Collections.Generic;
using Velvetra.Game.Engine.Unity.Plugin;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ADBanner : MonoBehaviour
{
    public float StarTime = 1f;

    public VelvetraAdsManager Slot1;

    public VelvetraAdsManager Slot2;

    public VelvetraAdsManager Slot3;

    /// <summary>
    /// Maps slot index to whether its load has started. Keys 0–3 are added in Start, though key 3
    /// is never read.
    /// </summary>
    private Dictionary<int, bool> _loadedAds;

    [Range(0, 100)] public float AdDelay = 5f;

    private SpriteRenderer _spriteAd1;

    private SpriteRenderer _spriteAd2;

    private SpriteRenderer _spriteAd3;

    private SpriteRenderer _spriteAd4;

    private bool _initialized = false;

    private Animator _controller;

    private bool _visible;

    public void Start()
    {
        _loadedAds = new Dictionary<int, bool>();

        for (int i = 0; i < 4; i++)
        {
            _loadedAds.Add(i, false);
        }

        _controller = GetComponent<Animator>();

        _spriteAd1 = transform.FindChild("Slot1").GetComponent<SpriteRenderer>();
        _spriteAd2 = transform.FindChild("Slot2").GetComponent<SpriteRenderer>();
        _spriteAd3 = transform.FindChild("Slot3").GetComponent<SpriteRenderer>();
        _spriteAd4 = transform.FindChild("Slot4").GetComponent<SpriteRenderer>();
        Invoke("AdController", StarTime);
    }

    public void Update()
    {
        if (!_loadedAds[0])
        {
            if (Slot1.AdBanner != null)
            {
                // The flag is set before the coroutine starts, so each slot's load starts only
                // once even though Update runs every frame.
                _loadedAds[0] = true;
                StartCoroutine(LoadBanner(Slot1.AdBanner, _spriteAd1));
            }
        }
        if (!_loadedAds[1])
        {
            if (Slot2.AdBanner != null)
            {
                _loadedAds[1] = true;
                StartCoroutine(LoadBanner(Slot2.AdBanner, _spriteAd2));
            }
        }
        if (!_loadedAds[2])
        {
            if (Slot3.AdBanner != null)
            {
                _loadedAds[2] = true;
                StartCoroutine(LoadBanner(Slot3.AdBanner, _spriteAd3));
                StartCoroutine(LoadBanner(Slot3.AdBanner, _spriteAd4));
            }
        }
    }

    IEnumerator LoadBanner(Texture2D texture, SpriteRenderer spriteRender)
    {
        // Yields once, so the texture is built on a later frame than the one that found it.
        yield return true;

        var banner = new Texture2D(768, 128, TextureFormat.RGBA32, false);

        // Round-trips the texture through PNG bytes into a new texture. LoadImage resizes the
        // texture to the image, so 768×128 is only the starting size.
        banner.LoadImage(texture.EncodeToPNG());

        banner.Apply();

        // Centre pivot and 100 pixels per unit, so a 768×128 image is 7.68×1.28 world units.
        spriteRender.sprite = Sprite.Create(banner, new Rect(0, 0, banner.width, banner.height), new Vector2(.5f, .5f),
            100f);
    }

    public void AdController()
    {
        _controller.SetTrigger("Show");
        // Reschedules itself, so "Show" repeats every AdDelay seconds for as long as the component
        // lives.
        Invoke("AdController", AdDelay);
    }
}
