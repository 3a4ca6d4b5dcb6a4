// Stand-in for the maker's network manager (Velvetra.Device.Engine): there is no network here, so nothing is sent.
using System.Collections.Generic;
using System.Net.NetworkInformation;
using UnityEngine;
using Velvetra.Device.Engine.Network;

namespace Velvetra.Device.Engine.Network
{
    public delegate void GetStringCompleted(object sender, GetStringArgs e);

    public class GetStringArgs
    {
        public string Error { get; set; }
    }
}

namespace Velvetra.Device.Engine.Unity.Network
{
    public class NetworkManager
    {
        public event GetStringCompleted OnGetStringCompleted;

        public NetworkManager(MonoBehaviour owner)
        {
        }

        public bool HasConnection
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        public void GetStringAsync(string url, string method, Dictionary<string, string> parameters)
        {
            Debug.Log("[network] no network here: " + method + " " + url + " is not sent");
            // The event is raised before the call returns and always carries an error, so no reply
            // text ever arrives.
            if (OnGetStringCompleted != null)
            {
                OnGetStringCompleted(this, new GetStringArgs { Error = "no network" });
            }
        }
    }
}
