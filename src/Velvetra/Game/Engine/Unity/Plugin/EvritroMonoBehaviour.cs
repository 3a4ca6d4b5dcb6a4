/*
 * A Unity component that builds the game's service layer. Awake writes the global
 * EvritroConstants, validates them and builds the managers, then registers them in ManagerHelper.
 * Start keeps the object across scene loads and scales the screen. Because DeviceTypeCode ends as
 * 1, the web path is taken: FileManagerWeb is used and the host page is sent an Initialize
 * command. The page's login data arrives through Initialize, which stores the encrypted
 * credentials, sets the current user and loads the next scene. Separately, once the configuration
 * file finishes loading, CheckUse counts launches and reports usage.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Velvetra.Device.Engine;
using Velvetra.Device.Engine.IO;
using Velvetra.Device.Engine.Unity.IO;
using Velvetra.Device.Engine.Unity.Cryptography;
using Velvetra.Device.Engine.Unity.Network;
using Velvetra.Device.Engine.Unity.Serialization;
using System;
using Velvetra.Device.Engine.Hardware;
using Velvetra.Device.Engine.Unity.Hardware;
using Velvetra.Device.Engine.Services;
using Velvetra.Device.Engine.Unity.Location;
using Velvetra.Device.Engine.Unity.Notification;
using Velvetra.Device.Engine.Localization;
using Velvetra.Device.Engine.Unity.Facebook;
using Velvetra.Device.Engine.Network;
using Velvetra.Device.Engine.Unity.Content;
using Velvetra.Device.Engine.Unity.Audio;
using Velvetra.Device.Engine.Unity.Chat;
using Velvetra.Game.Engine.Unity.Plugin.BaseFreamework;


namespace Velvetra.Game.Engine.Unity.Plugin
{
	public class EvritroMonoBehaviour : MonoBehaviour, ILoginBroker
	{
		#region ILoginBroker

		public bool PromoVersion;

		protected LoginWithFacebookCompleted _loginCompleted;
		/// <summary>
		/// The custom accessors keep subscribers in the protected _loginCompleted delegate, so
		/// derived classes can invoke it directly; removing a handler that was never added leaves
		/// the chain unchanged.
		/// </summary>
		public event LoginWithFacebookCompleted OnLoginWithFacebookCompleted
		{
			add
			{
				_loginCompleted = (LoginWithFacebookCompleted)Delegate.Combine(_loginCompleted, value);
			}
			remove
			{
				_loginCompleted = (LoginWithFacebookCompleted)Delegate.Remove(_loginCompleted, value);
			}
		}

		#endregion

		/// <summary>
		/// Unity serializes public fields, so values set in the Inspector replace these defaults
		/// before Awake copies ProducKey and ClientVersion into EvritroConstants.
		/// </summary>
		public string ProducKey = "YOUR-PRODUCT-KEY";
		public string ClientVersion = "1.0.0.0";
		/// <summary>
		/// The reference resolution handed to ScreenManager in Start: 1280 by 800 unless it is
		/// overridden in the Inspector.
		/// </summary>
		public Vector2 DefaultScreenSize = new Vector2(1280,800);
		
		private bool _resetConfigurationValues = false;
		private bool _isWaitingForLogin = false;
		private string authResponse = string.Empty;
		/// <summary>
		/// Initialize fills these three from the host string, and AuthenticateWebUser consumes
		/// them.
		/// </summary>
		private string _velvetraIdKey = string.Empty;
		private string _authToken = string.Empty;
		private string _deviceString = string.Empty;

		private void Start()
		{
			// Keeps this object and its fields alive when AuthenticateWebUser loads the next
			// scene.
			DontDestroyOnLoad(gameObject);
			ScreenManager.Instance.RecalculateScale (DefaultScreenSize.x, DefaultScreenSize.y);
		}
		
		/// <summary>
		/// Writes process-wide static settings; the last assignment leaves DeviceTypeCode at 1,
		/// which selects FileManagerWeb and the host call in InitializeDeviceManager.
		/// </summary>
		public void SetConstants()
		{
			EvritroConstants.ProductKey = ProducKey; 
			EvritroConstants.VelvetraServicesVersion = 1;
			EvritroConstants.DeviceTypeCode = 4; 
			EvritroConstants.DeviceTypeCode = 1;
			EvritroConstants.ProductHasInfo = true;
			EvritroConstants.ClientVersion = ClientVersion;
			EvritroConstants.DefaultNetworkTimeout = 30;
			Constants.Service_State = ServicesState.Production;
		}

		public void Awake()
		{
			// Order matters: the managers read EvritroConstants, so the constants must be set and
			// checked before they are created.
			SetConstants();
			CheckConstants();
			InitializeDeviceManager();
		}
		
		private void OnHideUnity(bool isUnityShown)
		{
			Debug.Log("OnHideUnity " + isUnityShown);
		}
		
		private void OnInitComplete()
		{
			Debug.Log("On init completed");
		}
		

		/// <summary>
		/// Collects every failed check into one message, so all missing values are reported in a
		/// single exception; the messages are joined with no separator. A DeviceTypeCode or
		/// VelvetraServicesVersion of 0 counts as unset.
		/// </summary>
		public void CheckConstants()
		{
			string exceptionMessage = string.Empty;
			if (string.IsNullOrEmpty(EvritroConstants.ProductKey))
			{
				exceptionMessage += "ProductKey is a required constant to use a EvritroPage. Set it on Constants static class.";
			}
			
			if (string.IsNullOrEmpty(EvritroConstants.ClientVersion))
			{
				exceptionMessage += "ClientVersion is a required constant to use a EvritroPage. Set it on Constants static class.";
			}
			
			if (EvritroConstants.DeviceTypeCode == 0)
			{
				exceptionMessage += "DeviceTypeCode is a required constant to use a EvritroPage. Set it on Constants static class.";
			}
			
			if (EvritroConstants.VelvetraServicesVersion == 0)
			{
				exceptionMessage += "VelvetraServicesVersion is a required constant to use a EvritroPage. Set it on Constants static class.";
			}
			
			if (!string.IsNullOrEmpty(exceptionMessage))
			{
				throw new Exception(exceptionMessage);
			}
		}
		
		private void InitializeDeviceManager()
		{
			IFileManager fileManager;
			// Code 1 is the same code that later triggers ExternalCall to the host page; any other
			// code uses the local FileManager.
			if (EvritroConstants.DeviceTypeCode == 1)
			{
				fileManager = new FileManagerWeb(EvritroConstants.ProductKey, this, EvritroConstants.DeviceTypeCode);
			}
			else
			{
				fileManager = new FileManager(EvritroConstants.ProductKey, this, EvritroConstants.DeviceTypeCode);
			}
			
			var serializationManager = new SerializationManager();
			CryptographyManager cryptographyManager = null;
			var networkManager = new NetworkManager(this);
			var geolocationManager = new GeolocationManager(false);
			HardwareManager hardwareManager = null;
			
			// With code 2, both managers stay null and are passed to ManagerHelper.Initialize as
			// null, and Configuration_OnLoadCompleted also skips CheckUse.
			if (EvritroConstants.DeviceTypeCode != 2)
			{
				hardwareManager = new HardwareManager(this);
				cryptographyManager = new CryptographyManager();

			}
			
			var notificationManager = new NotificationManager();
			var localizationManager = new LocalizationManager();
			
			//Get device id from hardware Manager. If we don't have access to Hardware manager, use the new one.
			var deviceId = string.Empty;
			// This check runs before this method's own ManagerHelper.Initialize, so a non-null
			// Hardware comes from an earlier initialization; otherwise the new manager's ID is
			// used, or an empty string when code 2 left it null.
			if (ManagerHelper.Hardware != null)
			{
				deviceId = ManagerHelper.Hardware.ID;
			}
			else
			{
				deviceId = hardwareManager != null ? hardwareManager.ID : string.Empty;
			}
			
			var facebookLogin = new FacebookLogin(new WebViewContainer(this), EvritroConstants.VelvetraServicesVersion, networkManager, serializationManager, EvritroConstants.DeviceTypeCode, EvritroConstants.ProductKey, deviceId, geolocationManager, EvritroConstants.ClientVersion);

			var contentManager = new ContentManager(this);
			var audioManager = new AudioManager();
			var micManager = new MicrophoneManager();
			var bufferManager = new BufferManager();
			
			audioManager.SetContentManager(contentManager);
			var chatManager = new ChatManager();
			
			ManagerHelper.Initialize(
				fileManager,
				serializationManager,
				cryptographyManager,
				networkManager,
				bufferManager,
				geolocationManager,
				hardwareManager,
				notificationManager,
				localizationManager,
				facebookLogin,
				contentManager,
				audioManager,
				micManager,
				chatManager,
				null);
			
			// The score service gets its own NetworkManager instead of the one registered above.
			ManagerHelper.VelvetraScore.NetworkManager = new NetworkManager(this);
			
			//Load configuration file from disk
			ManagerHelper.Configuration.OnLoadCompleted += Configuration_OnLoadCompleted;
			ManagerHelper.Configuration.LoadFromFile();
			
			// Sends the Initialize command, with ClientVersion, to the page's RequestHostCallback
			// function.
			if (EvritroConstants.DeviceTypeCode == 1)
			{
				Application.ExternalCall("RequestHostCallback", "Initialize", EvritroConstants.ClientVersion);
			}
		}
		
		/// <summary>
		/// Runs when the hosting page sends its login data as one ';'-separated string: device
		/// string, VelvetraID key, auth token, in that order. Fewer than three fields throws
		/// IndexOutOfRangeException; any fields past the third are ignored.
		/// </summary>
		public void Initialize(string configurationString)
		{
			// For "dev42;key7;tok9" the fields become device string dev42, key key7 and token
			// tok9.
			string[] configStrings = configurationString.Split(';');
			_deviceString = configStrings[0];
			_velvetraIdKey = configStrings[1];
			_authToken = configStrings[2];
			_resetConfigurationValues = true;
			// The debug text joins the command name and fields without a separator, for example
			// "Initializedev42:key7".
			Application.ExternalCall("RequestHostCallback", "HostDebug", "Initialize" + _deviceString + ":" + _velvetraIdKey);
			
			AuthenticateWebUser();
		}
		
		/// <summary>
		/// Sets the position on the Geolocation manager.
		/// </summary>
		/// <param name="config">Config.</param>
		public void Geolocation(string config)
		{
			// Null or empty strings are dropped. Anything else goes to the concrete
			// GeolocationManager, and the cast throws InvalidCastException if
			// ManagerHelper.Geolocation holds another type.
			if (string.IsNullOrEmpty(config))
			{
				return;
			}
			
			((GeolocationManager)ManagerHelper.Geolocation).Geolocation(config);
		}

		private void AuthenticateWebUser()
		{
			Application.ExternalCall("RequestHostCallback", "HostDebug", "Autenticar webuser");
			
			// Replaces the hardware ID with the host's device string, but only when a hardware
			// manager is registered.
			if (ManagerHelper.Hardware != null)
			{
				ManagerHelper.Hardware.ID = _deviceString;
			}
			Application.ExternalCall("RequestHostCallback", "HostDebug", "Hardware manager");
			_resetConfigurationValues = false;
			
			// The key and token are joined with a comma, encrypted to a string, then UTF-8 encoded
			// for the file write; for example, key7 and tok9 encrypt the text "key7,tok9".
			var authBytes = Encoding.UTF8.GetBytes(ManagerHelper.Cryptography.EncryptString(_velvetraIdKey + "," + _authToken));
			
			Application.ExternalCall("RequestHostCallback", "HostDebug", "" + (ManagerHelper.File == null));
			ManagerHelper.VelvetraID.CurrentUser = new VelvetraIDInfo() { VelvetraIDKey = _velvetraIdKey, AuthToken = _authToken };
			// Asks the host page for a position; the Geolocation method above takes a string and
			// ignores an empty one.
			Application.ExternalCall("RequestHostCallback", "Geolocation", "");
			
			// Nothing here waits for SaveAsync to finish before the scene change below.
			ManagerHelper.File.SaveAsync("auth.txt", authBytes);
			// Requires a VelvetraIntroScene component on this same GameObject; without it
			// GetComponent returns null and this line throws.
			GetComponent<VelvetraIntroScene> ().LoadNextScene();
		}
		
		private void Configuration_OnLoadCompleted(object sender, EventArgs e)
		{
			// Unsubscribes first so that a later load completion doesn't run CheckUse again.
			ManagerHelper.Configuration.OnLoadCompleted -= Configuration_OnLoadCompleted;
			
			if (EvritroConstants.DeviceTypeCode != 2)
			{
				CheckUse();
			}
		}
		
		private void CheckUse()
		{
			// A missing key starts the count at 0; a stored value that isn't an integer makes
			// Convert.ToInt32 throw FormatException.
			var totalUses = ManagerHelper.Configuration.GetValue("TOTALUSES") != null ? Convert.ToInt32(ManagerHelper.Configuration.GetValue("TOTALUSES").Value) : 0;
			totalUses++;
			// A GUID is created only when none is stored, and it is saved below, so the same value
			// persists across launches.
			var deviceGuid = ManagerHelper.Configuration.GetValue("DEVICEGUID") != null ? ManagerHelper.Configuration.GetValue("DEVICEGUID").Value : Guid.NewGuid().ToString();
			
			var currentUses = ManagerHelper.Configuration.GetValue("USES") != null ? Convert.ToInt32(ManagerHelper.Configuration.GetValue("USES").Value) : 0; 
			currentUses++;
			
			// USES cycles from 0 to 4: a stored 4 becomes 5 and is written back as 0, while
			// TOTALUSES keeps growing.
			if (currentUses == 5)
			{
				currentUses = 0;
			}
			
			ManagerHelper.Configuration.AddValue("USES", currentUses.ToString());
			
			ManagerHelper.Configuration.AddValue("TOTALUSES", totalUses.ToString());
			ManagerHelper.Configuration.AddValue("DEVICEGUID", deviceGuid);
			
			// Reporting uses a fresh NetworkManager, and SaveToFile follows so that the
			// incremented counts and the GUID persist.
			ManagerHelper.VelvetraID.ReportProductUsage(new NetworkManager(this));
			
			ManagerHelper.Configuration.SaveToFile();
		}
		
		/// <summary>
		/// Reports the product usage to Velvetra.
		/// </summary>
		private void ReportProductUsage()
		{
			try
			{
				string velvetraIDKey = string.Empty;
				
				if (ManagerHelper.VelvetraID.CurrentUser != null)
				{
					velvetraIDKey = ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey;
				}
				
				Dictionary<string,string> parameters = new Dictionary<string, string>();
				parameters.Add("productKey", EvritroConstants.ProductKey);
				parameters.Add("clientVersion", EvritroConstants.ClientVersion);
				parameters.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
				parameters.Add("deviceString", ManagerHelper.Hardware.ID);
				parameters.Add("latitude", ManagerHelper.Geolocation.Position.Latitude.ToString());
				parameters.Add("longitude", ManagerHelper.Geolocation.Position.Longitude.ToString());
				parameters.Add("velvetraIDKey", velvetraIDKey);
				parameters.Add("count", ManagerHelper.Configuration.GetValue("TOTALUSES").Value);
				
				if (EvritroConstants.ProductHasInfo)
				{
					parameters.Add("showInfo", "true");
				}
				
				var newNetworkManager = new NetworkManager(this);
				newNetworkManager.OnGetStringCompleted += newNetworkManager_OnGetStringCompleted;
				newNetworkManager.GetStringAsync(string.Format(Constants.URI_PRODUCT_USAGELOG, EvritroConstants.VelvetraServicesVersion), "POST", parameters);
			}
			catch(Exception ex)
			{
				Debug.Log(ex.Message);
			}
		}
		
		private void newNetworkManager_OnGetStringCompleted(object sender, GetStringArgs e)
		{
		}


		#region ILoginBroker
		public virtual void LoginWithFacebook(string scope)
		{
			_isWaitingForLogin = true;
		}

		public virtual void InitializeInAppPurchases(string productIDs)
		{
			throw new NotImplementedException();
		}

		public virtual void RequestPayment(string productID)
		{
			throw new NotImplementedException();
		}

		public virtual void RequestProductInfo()
		{
			throw new NotImplementedException();
		}

		#endregion

		public void Update()
		{
		}
	}
}
