// Replacement of the maker's device SDK (Velvetra.Device.Engine): the hardware id and position of this machine; the native broker login is a stand-in (Facebook's app is not here).
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Velvetra.Device.Engine.Hardware;
using Velvetra.Device.Engine.Services;

namespace Velvetra.Device.Engine.Hardware
{
    public delegate void LoginWithBrokerCompleted(object sender, NativeLoginCompletedArgs e);

    public class NativeLoginCompletedArgs
    {
        public bool LoginOK { get; set; }
        public string AccessToken { get; set; }
    }
}

namespace Velvetra.Device.Engine.Unity.Hardware
{
    public class HardwareManager
    {
        public event LoginWithBrokerCompleted OnLoginWithBrokerCompleted;

        // A stable id for this machine: a GUID made from a hash of the machine and user names.
        public string ID { get; set; }

        public HardwareManager(MonoBehaviour owner)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName));
            ID = new Guid(hash.AsSpan(0, 16)).ToString();
        }

        // The native broker login always succeeds here, with a token made from the provider and this device.
        public void LoginWithBroker(VelvetraIDProvider provider)
        {
            string token = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(provider.Name + ":" + ID)));
            if (OnLoginWithBrokerCompleted != null)
            {
                OnLoginWithBrokerCompleted(this, new NativeLoginCompletedArgs { LoginOK = true, AccessToken = token });
            }
        }
    }
}

namespace Velvetra.Device.Engine.Unity.Location
{
    public class GeoPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeolocationManager
    {
        public GeoPosition Position { get; private set; }

        public GeolocationManager(bool start)
        {
            Position = new GeoPosition();
        }

        // "lat;lon" or "lat,lon" (invariant culture); anything else leaves the position unchanged.
        public void Geolocation(string text)
        {
            string[] parts = text.Split(';', ',');
            double latitude, longitude;
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
            {
                Position = new GeoPosition { Latitude = latitude, Longitude = longitude };
            }
            else
            {
                Debug.Log("[geolocation] cannot read a position from \"" + text + "\"");
            }
        }
    }
}
