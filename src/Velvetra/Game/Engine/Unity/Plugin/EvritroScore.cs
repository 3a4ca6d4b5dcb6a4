/*
 * Builds a score screen with two tabs: one is filled from a remote ranking request and the other
 * from a locally stored, encrypted score file. Start lays out the background, header, close button
 * and the two tab buttons, then starts both loads. Each load finishes through an event handler
 * that calls GenerateScoreItens, which adds row sprites to the shared Sprites collection and also
 * records them in that tab's list. The tab buttons switch Visible on those lists and swap the
 * button textures, and _showLocal remembers the open tab. Escape or the close button stops
 * listening for the file load and loads another scene.
 */
namespace Velvetra.Game.Engine.Unity.Plugin
{
    using Velvetra.Device.Engine;
    using Velvetra.Device.Engine.IO;
    using Velvetra.Device.Engine.Services;
    using Velvetra.Game.Engine.Unity.Plugin.BaseFreamework;
    using VelvetraScoreManager = Velvetra.Game.SuperPenaltyScore.VelvetraScoreManager;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using UnityEngine;

    public class EvritroScore : GUIObject
    {
        /// <summary>
        /// Passed to LoadAsync and matched against e.FileName, so that only this screen's file
        /// completion is handled among any others on the shared file service.
        /// </summary>
        const string LOCALSCORE = "Localscore.evritro";

        private VelvetraScoreManager _scoreManager;

        public string ChangeScene = "MenuScene";


        SimpleSprite _globalButton;
        SimpleSprite _localButton;
        /// <summary>
        /// Every sprite of the global tab's rows, kept so the whole tab can be shown or hidden at
        /// once; the same sprites are also in Sprites.
        /// </summary>
        List<SimpleSprite> _globalScoreSprite;
        List<SimpleSprite> _localScoreSprite;
        /// <summary>
        /// Local entries parsed from the file, then sorted by score and numbered before their rows
        /// are built.
        /// </summary>
        List<ScoreItem> _localItems;
        /// <summary>
        /// True while the local tab is open; read at the end of GenerateScoreItens so late rows
        /// match the open tab.
        /// </summary>
        bool _showLocal;

        /// <summary>
        /// Index 0 is the texture for the tab being shown and index 1 for the other, as
        /// ShowGlobalScore and ShowLocalScore use them, so each array needs at least two entries.
        /// </summary>
        public Texture2D[] LocalButtonImage;
        public Texture2D[] GlobalButtonImage;
        public Texture2D RowBackgroundImage;
        public Texture2D ScoreBlankBackground;
        public Texture2D HeaderImage;
        public Texture2D CloseButtonImage;

        void Start()
        {
            // Mute changes only when a "Sound" preference exists; any value other than "ON" mutes,
            // and with no key the audio source keeps its own setting.
            if (audio != null)
            {
                if (PlayerPrefs.HasKey("Sound"))
                {
                    if (PlayerPrefs.GetString("Sound").Equals("ON"))
                    {
                        audio.mute = false;
                    }
                    else
                    {
                        audio.mute = true;
                    }
                }
            }
            // When HeaderImage is missing the editor is paused, but Start still goes on with the
            // layout.
            CheckImages();
            _globalScoreSprite = new List<SimpleSprite>();
            _localScoreSprite = new List<SimpleSprite>();
            _localItems = new List<ScoreItem>();

            var scoreBackgroundSprite = new SimpleSprite();
            scoreBackgroundSprite.CurrentTexture = ScoreBlankBackground;
            // The background covers the whole screen as ScreenManager reports it, while the other
            // pieces use fixed pixel sizes, such as the 1280x147 header.
            scoreBackgroundSprite.Width = (int)ScreenManager.Instance.ScreenWidth;
            scoreBackgroundSprite.Height = (int)ScreenManager.Instance.ScreenHeight;
            Sprites.Add(scoreBackgroundSprite);
            
            var headerSprite = new SimpleSprite();
            headerSprite.CurrentTexture = HeaderImage;
            headerSprite.Width = 1280;
            headerSprite.Height = 147;
            headerSprite.Position = new Vector2(0, 0);
            Sprites.Add(headerSprite);

            SimpleSprite closeButton = new SimpleSprite();
            closeButton.CurrentTexture = CloseButtonImage;
            closeButton.Width = CloseButtonImage.width;
            closeButton.Height = CloseButtonImage.height;
            closeButton.OnClick += new SimpleSprite.Click(closeButton_OnClick);
            // Places the button 10 px in from the header's right edge and centres it vertically;
            // for a 64 px wide texture, x = 0 + 1280 - 64 - 10 = 1206.
            closeButton.Position = new Vector2(headerSprite.Position.x + headerSprite.Width - closeButton.Width - 10, headerSprite.Position.y + headerSprite.Height / 2 - closeButton.Height / 2);
            Sprites.Add(closeButton);

            _globalButton = new SimpleSprite();
            // These textures show the global tab as selected, matching the default false of
            // _showLocal.
            _globalButton.CurrentTexture = GlobalButtonImage[0];
            _globalButton.Width = 308;
            _globalButton.Height = 325;
            _globalButton.OnClick += new SimpleSprite.Click(globalButton_OnClick);
            _globalButton.Position = new Vector2(0, headerSprite.Height);
            Sprites.Add(_globalButton);
            _localButton = new SimpleSprite();
            _localButton.CurrentTexture = LocalButtonImage[1];
            _localButton.Width = 308;
            _localButton.Height = 325;
            // The local tab sits directly below the global one: y = 147 + 325 = 472.
            _localButton.Position = new Vector2(_globalButton.Position.x, _globalButton.Position.y + _globalButton.Height);
            _localButton.OnClick += new SimpleSprite.Click(localButton_OnClick);
            Sprites.Add(_localButton);

            _scoreManager = new VelvetraScoreManager();
            // The handler is attached before GetScore is called, so the returned list reaches
            // GenerateScoreItens as global rows.
            _scoreManager.OnGetRankCompleted += new VelvetraScoreManager.GetRankCompleted(_scoreManager_OnGetRankCompleted);
            _scoreManager.GetScore();

            // Starts the asynchronous local file load; its result arrives in
            // File_OnLoadFileCompleted.
            RetrieveLocalScore();

            // Hides the local rows that already exist. Rows made later take the open tab's look in
            // GenerateScoreItens.
            _localScoreSprite.ForEach(x => x.Visible = false);
        }

        /// <summary>
        /// Closing and Escape both end up here, and go to the ChangeScene field's scene. A local
        /// file load still pending is no longer listened to.
        /// </summary>
        private void closeButton_OnClick()
        {
            ManagerHelper.File.OnLoadFileCompleted -= File_OnLoadFileCompleted;
            Application.LoadLevel(ChangeScene);
            Destroy(gameObject);
        }

        private void globalButton_OnClick()
        {
            ShowGlobalScore();
        }

        private void localButton_OnClick()
        {
            ShowLocalScore();
        }

        void _scoreManager_OnGetRankCompleted(bool success, List<ScoreItem> scoreItens)
        {
            GenerateScoreItens(scoreItens, true);
        }

        /// <summary>
        /// For each item, ordered by Position, it makes a row background and four labels (position,
        /// username, score, "pts."). It then fills positions Count+1 through 10 with numbered "---"
        /// rows. Each sprite goes into Sprites and into the list that isGlobal picks. For example,
        /// 3 items give real rows 1–3 and placeholders 4–10, while 10 or more items give no
        /// placeholders.
        /// </summary>
        private void GenerateScoreItens(List<ScoreItem> scoreItens, bool isGlobal)
        {
            const bool GLOBALVALUE = true;

            foreach (var item in scoreItens.OrderBy(x => x.Position))
            {
                var rowBackgroundSprite = new SimpleSprite();
                rowBackgroundSprite.CurrentTexture = RowBackgroundImage;
                rowBackgroundSprite.Width = 918;
                rowBackgroundSprite.Height = 65;
                // Rows are placed by item.Position, so positions are expected to start at 1.
                // Position 3 gives x = 0 + 308 + 5 = 313 and y = 147 + 2 * 65 = 277.
                rowBackgroundSprite.Position = new Vector2(_globalButton.Position.x + _globalButton.Width + 5, _globalButton.Position.y + (item.Position - 1) * rowBackgroundSprite.Height);
                Sprites.Add(rowBackgroundSprite);

                var positionSprite = new Label();
                positionSprite.Width = 34;
                positionSprite.Height = 51;
                positionSprite.Position = new Vector2(rowBackgroundSprite.Position.x + 10, rowBackgroundSprite.Position.y);
                positionSprite.Text = string.Empty + item.Position + ".";
                positionSprite.FontColor = Label.ConvertHexToDec("#286194");
                positionSprite.FontSize = 24;
                positionSprite.FontStyle = FontStyle.Bold;
                positionSprite.Alignment = TextAnchor.UpperLeft;
                Sprites.Add(positionSprite);

                var usernameSprite = new Label();
                usernameSprite.Width = 390;
                usernameSprite.Height = 51;
                usernameSprite.FontSize = 24;
                usernameSprite.FontColor = Label.ConvertHexToDec("#244465");
                usernameSprite.Text = item.Username;
                usernameSprite.FontStyle = FontStyle.Bold;
                usernameSprite.Alignment = TextAnchor.UpperLeft;
                usernameSprite.Position = new Vector2(rowBackgroundSprite.Position.x + 45, rowBackgroundSprite.Position.y);
                Sprites.Add(usernameSprite);

                var scoreSprite = new Label();
                scoreSprite.Width = 100;
                scoreSprite.Height = 51;
                scoreSprite.FontSize = 24;
                scoreSprite.FontColor = Label.ConvertHexToDec("#244465");
                scoreSprite.Alignment = TextAnchor.LowerRight;
                scoreSprite.Text = string.Empty + item.Score;
                // The score box covers 768–868 px into the row and is right-aligned, so the number
                // ends just before the "pts." label, which starts at 918 - 48 = 870.
                scoreSprite.Position = new Vector2(rowBackgroundSprite.Position.x + rowBackgroundSprite.Width - 150, rowBackgroundSprite.Position.y);
                Sprites.Add(scoreSprite);

                var ptsSprite = new Label();
                ptsSprite.Width = 50;
                ptsSprite.Height = 51;
                ptsSprite.FontSize = 24;
                ptsSprite.FontColor = Label.ConvertHexToDec("#244465");
                ptsSprite.Alignment = TextAnchor.UpperLeft;
                ptsSprite.Position = new Vector2(rowBackgroundSprite.Position.x + rowBackgroundSprite.Width - 48, rowBackgroundSprite.Position.y);
                ptsSprite.Text = "pts.";
                Sprites.Add(ptsSprite);

                //Adiciona a row na lista local, ou remote
                if (isGlobal == false)
                {
                    _localScoreSprite.Add(rowBackgroundSprite);
                    _localScoreSprite.Add(positionSprite);
                    _localScoreSprite.Add(usernameSprite);
                    _localScoreSprite.Add(scoreSprite);
                    _localScoreSprite.Add(ptsSprite);
                }
                else if (isGlobal == GLOBALVALUE)
                {
                    _globalScoreSprite.Add(rowBackgroundSprite);
                    _globalScoreSprite.Add(positionSprite);
                    _globalScoreSprite.Add(usernameSprite);
                    _globalScoreSprite.Add(scoreSprite);
                    _globalScoreSprite.Add(ptsSprite);
                }
            }

            // Placeholder rows use the same 65 px step as real rows, so together they make a
            // column of ten rows.
            for (int i = scoreItens.Count + 1; i <= 10; i++)
            {
                SimpleSprite rowBackgroundSprite = new SimpleSprite();
                rowBackgroundSprite.CurrentTexture = RowBackgroundImage;
                rowBackgroundSprite.Width = 918;
                rowBackgroundSprite.Height = 65;
                rowBackgroundSprite.Position = new Vector2(_globalButton.Position.x + _globalButton.Width + 5, _globalButton.Position.y + (i - 1) * rowBackgroundSprite.Height);
                Sprites.Add(rowBackgroundSprite);

                Label noScore = new Label();
                noScore.FontStyle = FontStyle.Bold;
                noScore.Alignment = TextAnchor.UpperLeft;
                noScore.Width = rowBackgroundSprite.Width;
                noScore.Height = rowBackgroundSprite.Height;
                noScore.Name = "_positionGlobalSprite" + i;
                noScore.FontSize = 24;
                noScore.FontColor = Label.ConvertHexToDec("#286194");
                noScore.Position = new Vector2(rowBackgroundSprite.Position.x + 10, rowBackgroundSprite.Position.y);
                noScore.Text = i.ToString();
                Sprites.Add(noScore);

                Label noScoreLabel = new Label();
                // Spans the row less 5 px and is right-aligned, so "---" sits near the row's right
                // edge while the number label holds the left.
                noScoreLabel.Width = rowBackgroundSprite.Width - 5;
                noScoreLabel.Height = rowBackgroundSprite.Height;
                noScoreLabel.FontSize = 24;
                noScoreLabel.FontColor = Label.ConvertHexToDec("#244465");
                noScoreLabel.Position = new Vector2(rowBackgroundSprite.Position.x, rowBackgroundSprite.Position.y);
                noScoreLabel.Text = "---";
                noScoreLabel.Alignment = TextAnchor.LowerRight;
                Sprites.Add(noScoreLabel);

                //Adiciona a row na lista local, ou remote
                if (isGlobal == false)
                {
                    _localScoreSprite.Add(rowBackgroundSprite);
                    _localScoreSprite.Add(noScore);
                    _localScoreSprite.Add(noScoreLabel);
                }
                else if (isGlobal == GLOBALVALUE)
                {
                    _globalScoreSprite.Add(rowBackgroundSprite);
                    _globalScoreSprite.Add(noScore);
                    _globalScoreSprite.Add(noScoreLabel);
                }

            }

            // Rows that arrive after a tab was chosen follow that tab.
            if (_showLocal) ShowLocalScore(); else ShowGlobalScore();
        }

        public void Update()
        {
            // Escape is checked every frame and is handled the same way as the close button.
            CheckBackButtonPressed();
        }

        private void CheckBackButtonPressed()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                closeButton_OnClick();
            }
        }

        public override void Draw()
        {
            // In Unity, GUI with a lower depth is drawn on top, so this screen is drawn over GUI
            // with a higher depth.
            GUI.depth = -10;
            base.Draw();
        }

        #region Métodos auxiliares
        private void CheckImages()
        {
            //Todos os jogos devem ter headerImage.
            if (HeaderImage == null)
            {
                Debug.LogError("You MUST  add a header image to represent your game!");
                Debug.Break();
            }
        }
        #endregion

        #region Métodos de apoio
        private void ShowGlobalScore()
        {
            _globalButton.CurrentTexture = GlobalButtonImage[0];
            _localButton.CurrentTexture = LocalButtonImage[1];

            _localScoreSprite.ForEach(x => x.Visible = false);
            _globalScoreSprite.ForEach(x => x.Visible = true);
            _showLocal = false;
        }

        private void ShowLocalScore()
        {
            _globalButton.CurrentTexture = GlobalButtonImage[1];
            _localButton.CurrentTexture = LocalButtonImage[0];

            _localScoreSprite.ForEach(x => x.Visible = true);
            _globalScoreSprite.ForEach(x => x.Visible = false);
            _showLocal = true;
        }
        #endregion

        #region Local Score
        private void RetrieveLocalScore()
        {
            // The handler goes on the shared file service before LoadAsync, so the completion is
            // not lost.
            ManagerHelper.File.OnLoadFileCompleted += new LoadFileCompleted(File_OnLoadFileCompleted);
            ManagerHelper.File.LoadAsync(LOCALSCORE);
        }

        private void File_OnLoadFileCompleted(object sender, LoadFileArgs e)
        {
            // Completions for other files are ignored and leave the handler attached.
            if (e.FileName == LOCALSCORE)
            {
                // Detaching here keeps a later load of the same file name from building a second
                // set of rows.
                ManagerHelper.File.OnLoadFileCompleted -= File_OnLoadFileCompleted;
                int count = 1;
                string currentScore = string.Empty;

                _localItems.Clear();

                // With no file data, currentScore stays empty, no items are parsed, and the tab
                // shows ten placeholder rows.
                if (e.FileStream != null)
                {
                    MemoryStream stream = new MemoryStream(e.FileStream);
                    currentScore = ReadLocalScore(stream);
                }
                

                if (!string.IsNullOrEmpty(currentScore))
                {
                    FillLocalScoreData(currentScore);
                }

                // Numbering follows the descending score sort, so the highest score gets position
                // 1.
                foreach (ScoreItem item in _localItems)
                {
                    item.Position = count;
                    count++;
                }

                GenerateScoreItens(_localItems, false); //Gera as telas de score
            }
        }

        private void FillLocalScoreData(string currentScore)
        {
            // Entries are separated by ';' and empty segments are skipped, so "a,120;b,80;" gives
            // two entries with scores 120 and 80.
            var scores = currentScore.Split(';');

            foreach (var item in scores)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    ScoreItem scoreItem = ParseScoreData(item);
                    _localItems.Add(scoreItem);
                }
            }

            // Reassigns the field with a sorted copy; the numbering loop in
            // File_OnLoadFileCompleted reads this new list.
            _localItems = _localItems.OrderByDescending(n => n.Score).ToList();
        }

        private string ReadLocalScore(MemoryStream stream)
        {
            string currentScore = string.Empty;
            if (stream != null)
            {
                // Reads the whole stream from position 0, turns the bytes into UTF-8 text, then
                // decrypts it with the shared cryptography service.
                byte[] buffer = new byte[stream.Length];
                stream.Position = 0;
                stream.Read(buffer, 0, buffer.Length);

                currentScore = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            }
            else
            {
                Debug.Log("There is no score man...so sad");
            }

            currentScore = ManagerHelper.Cryptography.DecryptString(currentScore);

            return currentScore;
        }

        private ScoreItem ParseScoreData(string item)
        {
            // Only the second comma-separated field is read. A segment with no comma or a
            // non-numeric score makes int.Parse or the index throw. Username stays empty.
            ScoreItem scoreItem = new ScoreItem()
            {
                Score = int.Parse(item.Split(',')[1]),
                Username = string.Empty,
            };

            return scoreItem;
        }
        #endregion
    }
}
