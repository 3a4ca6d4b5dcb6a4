// Stand-in for the maker's online services (VelvetraID sign-in, VelvetraScore ranking): nothing is sent; users are made from their tokens and scores are kept in memory for this launch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Velvetra.Device.Engine.Unity.Network;

namespace Velvetra.Device.Engine.Services
{
    public enum AuthenticationReturnCode { OK, Error }
    public enum VelvetraIDIdentificationBroker { Facebook }
    public enum IdReturnCode { Success, Error }
    public enum ScoreReturnCode { OK, Error }

    public class VelvetraIDInfo
    {
        public string VelvetraIDKey { get; set; }
        public string AuthToken { get; set; }
        public string Name { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }

        // The account service's user for a token: the key is the first 16 hex chars of SHA-256(token).
        internal static VelvetraIDInfo FromToken(string token, string namePrefix)
        {
            // A token always maps to the same key, so signing in twice with one token gives one
            // user and one score entry.
            string key = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(token))).Substring(0, 16);
            return new VelvetraIDInfo { VelvetraIDKey = key, AuthToken = token, UserName = namePrefix + " user " + key.Substring(0, 6) };
        }
    }

    public class VelvetraIDProvider
    {
        public string Name { get; set; }
        public VelvetraIDIdentificationBroker Broker { get; set; }
        public string ButtonImageURL { get; set; }
    }

    public class AuthenticateEmailResponseArgs
    {
        public int IdReturnCode { get; set; }
        public string Message { get; set; }
    }

    public class VelvetraIDManager
    {
        public delegate void AuthenticateEmailCompleted(object sender, AuthenticateEmailResponseArgs e);
        public delegate void AuthenticateError(object sender, AuthenticateEmailResponseArgs e);

        public event AuthenticateEmailCompleted OnAuthenticateEmailCompleted;
        public event AuthenticateError OnAuthenticateError;

        public VelvetraIDInfo CurrentUser { get; set; }

        public List<VelvetraIDProvider> Providers { get; private set; }

        public VelvetraIDManager()
        {
            Providers = new List<VelvetraIDProvider>
            {
                new VelvetraIDProvider
                {
                    Name = "Facebook",
                    Broker = VelvetraIDIdentificationBroker.Facebook,
                    ButtonImageURL = "http://www.velvetraid.example/images/facebook.png"
                }
            };
        }

        public void AuthenticateBroker(string token, int broker)
        {
            if (string.IsNullOrEmpty(token))
            {
                if (OnAuthenticateError != null)
                {
                    OnAuthenticateError(this, new AuthenticateEmailResponseArgs { IdReturnCode = (int)AuthenticationReturnCode.Error, Message = "empty token" });
                }
                return;
            }
            // The broker number becomes the name prefix through the enum; a number the enum does
            // not define gives its digits instead of a name.
            CurrentUser = VelvetraIDInfo.FromToken(token, ((VelvetraIDIdentificationBroker)broker).ToString());
            if (OnAuthenticateEmailCompleted != null)
            {
                OnAuthenticateEmailCompleted(this, new AuthenticateEmailResponseArgs { IdReturnCode = (int)AuthenticationReturnCode.OK });
            }
        }

        public void ReportProductUsage(NetworkManager networkManager)
        {
            Debug.Log("[usage] product " + EvritroConstants.ProductKey + " version " + EvritroConstants.ClientVersion + ": usage reporting is not rebuilt, nothing sent");
        }
    }

    public class PreAuthTokenArgs
    {
        public IdReturnCode IdReturnCode { get; set; }
        public string ULR { get; set; }
        public string PreAuthToken { get; set; }
    }

    public class PreAuthToken
    {
        public event EventHandler<PreAuthTokenArgs> OnGetPreAuthTokenCompleted;

        // The link is only shown to the user; nothing fetches it.
        public void GetPreAuthToken()
        {
            string token = Guid.NewGuid().ToString("N");
            if (OnGetPreAuthTokenCompleted != null)
            {
                OnGetPreAuthTokenCompleted(this, new PreAuthTokenArgs
                {
                    IdReturnCode = IdReturnCode.Success,
                    PreAuthToken = token,
                    ULR = "http://www.velvetraid.example/login?token=" + token
                });
            }
        }
    }

    public class GetPreAuthTokenStatusArgs
    {
        public IdReturnCode IdReturnCode { get; set; }
        public VelvetraIDInfo VelvetraIdInfo { get; set; }
    }

    public class GetPreAuthStatus
    {
        public event EventHandler<GetPreAuthTokenStatusArgs> OnGetPreAuthTokenStatus;

        // The account service confirms any pre-auth token at once.
        public void GetStatus(string token)
        {
            // A null or empty token gives Error and no user; otherwise the e-mail is the user name
            // without spaces at the example domain.
            GetPreAuthTokenStatusArgs args = new GetPreAuthTokenStatusArgs { IdReturnCode = IdReturnCode.Error };
            if (!string.IsNullOrEmpty(token))
            {
                VelvetraIDInfo user = VelvetraIDInfo.FromToken(token, "velvetra");
                user.Email = user.UserName.Replace(" ", "") + "@velvetraid.example";
                args = new GetPreAuthTokenStatusArgs { IdReturnCode = IdReturnCode.Success, VelvetraIdInfo = user };
            }
            if (OnGetPreAuthTokenStatus != null)
            {
                OnGetPreAuthTokenStatus(this, args);
            }
        }
    }

    public class ScoreItem
    {
        public int Position { get; set; }
        public int Score { get; set; }
        public string Username { get; set; }
    }

    public class RetrieveScoreRequest
    {
        public string VelvetraIDKey { get; set; }
    }

    public class SubmitScoreRequest
    {
        public string AuthToken { get; set; }
        public int Score { get; set; }
        public string VelvetraID { get; set; }
    }

    public class RetrieveScoreArgs
    {
        public int ScoreReturnCode { get; set; }
        public List<ScoreItem> Items { get; set; }
    }

    public class SubmitScoreArgs
    {
        public int ScoreReturnCode { get; set; }
    }

    public class VelvetraScoreManager
    {
        public delegate void RetrieveScoreCompleted(object sender, RetrieveScoreArgs e);
        public delegate void SubmitScoreCompleted(object sender, SubmitScoreArgs e);

        public event RetrieveScoreCompleted OnRetrieveScoreCompleted;
        public event SubmitScoreCompleted OnSubmitScoreCompleted;

        public NetworkManager NetworkManager { get; set; }

        // The best score of each VelvetraID key.
        private readonly Dictionary<string, ScoreItem> _best = new Dictionary<string, ScoreItem>();

        public void SubmitScoreAsync(SubmitScoreRequest request)
        {
            int code = (int)ScoreReturnCode.Error;
            // Neither the auth token nor the score is checked; only an empty VelvetraID is
            // refused.
            if (!string.IsNullOrEmpty(request.VelvetraID))
            {
                code = (int)ScoreReturnCode.OK;
                VelvetraIDInfo user = ManagerHelper.VelvetraID != null ? ManagerHelper.VelvetraID.CurrentUser : null;
                // The current user's name is used only when its key matches the request; otherwise
                // the name kept earlier stays, and failing that the key itself.
                string name = user != null && user.VelvetraIDKey == request.VelvetraID
                    ? user.Name ?? user.UserName ?? user.Email
                    : null;
                ScoreItem kept;
                if (!_best.TryGetValue(request.VelvetraID, out kept))
                {
                    kept = new ScoreItem { Score = request.Score };
                    _best[request.VelvetraID] = kept;
                }
                kept.Score = Math.Max(kept.Score, request.Score);
                kept.Username = name ?? kept.Username ?? request.VelvetraID;
            }
            if (OnSubmitScoreCompleted != null)
            {
                OnSubmitScoreCompleted(this, new SubmitScoreArgs { ScoreReturnCode = code });
            }
        }

        // Every kept score, highest first, numbered from 1.
        public void RetrieveScoreAsync(RetrieveScoreRequest request)
        {
            // The request's key is ignored, so every user's best score is returned, not just one
            // user's.
            List<ScoreItem> items = _best.Values
                .OrderByDescending(s => s.Score)
                .Select((s, i) => new ScoreItem { Position = i + 1, Score = s.Score, Username = s.Username })
                .ToList();
            if (OnRetrieveScoreCompleted != null)
            {
                OnRetrieveScoreCompleted(this, new RetrieveScoreArgs { ScoreReturnCode = (int)ScoreReturnCode.OK, Items = items });
            }
        }
    }
}
