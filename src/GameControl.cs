/*
 * Runs one penalty match as a per-frame state machine. Each Update first reads Escape, the screen
 * scale and the GameManager counters, then runs the handler for the current GameState. OnGUI draws
 * the pause button, the pause menu and the game-over dialogs in a 1280x800 layout scaled to the
 * screen. After a two-second camera wait, the match goes through the tutorial or a three-second
 * countdown, and Running then starts a Shoot chain that reschedules itself and speeds up with each
 * throw. Goals reported by GameManager hold play in GoalAnimation until the scoreboard animation
 * ends, and reaching GoalsToLoss leads through GameOver and WaitingForUp to the final GUI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Velvetra.Game.Engine.Unity.Plugin;
using Velvetra.Game.SuperPenaltyScore;
using Velvetra.Game.SuperPenaty.Unity.Assets.Scripts;
using Velvetra.Device.Engine;
using Velvetra.Device.Engine.Unity;

public class GameControl : MonoBehaviour
{
	public enum GameState
	{
		None, 
		Start,
		Tutorial,
		Running, 
		Pause, 
		Unpause,
		GameOver,
		GoalAnimation,
		WaitingForCamera,
		WaitingForUp
	}
	
	public GameObject CountDown;
	[HideInInspector]
	public GameState gameState = GameState.WaitingForCamera;

	/// <summary>
	/// Shared by WaitingForCamera (2 s) and StartGame (3 s); it is reset to 0 between them so the
	/// countdown starts from zero.
	/// </summary>
	private float _time = 0f;
	/// <summary>
	/// Seconds since the last pause or goal animation; Running waits for this to pass 1 before
	/// starting a new Shoot chain.
	/// </summary>
	private float _backTime = 0f;
	/// <summary>
	/// Allows exactly one Shoot call from Running; every later throw comes from Shoot rescheduling
	/// itself with Invoke, not from this flag.
	/// </summary>
	private bool _canShoot = false;
	private GameManager _gameManager;

	/// <summary>
	/// DelayTime shrinks by GrowTime after every throw and is clamped at MinValue; with the
	/// defaults the gaps go 9.8, 9.6, … and sit at 0.1 from about the 50th throw on.
	/// </summary>
	public float DelayTime = 10f, GrowTime = 0.2f, MinValue = 0.1f;
	/// <summary>
	/// CheckGameStates forces GameOver once GameManager.Goals reaches this count.
	/// </summary>
	public int GoalsToLoss = 3;
	/// <summary>
	/// Shoot treats index 0 as the regular throw and index 1 as the rarer one, so the list needs at
	/// least two entries.
	/// </summary>
	public List<PenaltyBall> ObjectsToThrow;
	public Animator _goalAnimation;
	private int  _auxGoal = 0, _auxCombo = 0;
	/// <summary>
	/// Indexed 0, 1 and 2 for the Ball, Chicken and Suitcase goal types in GoalAnimation.
	/// </summary>
	public List<Sprite> TypesOfGoalsChange;
	/// <summary>
	/// Slots 0 to 2 are filled for the first to third goal.
	/// </summary>
	public List<SpriteRenderer> SpritesToChangeOnAnimationGoal;
	private Sprite _goalSprite;
	public GameObject LoginManager;
	/// <summary>
	/// Label text for the pause-menu sound button, "ON" or "OFF", kept in step with the Sound
	/// preference.
	/// </summary>
	private string _sound;

	public Animator CameraAnimator;
	public AudioClip soundKick;
	public AudioClip soundGameRunning;
	public AudioClip soundGameOver;
	/// <summary>
	/// Same slot order as SpritesToChangeOnAnimationGoal; element 0 also anchors the pause button
	/// position in RunningGUI.
	/// </summary>
	public List<SpriteRenderer> SpritesToChangeGoal;
	public Texture2D ButtonPause;
	
	public ScoreBoard scoreBoard;
	public VelvetraAdsManager _scoreAD;
	private Torcida _torcida;

	/// <summary>
	/// Centre of the 1280x800 GUI layout, used to place the dialogs and buttons.
	/// </summary>
	float difX = 640, difY = 400;

	/// <summary>
	/// Rewritten on every RunningGUI pass to show whether the pointer is over the pause button.
	/// </summary>
	[HideInInspector] public bool mouseOnPause;

	/// <summary>
	/// Screen size divided by the 1280x800 layout size; for example, 1920x1080 gives 1.5 and 1.35.
	/// </summary>
	float _scaleX;
	float _scaleY;
	CustomCursor _cursor;

	public Texture2D BlackGround, BackGround, NewRecord;
	public GUISkin Skin;
	public GUIStyle PointGUIStyle;
	
	/// <summary>
	/// _newRecord chooses between the record dialogs; _alreadyGameOver keeps the game-over GUI
	/// drawn after the state drops to None.
	/// </summary>
	bool _newRecord, _alreadyGameOver;
	/// <summary>
	/// _justOneAnimation makes the goal setup run once per goal; _goalAnimationRunning records that
	/// the scoreboard animation has started so its end can be detected, and both GoalAnimation and
	/// GameOverControl use it.
	/// </summary>
	bool _justOneAnimation, _goalAnimationRunning;
	/// <summary>
	/// Once set, CheckGameStates stops forcing GameOver so WaitingForUp can take over.
	/// </summary>
	bool StopGameOver;
	/// <summary>
	/// Set when the camera enters its AnimationUp state; the 0.5 s count in TimeForGameOver starts
	/// only after the camera leaves that state.
	/// </summary>
	bool WaitForGameOver;
	float TimeForGameOver;

	bool _enableJustOnTime;
	bool _hasDefense;

	int auxBallMiss;

	GameObject _loginManager;
	/// <summary>
	/// Percent chance that the next throw uses ObjectsToThrow[1]; it grows by one with each regular
	/// throw and resets when the rare object is thrown.
	/// </summary>
	int _chickenChance;

	/// <summary>
	/// Set along with a new record so DrawDialog2 submits the score once, even though OnGUI runs
	/// several times per frame.
	/// </summary>
	bool _submitScore;
	/// <summary>
	/// State to return to on Unpause, saved when pausing from either the Escape key or the pause
	/// button.
	/// </summary>
	GameState _pausedState;

	private GameObject _tutorialElement;
	private GameObject _tutorialCamera;
	private GameObject _tutorialBall;
	private GameObject _tutorialCursor;

	private EvritroMonoBehaviour _evritroBehaviourManager;
	void Start () {
		_cursor = new CustomCursor();
		
		if(_evritroBehaviourManager == null)
		{
			_evritroBehaviourManager = (EvritroMonoBehaviour)FindObjectOfType(typeof(EvritroMonoBehaviour));
		}
		
		if(_loginManager == null)
		{
			// The login manager is created right away but hidden, so the game-over dialog can call
			// its login methods later.
			_loginManager = (GameObject) Instantiate(LoginManager);
			_loginManager.GetComponent<VelvetraLoginManager>().HideLogin();
		}
		
		CameraAnimator.SetTrigger("Down");
		AudioController.Instance.Play(soundGameRunning, AudioController.SoundType.Music);
		
		// Needs an object tagged PlaquesControl that carries Torcida; StartGame starts it when the
		// countdown ends.
		_torcida = GameObject.FindGameObjectWithTag("PlaquesControl").GetComponent<Torcida>();
		CalculateScale();

		// The sound preference is applied only when this object has an AudioSource, and it then
		// mutes or unmutes every AudioSource in the scene; with no saved preference nothing is
		// muted and the label shows ON.
		if(audio != null)
		{
			AudioSource[] audioList = FindObjectsOfType<AudioSource>();

			if(PlayerPrefs.HasKey("Sound"))
			{
				for (int i = 0; i < audioList.Length; i++) 
				{
					if(PlayerPrefs.GetString("Sound").Equals("ON"))
					{
						audioList[i].mute = false;
						_sound = "ON";
					}
					else
					{
						audioList[i].mute = true;
						_sound = "OFF";
					}
				}
			}
			else
			{
				_sound = "ON";
			}
		}

		if(!PlayerPrefs.HasKey("BestScore"))
		{
			PlayerPrefs.SetInt("BestScore", 0);
		}

		_gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager> ();

		// Needs _gameManager first, because it resets the GameManager counters.
		InitializeVariables ();

		_tutorialElement = GameObject.Find("Tutorial");
		_tutorialCamera = GameObject.Find("TutorialCamera");
		_tutorialBall = GameObject.Find("TutorialBall");
		_tutorialCursor = GameObject.Find("TutorialCursor");
		
		// The tutorial objects are looked up while they are still active, since GameObject.Find
		// skips inactive objects, and are then hidden until WaitingForCamera decides whether the
		// tutorial is needed.
		_tutorialCamera.SetActive(false);
		_tutorialElement.SetActive(false);
		_tutorialBall.SetActive(false);
		_tutorialCursor.SetActive(false);

		CountDown.SetActive(false);
		gameState = GameState.WaitingForCamera;
	}

	void CalculateScale()
	{
		_scaleX = Screen.width / 1280.0f;
		_scaleY = Screen.height / 800.0f;
	}
	// Update is called once per frame
	void Update () 
	{
		// These steps run in every state, including Pause and the game-over screen.
		_cursor.Update (new Vector2 (_scaleX, _scaleY ));
		CheckBackButtonPressed ();
		CalculateScale ();
		// CheckGameStates may change gameState, so the switch below runs the new state's handler
		// in the same frame.
		CheckGameStates ();
		UpdateMatchStatus ();
		
		switch (gameState) 
		{
		case GameState.None:			
			break;
		case GameState.Tutorial:
			TutorialController();
			break;
		case GameState.Start:
			StartGame();
			break;
		case GameState.Running:
			Running();		
			break;
		case GameState.Pause:
			Pause();		
			break;
		case GameState.Unpause:
			Unpause();		
			break;
		case GameState.GameOver:
			GameOver(); 
			break;
		case GameState.GoalAnimation:
			GoalAnimation();
			break;
		case GameState.WaitingForCamera:
			// Gives the camera two seconds; with the TutorialCompleted key stored the match goes
			// straight to the countdown, otherwise the tutorial shows the cursor hint when the
			// mouse is active and the other hint when it is not.
			_time += Time.deltaTime;
			
			if(_time >= 2)
			{
				// Reset so that StartGame's countdown counts from zero.
				_time = 0;

				if(PlayerPrefs.HasKey("TutorialCompleted"))
				{
					gameState = GameState.Start;
				}
				else
				{
					_tutorialCamera.SetActive(true);
					_tutorialBall.SetActive(true);
					
					if(_gameManager.IsMouseActive)
					{
						_tutorialCursor.SetActive(true);
					}
					else
					{
						_tutorialElement.SetActive(true);
					}	
					
					gameState = GameState.Tutorial;
				}
			}
			break;
		case GameState.WaitingForUp:
			WaitingForUp();
			break;
		default:
			break;
		}
	}

	private void TutorialController()
	{
	}

	private void UpdateMatchStatus()
	{
		if (!_enableJustOnTime) {
			_enableJustOnTime = true;

		}

		scoreBoard.UpdateScore (_gameManager.Defenses);
	}

	/// <summary>
	/// The goal check runs after the loss check, so on the frame the losing goal is reported the
	/// state becomes GoalAnimation. With GoalsToLoss 3, that frame fills the third slot and fires
	/// the Goal trigger; on the next frame the flag is cleared and GameOver is forced again, and
	/// GameOverControl then waits for that animation.
	/// </summary>
	private void CheckGameStates()
	{
		if (_gameManager != null) 
		{
			if (_gameManager.Goals >= GoalsToLoss && !StopGameOver)
			{				
				gameState = GameState.GameOver;
			}

			if(_gameManager.GoalAnimation)
			{
				_gameManager.GoalAnimation = false;
				gameState = GameState.GoalAnimation;
			}
		}
	}

	private void CheckBackButtonPressed()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape while paused resumes right away instead of going through the Unpause
			// state; either way the paused state comes back.
			if(gameState == GameState.Pause)
			{
				Unpause();
			}
			else
			{
				_pausedState = gameState;
				gameState = GameState.Pause;
			}
		}
	}

	/// <summary>
	/// Resets the counters that GameManager shares with other scripts and restores normal time
	/// scale.
	/// </summary>
	private void InitializeVariables()
	{
		_gameManager.LaunchedBall = 0;
		_gameManager.Defenses = 0;
		_gameManager.Goals = 0;
		_gameManager.BallMiss = 0;
		_alreadyGameOver = false;
		_newRecord = false;
		_time = 0;
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Runs on every frame of Start: it shows the countdown for three seconds, then allows the
	/// first shot, starts the crowd and switches to Running.
	/// </summary>
	private void StartGame()
	{
		_tutorialCamera.SetActive(false);
		_tutorialElement.SetActive(false);
		_tutorialCursor.SetActive(false);

		_time += Time.deltaTime;
		CountDown.SetActive(true);
		
		if(_time >= 3)
		{
			CountDown.SetActive(false);
			_canShoot = true;
			_torcida.PlayTorcida();
			gameState = GameState.Running;
		}
	}

	/// <summary>
	/// Waits one second after entering or resuming Running, then calls Shoot once; from then on
	/// Shoot keeps itself going through Invoke.
	/// </summary>
	private void Running()
	{
		_backTime += Time.deltaTime;
		
		if(_backTime >= 1 && _canShoot)
		{
			_canShoot = false;
			Shoot();
		}	
	}

	/// <summary>
	/// CancelInvoke drops the pending Shoot so no throw happens while paused, and resetting
	/// _backTime gives one second before the first throw after resuming. A time scale of 0.001
	/// slows scaled-time motion and timers to near stillness.
	/// </summary>
	private void Pause()
	{
		CancelInvoke ();
		_backTime = 0;
		Time.timeScale = 0.001f;
	}

	/// <summary>
	/// Runs on every frame of the GoalAnimation state. The first pass picks the sprite for the goal
	/// type and shows it in the slot that matches the goal count (goal 1 uses slot 0, up to goal 3;
	/// other counts change no slot), then fires the Goal trigger. Later passes wait until layer 0
	/// has entered and then left PlacarAnimation before returning to Running.
	/// </summary>
	private void GoalAnimation()
	{
		if(!_justOneAnimation)
		{
			_justOneAnimation = true;
			switch (_gameManager.TypeOfGoal) 
			{
			case GameManager.TypeOfGoals.Ball:
				_goalSprite = TypesOfGoalsChange[0];
				break;
			case GameManager.TypeOfGoals.Chicken:
				_goalSprite = TypesOfGoalsChange[1];
				break;
			case GameManager.TypeOfGoals.Suitcase:
				_goalSprite = TypesOfGoalsChange[2];
				break;
			default:
				break;
			}
			switch (_gameManager.Goals) 
			{
			case 1:
				SpritesToChangeOnAnimationGoal[0].sprite = _goalSprite;
				SpritesToChangeOnAnimationGoal[0].enabled = true;

				SpritesToChangeGoal[0].sprite = _goalSprite;
				SpritesToChangeGoal[0].enabled = true;
				break;
			case 2:
				SpritesToChangeOnAnimationGoal[1].sprite = _goalSprite;
				SpritesToChangeOnAnimationGoal[1].enabled = true;

				SpritesToChangeGoal[1].sprite = _goalSprite;
				SpritesToChangeGoal[1].enabled = true;
				break;
			case 3:
				SpritesToChangeOnAnimationGoal[2].sprite = _goalSprite;
				SpritesToChangeOnAnimationGoal[2].enabled = true;

				SpritesToChangeGoal[2].sprite = _goalSprite;
				SpritesToChangeGoal[2].enabled = true;
				break;
			default:
				break;
			}
			_goalAnimation.SetTrigger("Goal");
		}

		if(_goalAnimation.GetCurrentAnimatorStateInfo(0).IsName("PlacarAnimation"))
		{
			_goalAnimationRunning = true;
		}

		if(!_goalAnimation.GetCurrentAnimatorStateInfo(0).IsName("PlacarAnimation") && _goalAnimationRunning)
		{
			// The shot still pending from before the goal is dropped, as the new chain starts here.
			CancelInvoke ();
			_justOneAnimation = false;
			_canShoot = true;
			_backTime = 0;
			gameState = GameState.Running;
			_goalAnimationRunning = false;
		}
	}

	/// <summary>
	/// Setting _canShoot lets Running start a new Shoot chain after its one-second wait; DelayTime
	/// is not reset, so the pace picks up where it stopped.
	/// </summary>
	private void Unpause()
	{
		_canShoot = true;
		Time.timeScale = 1;
		gameState = _pausedState;
	}

	/// <summary>
	/// Acts only in Running, so an Invoke call that lands in any other state ends the chain. Each
	/// throw counts a launch, picks the object, spawns it at this transform turned 180 degrees
	/// about y, and schedules the next call after the shortened DelayTime.
	/// </summary>
	private void Shoot()
	{		
		if(gameState == GameState.Running)
		{
			_gameManager.LaunchedBall++;
			// chance is 0 to 99, and the rare object is thrown when chance is below
			// _chickenChance. After k regular throws in a row _chickenChance is k, so the next
			// throw is rare with probability k/100; at 0 it can never be rare.
			int chance = UnityEngine.Random.Range(0,100);
			int bIndex = UnityEngine.Random.Range(0, ObjectsToThrow.Count);
			if(chance >= _chickenChance)
			{
				_chickenChance++;
				bIndex = 0;
			} 
			else
			{
				_chickenChance = 0;
				bIndex = 1;
			}
			Instantiate (ObjectsToThrow [bIndex].gameObject, transform.position, Quaternion.Euler (0, 180f, 0));
			
			switch (bIndex) {
			case 0:
				// Only the regular throw plays the kick sound.
				AudioController.Instance.Play(soundKick, AudioController.SoundType.SoundEffect2D);
				break;
			case 1:
				break;
			default:
				break;
			}
			
			DelayTime -= GrowTime;
			DelayTime = Mathf.Max(DelayTime, MinValue);
			
			Invoke("Shoot", DelayTime);
		}
	}

	private void GameOver()
	{		
		GameOverControl();
	}

	void OnGUI()
	{
		// Scaling around the origin lets every rect below use 1280x800 layout coordinates.
		GUIUtility.ScaleAroundPivot(new Vector2 (_scaleX, _scaleY), Vector2.zero); 			
		
		GUI.skin = Skin;

		// Drawn from the flag rather than the state, because WaitingForUp leaves the state at
		// None.
		if(_alreadyGameOver)
		{
			GameOverGUI();
		}

		switch (gameState) 
		{
		case GameState.Running:						
			RunningGUI();
			break;
		case GameState.Pause:						
			GamePause();
			break;
		default:
			break;
		}
		_cursor.Draw ();
	}

	private void RunningGUI()
	{
		// The button is placed at the world position of the first goal sprite, read directly as
		// GUI coordinates, plus a fixed offset.
		Rect _rectPause = new Rect (SpritesToChangeGoal[0].transform.position.x + 15, SpritesToChangeGoal[0].transform.position.y + 80, 67, 67);

		// GUI space has its y axis flipped relative to Input.mousePosition, hence the
		// Screen.height subtraction, and is scaled to the screen, hence the division.
		if (_rectPause.Contains(new Vector2(Input.mousePosition.x / _scaleX, (Screen.height - Input.mousePosition.y) / _scaleY)))
		{
			mouseOnPause = true;
		}
		else
		{
			mouseOnPause = false;
		}

		if (GUI.Button (_rectPause, ButtonPause, new GUIStyle())) 
		{
			_pausedState = gameState;
			gameState = GameState.Pause;
		}
	}
	
	private void GamePause()
	{	
		GUI.DrawTexture (new Rect (0, 0, 1280, 800), BlackGround);

		if (GUI.Button (new Rect (difX - 357/2f, difY - 84, 357, 84), "DESPAUSAR")) {
			gameState = GameState.Unpause;
		}

		// Toggles all audio through AudioController and saves the choice; when no preference is
		// stored yet, the current label decides which way it goes. The button is always drawn, but
		// because of the && check a click changes nothing when this object has no AudioSource.
		if (GUI.Button (new Rect (difX - 357/2f, difY + 10, 357, 84), "SOM:   " + _sound) && audio != null)
		{
			if(PlayerPrefs.HasKey("Sound"))
			{
				if(PlayerPrefs.GetString("Sound").Equals("ON"))
				{				
					AudioController.Instance.MuteAll();
					_sound = "OFF";
				}
				else
				{
					AudioController.Instance.UnMuteAll();
					_sound = "ON";
				}
				PlayerPrefs.SetString("Sound", _sound);
			}
			else
			{
				if(_sound == "ON")
				{				
					AudioController.Instance.MuteAll();
					_sound = "OFF";
				}
				else
				{
					AudioController.Instance.UnMuteAll();
					_sound = "ON";
				}
				PlayerPrefs.SetString("Sound", _sound);
			}		
		}
		
		if (GUI.Button (new Rect (difX - 357/2f, difY + 84 + 20, 357, 84), "MENU")) 
		{
			Screen.showCursor = true;
			// The menu runs at normal speed, not at the pause's.
			Time.timeScale = 1;

			Application.LoadLevel ( "MenuScene" );
		}
	}

	private void GameOverGUI()
	{
		GUI.DrawTexture (new Rect (0, 0, 1280, 800), BlackGround);
		GUI.DrawTexture (new Rect (difX - 932/2, difY- 590/2, 932, 590), BackGround);

		// The dialog is chosen in this order: no record, promo build, signed-in user, then the
		// login prompt.
		if(!_newRecord) DrawDialog3();
		else if(_evritroBehaviourManager.PromoVersion) DrawDialogPromo();
		else if(ManagerHelper.VelvetraID.CurrentUser != null) DrawDialog2();
		else DrawDialog1();

		if (GUI.Button (new Rect(difX + 20, difY + 240, 357, 84), "JOGAR DE NOVO")) 
		{			
			// A FullScreen aspect reloads GameScene; any other aspect loads GameSceneFull.
			string sceneName = SwitchScreenResolution.GetAspect () == SwitchScreenResolution.Aspects.FullScreen ? "GameScene" : "GameSceneFull";
			Application.LoadLevel ( sceneName );
		}
	}

	void DrawDialog3()
	{
		GUI.Label (new Rect (0, 340, 1280, 140), _gameManager.Defenses.ToString(), GUI.skin.FindStyle("LabelGameScore"));
		GUI.Label (new Rect (0, difY - 100 , 1280, 60), "Total de Defesas", GUI.skin.FindStyle("LabelGameTotalDefesas"));
		
		// The ad banner is drawn centred below the score only when one exists.
		if(_scoreAD.AdBanner != null)
		{
			GUI.DrawTexture(new Rect( (difX - _scoreAD.AdBanner.width/2f), difY+120, _scoreAD.AdBanner.width, _scoreAD.AdBanner.height), _scoreAD.AdBanner);
		}
	}

	void DrawDialog2()
	{
		GUI.Label (new Rect (0, 340, 1280, 180), _gameManager.Defenses.ToString(), GUI.skin.FindStyle("LabelGameScoreHIGH"));
		GUI.Label (new Rect (0, difY  - 100 , 1280, 60), "Total de Defesas", GUI.skin.FindStyle("LabelGameTotalDefesas"));
		GUI.DrawTexture (new Rect (difX - 932/2, difY+140, 932, 72), NewRecord);
		
		// The greeting uses the first of Name, UserName and Email that is not null.
		GUI.Label (new Rect (difX - 932/2, difY+10, 932, 300), "Parabéns " + (Velvetra.Device.Engine.ManagerHelper.VelvetraID.CurrentUser.Name ?? Velvetra.Device.Engine.ManagerHelper.VelvetraID.CurrentUser.UserName ?? Velvetra.Device.Engine.ManagerHelper.VelvetraID.CurrentUser.Email) + "!", GUI.skin.FindStyle("LabelGameNewRecord"));
		GUI.Label (new Rect (difX - 932/2, difY+40, 932, 300), "Seu recorde foi enviado para o ranking mundial!", GUI.skin.FindStyle("Congratz"));
		
		if(_submitScore)
		{
			_submitScore = false;
			var scoreManager = new VelvetraScoreManager();

			scoreManager.SubmitScore(_gameManager.Defenses);
		}	
	}
	
	void DrawDialogPromo()
	{
		GUI.Label (new Rect (0, 340, 1280, 140), _gameManager.Defenses.ToString(), GUI.skin.FindStyle("LabelGameScore"));
		GUI.Label (new Rect (0, difY - 100 , 1280, 60), "Total de Defesas", GUI.skin.FindStyle("LabelGameTotalDefesas"));
		GUI.DrawTexture (new Rect (difX - 932/2, difY+160, 932, 72), NewRecord);

		GUI.Label (new Rect (0, difY+70, 1280, 60), "Parabéns! Esse é um novo recorde!", GUI.skin.FindStyle("LabelGameNewRecord"));
	}

	void DrawDialog1()
	{
		GUI.Label (new Rect (0, 340, 1280, 140), _gameManager.Defenses.ToString(), GUI.skin.FindStyle("LabelGameScore"));
		GUI.Label (new Rect (0, difY - 100 , 1280, 60), "Total de Defesas", GUI.skin.FindStyle("LabelGameTotalDefesas"));
		GUI.DrawTexture (new Rect (difX - 932/2, difY+160, 932, 72), NewRecord);
		
		GUI.Label (new Rect (0, difY+70, 1280, 60), "Parabéns! Envie seu recorde para o ranking", GUI.skin.FindStyle("LabelGameNewRecord"));
		
		if (GUI.Button (new Rect (difX - 300, difY + 140, 283, 96), String.Empty, GUI.skin.FindStyle("FacebookButton")))
		{
			if(_loginManager != null)
			{
				_loginManager.GetComponent<VelvetraLoginManager>().LoginWithFacebook();

				// Each click adds one more handler, so repeated clicks submit the score repeatedly
				// when a login fails. A login that succeeds leaves it to DrawDialog2.
				_loginManager.GetComponent<VelvetraLoginManager>().OnLoginCompleted += delegate(VelvetraLoginArgs e) {
					
					var scoreManager = new VelvetraScoreManager();
					
					if(!e.UserLogged) scoreManager.SubmitScore(_gameManager.Defenses);
				};
			}
		}
		else if(GUI.Button (new Rect (difX + 10, difY +150, 230, 80), "Ou por e-mail" , GUI.skin.FindStyle("LoginButton")))
		{
			_loginManager.GetComponent<VelvetraLoginManager>().LoginWithVelvetraID();
			_loginManager.GetComponent<VelvetraLoginManager>().OnLoginCompleted += delegate(VelvetraLoginArgs e) {

				var scoreManager = new VelvetraScoreManager();

				if(!e.UserLogged) scoreManager.SubmitScore(_gameManager.Defenses);

				// When the login ends with no user or with a message, a new hidden login manager
				// replaces _loginManager; the message is only logged.
				if(String.IsNullOrEmpty(e.Message))
				{
					if(!e.UserLogged)
					{
						_loginManager = (GameObject) Instantiate(LoginManager);
						_loginManager.GetComponent<VelvetraLoginManager>().HideLogin();
					}
				}
				else
				{
					_loginManager = (GameObject) Instantiate(LoginManager);
					_loginManager.GetComponent<VelvetraLoginManager>().HideLogin();
					Debug.Log(string.Format("alert user: {0}", e.Message));
				}
			};
		}
	}

	/// <summary>
	/// Runs on every frame of GameOver. The best score is updated on the first frame that sees a
	/// higher Defenses count, and later frames find the two equal, so the promo submission and the
	/// record flags happen once; for example, with a best of 12 and 15 defenses it stores 15 and
	/// sets _newRecord and _submitScore. It then waits for the last goal's scoreboard animation to
	/// start and end before raising the camera and moving to WaitingForUp.
	/// </summary>
	private void GameOverControl()
	{
		if(PlayerPrefs.HasKey("BestScore"))
		{
			int bestScore = PlayerPrefs.GetInt("BestScore");
			if(bestScore < _gameManager.Defenses)
			{				
				if(_evritroBehaviourManager.PromoVersion)
				{
					Debug.Log("Submit score");
					var scoreManager = new VelvetraScoreManager();
					
					scoreManager.SubmitScore(_gameManager.Defenses);
				}
				
				PlayerPrefs.SetInt("BestScore", _gameManager.Defenses);
				_submitScore = true;
				_newRecord = true;
			}
		}
		else
		{
			// With no stored best score, the score is saved without counting as a record.
			PlayerPrefs.SetInt("BestScore", _gameManager.Defenses);
		}

		if(_goalAnimation.GetCurrentAnimatorStateInfo(0).IsName("PlacarAnimation"))
		{
			_goalAnimationRunning = true;
		}
		
		if(!_goalAnimation.GetCurrentAnimatorStateInfo(0).IsName("PlacarAnimation") && _goalAnimationRunning)
		{
			StopGameOver = true;
			CameraAnimator.SetTrigger("Up");			
			gameState = GameState.WaitingForUp;
			_goalAnimationRunning = false;
		}
	}

	/// <summary>
	/// Waits for the camera animator to enter a state tagged AnimationUp and then leave it, plus
	/// 0.5 s of scaled time, before showing the game-over GUI, playing its music and moving to
	/// None, where Update runs no handler.
	/// </summary>
	private void WaitingForUp()
	{
		if(CameraAnimator.GetCurrentAnimatorStateInfo(0).IsTag("AnimationUp"))
		{
			WaitForGameOver = true;		
		}
			
		if(WaitForGameOver)
		{
			if(!CameraAnimator.GetCurrentAnimatorStateInfo(0).IsTag("AnimationUp") )
			{
				TimeForGameOver += Time.deltaTime;
				
				if(TimeForGameOver >= 0.5f)
				{
					WaitForGameOver = false;
					_alreadyGameOver = true;					
					AudioController.Instance.Play(soundGameOver, AudioController.SoundType.Music);
					gameState = GameState.None;
				}
			}
		}
	}
}
