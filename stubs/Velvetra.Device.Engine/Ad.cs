// Stand-in for the maker's ad service (Velvetra.Device.Engine.Unity.Ad): no ad is fetched; a blank banner of the asked size appears one frame later.
using System.Collections;
using UnityEngine;

namespace Velvetra.Device.Engine.Unity.Ad
{
    public class AdExhibitionControl
    {
        private readonly int _adIndex;
        private readonly int _width;
        private readonly int _height;

        // Null until the banner has "downloaded".
        public Texture2D DownloadedTexture { get; private set; }

        public AdExhibitionControl(MonoBehaviour owner, int adIndex, string defaultImageUrl, int width, int height, int x, int y)
        {
            _adIndex = adIndex;
            _width = width;
            _height = height;
            owner.StartCoroutine(Download());
        }

        private IEnumerator Download()
        {
            yield return null;
            Texture2D texture = new Texture2D(_width, _height, TextureFormat.RGBA32, false);
            texture.name = "ad" + _adIndex;
            DownloadedTexture = texture;
        }
    }
}
