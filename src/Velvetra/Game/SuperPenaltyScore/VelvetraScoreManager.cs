/*
 * Stores scores in an encrypted local file and reports rankings from the Velvetra score service,
 * all through asynchronous ManagerHelper services. Each handler subscribes to a completion event
 * just before its call and removes itself when the event fires. SubmitScore keeps the score in
 * _score and loads the local file. When the load completes, it appends the new score to the
 * decrypted text, encrypts and saves it, then either submits the score online (when there is a
 * connection and a signed-in user) or goes straight to Show. Show and GetScore both end by
 * requesting the ranking, whose result reaches subscribers of OnGetRankCompleted.
 */
using System;
using Velvetra.Device.Engine.IO;
using Velvetra.Device.Engine.Services;
using System.IO;
using Velvetra.Device.Engine;
using System.Collections.Generic;

namespace Velvetra.Game.SuperPenaltyScore
{
    /// <summary>
    /// Gerencia os requests de Score do Velvetra
    /// </summary>
    public class VelvetraScoreManager
    {
        #region Events

        #region OnGetRankCompleted

        /// <summary>
        /// Raised only from VelvetraScore_OnRetrieveScoreCompleted; the add and remove accessors
        /// wrap a private field so this class can test it for null and invoke it directly.
        /// </summary>
        public delegate void GetRankCompleted(bool success, List<ScoreItem> scoreItens);
        private GetRankCompleted _getRankCompleted;
        public event GetRankCompleted OnGetRankCompleted
        {
            add { _getRankCompleted += value; }
            remove { _getRankCompleted -= value; }
        }

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Name of the local score file, used for loading and saving and to match
        /// LoadFileArgs.FileName, since the file service's load event can report other files.
        /// </summary>
        private const string LOCALSCORE = "Localscore.evritro";
        /// <summary>
        /// Holds the score from SubmitScore until the load callback uses it; a second SubmitScore
        /// before that callback overwrites it.
        /// </summary>
        private int _score;
        #endregion

        #region Ctor

        public VelvetraScoreManager()
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Recupera o score do server do velvetra
        /// </summary>
        public void GetScore()
        {
            //Retrieve Score
            ManagerHelper.VelvetraScore.OnRetrieveScoreCompleted += new Velvetra.Device.Engine.Services.VelvetraScoreManager.RetrieveScoreCompleted(VelvetraScore_OnRetrieveScoreCompleted);

            // Without a signed-in user the request still goes out, with an empty key.
            ManagerHelper.VelvetraScore.RetrieveScoreAsync(new RetrieveScoreRequest() 
                {
                    VelvetraIDKey = ManagerHelper.VelvetraID.CurrentUser != null ? ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey : string.Empty
                });
        }

        /// <summary>
        /// Submit o score para o server do velvetra
        /// </summary>
        /// <param name="score"></param>
        public void SubmitScore(int score)
        {
            _score = score;
            // Subscribed before LoadAsync so the completion is handled even if the service raises
            // it during the call.
            ManagerHelper.File.OnLoadFileCompleted += new LoadFileCompleted(File_OnLoadFileCompleted_Save);
            ManagerHelper.File.LoadAsync(LOCALSCORE);
        }

        private void File_OnLoadFileCompleted_Save(object sender, LoadFileArgs e)
        {
            // Completions for other files are ignored and leave this handler subscribed; only the
            // score file's completion removes it.
            if (e.FileName == LOCALSCORE)
            {
                ManagerHelper.File.OnLoadFileCompleted -= File_OnLoadFileCompleted_Save;

                string localScore = string.Empty;
                // A missing file (null bytes) leaves localScore empty, so the first save holds
                // just the new entry.
                if (e.FileStream != null)
                {
                    // Recupera o score locall;
                    Stream file = new MemoryStream(e.FileStream);
                    localScore = ReadLocalScore(file);
                }

                // Entries accumulate as a comma, the score and a semicolon: starting from empty,
                // scores 120 then 80 give ",120;" and then ",120;,80;". The whole string is
                // re-encrypted on each save.
                string dataToSave = localScore + "," + _score + ";";

                //Adicional o score atual no arquivo do score local
                byte[] data = System.Text.Encoding.UTF8.GetBytes(ManagerHelper.Cryptography.EncryptString(dataToSave));

                // The local save is started whatever the network state, before deciding whether to
                // submit online.
                ManagerHelper.File.OnSaveFileCompleted += new SaveFileCompleted(File_OnSaveFileCompleted);
                ManagerHelper.File.SaveAsync(LOCALSCORE, data);

                // Online submission needs both a connection and a signed-in user for the auth
                // token and key; otherwise the scores are shown straight away.
                if (ManagerHelper.Network.HasConnection
                    && ManagerHelper.VelvetraID.CurrentUser != null)
                {
                    ManagerHelper.VelvetraScore.OnSubmitScoreCompleted += new Velvetra.Device.Engine.Services.VelvetraScoreManager.SubmitScoreCompleted(VelvetraScore_OnSubmitScoreCompleted);

                    ManagerHelper.VelvetraScore.SubmitScoreAsync(new SubmitScoreRequest()
                    {
                        AuthToken = ManagerHelper.VelvetraID.CurrentUser.AuthToken,
                        Score = _score,
                        VelvetraID = ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey
                    });
                }
                else
                {
                    Show();
                }
            }
        }

        void VelvetraScore_OnSubmitScoreCompleted(object sender, SubmitScoreArgs e)
        {
            // Removing with a new delegate works because delegates for the same method and target
            // compare equal. Every return code leads to Show, so the scores are refreshed after
            // any submission result.
            ManagerHelper.VelvetraScore.OnSubmitScoreCompleted -= new Velvetra.Device.Engine.Services.VelvetraScoreManager.SubmitScoreCompleted(VelvetraScore_OnSubmitScoreCompleted);
            if (e.ScoreReturnCode == (int)ScoreReturnCode.OK)
            {
                Show();
            }
            else
            {
                Show();
            }
        }

        /// <summary>
        /// Recupera o score salvo no proprio 
        /// </summary>
        /// <returns></returns>
        string ReadLocalScore(Stream fileStream)
        {
            string buffer = string.Empty;
            if (fileStream != null)
            {
                // Reads the whole stream from the start into one buffer, then decodes UTF-8 and
                // decrypts, reversing the encrypt-then-UTF-8 order used when saving.
                var bytes = new Byte[fileStream.Length];
                fileStream.Position = 0;
                fileStream.Read(bytes, 0, bytes.Length);

                buffer = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);

            }
            else
                UnityEngine.Debug.Log("Uncess! ");
            buffer = ManagerHelper.Cryptography.DecryptString(buffer);

            return buffer;
        }

        void File_OnSaveFileCompleted(object sender, SaveFileArgs e)
        {
            UnityEngine.Debug.Log("LocalScore Gravado com sucesos! " + e.FileName);
        }
        #endregion
        public void Show()
        {
            // Both requests are asynchronous and run side by side; only the global one reports
            // back through OnGetRankCompleted.
            RetrieveLocalScore();

            RetrieveGlobalScore();
        }

        private void RetrieveGlobalScore()
        {
            //Retrieve Score
            ManagerHelper.VelvetraScore.OnRetrieveScoreCompleted += new Velvetra.Device.Engine.Services.VelvetraScoreManager.RetrieveScoreCompleted(VelvetraScore_OnRetrieveScoreCompleted);

            ManagerHelper.VelvetraScore.RetrieveScoreAsync(new RetrieveScoreRequest()
            {
                VelvetraIDKey = ManagerHelper.VelvetraID.CurrentUser != null ? ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey : string.Empty
            });
        }

        private void RetrieveLocalScore()
        {
            ManagerHelper.File.OnLoadFileCompleted += new LoadFileCompleted(File_OnLoadFileCompleted);
            ManagerHelper.File.LoadAsync(LOCALSCORE);
        }

        void File_OnLoadFileCompleted(object sender, LoadFileArgs e)
        {
            // Removed before the file-name check, so any load completion ends this subscription.
            ManagerHelper.File.OnLoadFileCompleted -= new LoadFileCompleted(File_OnLoadFileCompleted);
            if (e.FileName == LOCALSCORE)
            {
                string localScore = string.Empty;
                if (e.FileStream != null)
                {
                    // Recupera o score locall;
                    Stream file = new MemoryStream(e.FileStream);
                    localScore = ReadLocalScore(file);
                }
            }
        }

        void VelvetraScore_OnRetrieveScoreCompleted(object sender, RetrieveScoreArgs e)
        {
            ManagerHelper.VelvetraScore.OnRetrieveScoreCompleted -= new Velvetra.Device.Engine.Services.VelvetraScoreManager.RetrieveScoreCompleted(VelvetraScore_OnRetrieveScoreCompleted);
            // OK passes e.Items through with true; any other code sends false with a new empty
            // list, then logs the code.
            switch (e.ScoreReturnCode)
            {
                case (int)ScoreReturnCode.OK:

                    UnityEngine.Debug.Log("sucess");
                    if (this._getRankCompleted != null)
                    {
                        this._getRankCompleted(true, e.Items);
                    }
                    break;
                default:
                    if (this._getRankCompleted != null)
                    {
                        this._getRankCompleted(false, new List<ScoreItem>());
                    }
                    UnityEngine.Debug.Log("Error when retrieve score: " + e.ScoreReturnCode);
                    break;
            }
        }
    }
}
