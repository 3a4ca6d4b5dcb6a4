// Replacement of the maker's device SDK (Velvetra.Device.Engine): the manager registry, the constants and the configuration store (a key=value file under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Velvetra.Device.Engine.IO;
using Velvetra.Device.Engine.Localization;
using Velvetra.Device.Engine.Services;
using Velvetra.Device.Engine.Unity.Audio;
using Velvetra.Device.Engine.Unity.Chat;
using Velvetra.Device.Engine.Unity.Content;
using Velvetra.Device.Engine.Unity.Cryptography;
using Velvetra.Device.Engine.Unity.Facebook;
using Velvetra.Device.Engine.Unity.Hardware;
using Velvetra.Device.Engine.Unity.Location;
using Velvetra.Device.Engine.Unity.Network;
using Velvetra.Device.Engine.Unity.Notification;
using Velvetra.Device.Engine.Unity.Serialization;

namespace Velvetra.Device.Engine
{
    public static class ManagerHelper
    {
        public static IFileManager File { get; private set; }
        public static CryptographyManager Cryptography { get; private set; }
        public static NetworkManager Network { get; private set; }
        public static HardwareManager Hardware { get; private set; }
        public static GeolocationManager Geolocation { get; private set; }
        public static ConfigurationManager Configuration { get; private set; }
        public static VelvetraIDManager VelvetraID { get; private set; }
        public static Services.VelvetraScoreManager VelvetraScore { get; private set; }

        // Only the managers the game reads are kept; the others are accepted and dropped.
        public static void Initialize(IFileManager fileManager, SerializationManager serializationManager,
            CryptographyManager cryptographyManager, NetworkManager networkManager, BufferManager bufferManager,
            GeolocationManager geolocationManager, HardwareManager hardwareManager, NotificationManager notificationManager,
            LocalizationManager localizationManager, FacebookLogin facebookLogin, ContentManager contentManager,
            AudioManager audioManager, MicrophoneManager microphoneManager, ChatManager chatManager, object other)
        {
            File = fileManager;
            Cryptography = cryptographyManager;
            Network = networkManager;
            Hardware = hardwareManager;
            Geolocation = geolocationManager;
            Configuration = new ConfigurationManager();
            VelvetraID = new VelvetraIDManager();
            VelvetraScore = new Services.VelvetraScoreManager();
        }
    }

    public class ConfigurationValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ConfigurationManager
    {
        private readonly List<ConfigurationValue> _values = new List<ConfigurationValue>();

        public event EventHandler OnLoadCompleted;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "configuration.txt"); }
        }

        public void LoadFromFile()
        {
            _values.Clear();
            if (System.IO.File.Exists(FilePath))
            {
                foreach (string line in System.IO.File.ReadAllLines(FilePath))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                    {
                        AddValue(line.Substring(0, equals), line.Substring(equals + 1));
                    }
                }
            }
            if (OnLoadCompleted != null)
            {
                OnLoadCompleted(this, EventArgs.Empty);
            }
        }

        public ConfigurationValue GetValue(string key)
        {
            return _values.Find(v => v.Key == key);
        }

        public void AddValue(string key, string value)
        {
            ConfigurationValue entry = GetValue(key);
            if (entry == null)
            {
                _values.Add(new ConfigurationValue { Key = key, Value = value });
            }
            else
            {
                entry.Value = value;
            }
        }

        public void SaveToFile()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = _values.ConvertAll(v => v.Key + "=" + v.Value);
            System.IO.File.WriteAllLines(FilePath, lines);
        }
    }

    public static class EvritroConstants
    {
        public static string ProductKey;
        public static string ClientVersion;
        public static int VelvetraServicesVersion;
        public static int DeviceTypeCode;
        public static int DefaultNetworkTimeout;
        public static bool ProductHasInfo;
    }

    public enum ServicesState
    {
        Production
    }

    public static class Constants
    {
        public static ServicesState Service_State;
        public const string URI_PRODUCT_USAGELOG = "http://services.velvetra.example/v{0}/productusage";
    }

    public delegate void LoginWithFacebookCompleted(object sender, EventArgs e);

    public interface ILoginBroker
    {
        event LoginWithFacebookCompleted OnLoginWithFacebookCompleted;
        void LoginWithFacebook(string scope);
        void InitializeInAppPurchases(string productIDs);
        void RequestPayment(string productID);
        void RequestProductInfo();
    }
}
