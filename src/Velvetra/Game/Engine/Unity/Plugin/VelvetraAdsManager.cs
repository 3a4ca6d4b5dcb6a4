/*
 * Builds a banner ad in Start from its public index, URL, size and position fields; AdBanner
 * returns the downloaded texture, or null before Start.
 */
namespace Velvetra.Game.Engine.Unity.Plugin
{
    using Velvetra.Device.Engine.Unity.Ad;
    using UnityEngine;

    public class VelvetraAdsManager : MonoBehaviour
    {
        public int AdIndex;
        public int Width;
        public int Height;
        public int X;
        public int Y;

        AdExhibitionControl _adControl;

        public string DefaultImageUrl = string.Empty;

        public Texture2D AdBanner
        {
            get { return _adControl != null ? _adControl.DownloadedTexture : null; }
        }

        void Start()
        {
            _adControl = new AdExhibitionControl(this, AdIndex, DefaultImageUrl, Width, Height, X, Y);
        }
    }
}
