/*
 * Signs a user in by polling. The constructor asks for a pre-auth token, and its callback stores
 * the token and URL or records a failure. The caller then calls RequestAuth every frame; each poll
 * interval, RequestAuth either reports failure, waits for the token, or sends a status request. A
 * successful status stores the user in VelvetraID.CurrentUser and raises
 * OnEvritroAuthCompleted(true).
 */
using Velvetra.Device.Engine.Facebook;
using static Velvetra.Device.Engine.ManagerHelper;
using Velvetra.Device.Engine.Services;
using UnityEngine;

namespace Velvetra.Game.Engine.Unity.Plugin
{
    public class EvritroAuthManager
    {
        #region delegates

        public delegate void EvritroAuthCompleted(bool success);

        #endregion

        #region events

        /// <summary>
        /// Handlers may be raised more than once: false on every interval while the token request
        /// stays failed, and true on each successful status while polling continues.
        /// </summary>
        public event EvritroAuthCompleted OnEvritroAuthCompleted
        {
            add
            {
                _evritroAuthCompleted += value;
            }
            remove
            {
                _evritroAuthCompleted -= value;
            }
        }

        #endregion

        #region constructors

        public EvritroAuthManager()
        {
            // The token request starts as soon as the object is built, so its callback can arrive
            // before any caller subscribes.
            GetPreAuthToken();
            PoolingTime = 2;
        }

        #endregion

        #region properties

        /// <summary>
        /// Null until the token request succeeds.
        /// </summary>
        public string AuthenticationUrl
        {
            get { return _url; }
        }
        public float PoolingTime { get; set; }
        #endregion

        #region private methods
        
        private void GetPreAuthToken()
        {
            var preAuth = new PreAuthToken();

            // The handler is attached before the request starts, so a completion that fires during
            // GetPreAuthToken is still caught.
            preAuth.OnGetPreAuthTokenCompleted += preAuth_OnGetPreAuthTokenCompleted;
            preAuth.GetPreAuthToken();
         }

        private void preAuth_OnGetPreAuthTokenCompleted(object sender, PreAuthTokenArgs e)
        {
            switch (e.IdReturnCode)
            {
                case IdReturnCode.Success:
                    _getPreAuthFail = false;
                    break;
                default:
                    _getPreAuthFail = true;
                    // On failure the URL and token are left unset; the next poll reports the
                    // failure instead.
                    return;
            }

            // Once _preAuthToken is set, RequestAuth begins sending status requests.
            _url = e.ULR;
            _preAuthToken = e.PreAuthToken;
        }


        #endregion
    
        #region public methods
        
        /// <summary>
        /// Call this every frame; it sends a status request only after more than PoolingTime
        /// seconds have passed, 2 by default, and only once the pre-auth token is there. A failed
        /// token request is reported to subscribers as a failed sign-in.
        /// </summary>
        public void RequestAuth()
        {
            // The timer resets to 0 instead of subtracting the interval, so any leftover time is
            // dropped; at 0.016 s frames it passes 2 after 126 frames, about 2.016 s.
            _time += Time.deltaTime;
            if (_time > PoolingTime)
            {
                _time = 0;
                if (_getPreAuthFail)
                {
                    if (_evritroAuthCompleted != null)
                    {
                        _evritroAuthCompleted(false);
                    }
                    return;
                }
                // The token has not arrived yet, so the check waits for the next interval.
                if (_preAuthToken == null)
                {
                    return;
                }
                if (_getPreAuthStatus == null)
                {
                    // The handler is added once, with the status request it listens to.
                    _getPreAuthStatus = new GetPreAuthStatus();
                    _getPreAuthStatus.OnGetPreAuthTokenStatus += HandleOnGetPreAuthTokenStatus;
                }
                // Each interval sends one status request, and every request reuses the same object
                // and handler.
                _getPreAuthStatus.GetStatus(_preAuthToken);
            }
        }

        /// <summary>
        /// Any other return code does nothing, so the next interval simply polls again.
        /// </summary>
        private void HandleOnGetPreAuthTokenStatus(object sender, GetPreAuthTokenStatusArgs e)
        {
            switch (e.IdReturnCode)
            {
                case IdReturnCode.Success:
                    
                    // The user is stored before handlers run, so they can read it.
                    VelvetraID.CurrentUser = e.VelvetraIdInfo;
                    
                    if (_evritroAuthCompleted != null)
                    {
                        _evritroAuthCompleted(true);
                    }

                    break;
                default:
                    break;
            }
        }

        #endregion

        #region "Variables"

        /// <summary>
        /// Null while nothing is subscribed, which is why each raise checks it first.
        /// </summary>
        private EvritroAuthCompleted _evritroAuthCompleted;

        private GetPreAuthStatus _getPreAuthStatus;
        private bool _poolingRequest;
        private bool _getPreAuthFail;
        private float _time;
        private string _preAuthToken;
        private string _url;

        #endregion
    }
}
