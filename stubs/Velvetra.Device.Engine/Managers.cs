// Stand-in for the maker's device SDK managers that the game creates but never uses (serialization, notifications, localization, content, audio, chat, Facebook web login): empty.
using UnityEngine;
using Velvetra.Device.Engine.Unity.Location;
using Velvetra.Device.Engine.Unity.Network;
using Velvetra.Device.Engine.Unity.Serialization;

namespace Velvetra.Device.Engine.Unity.Serialization
{
    public class SerializationManager
    {
    }
}

namespace Velvetra.Device.Engine.Unity.Notification
{
    public class NotificationManager
    {
    }
}

namespace Velvetra.Device.Engine.Localization
{
    public class LocalizationManager
    {
    }
}

namespace Velvetra.Device.Engine.Unity.Content
{
    public class ContentManager
    {
        public ContentManager(MonoBehaviour owner)
        {
        }
    }
}

namespace Velvetra.Device.Engine.Unity.Audio
{
    public class AudioManager
    {
        public void SetContentManager(Velvetra.Device.Engine.Unity.Content.ContentManager contentManager)
        {
        }
    }

    public class MicrophoneManager
    {
    }

    public class BufferManager
    {
    }
}

namespace Velvetra.Device.Engine.Unity.Chat
{
    public class ChatManager
    {
    }
}

namespace Velvetra.Device.Engine.Unity.Facebook
{
    public class WebViewContainer
    {
        public WebViewContainer(MonoBehaviour owner)
        {
        }
    }

    public class FacebookLogin
    {
        public FacebookLogin(WebViewContainer webView, int servicesVersion, NetworkManager networkManager,
            SerializationManager serializationManager, int deviceTypeCode, string productKey, string deviceId,
            GeolocationManager geolocationManager, string clientVersion)
        {
        }
    }
}

// EvritroAuthManager has a using of this namespace and calls nothing in it. A namespace only reaches
// another assembly through a type it holds, so an empty block is not enough: this marker keeps it.
namespace Velvetra.Device.Engine.Facebook
{
    internal static class NamespaceMarker
    {
    }
}
