/*
 * Shows a login panel drawn with Unity's immediate-mode GUI in a 1280 by 800 layout scaled to the
 * real screen, offering a Velvetra button first and then one button per provider from
 * ManagerHelper.VelvetraID. Start builds the sprites; every Update then eases the container toward
 * its open or closed height and restacks the buttons and header from it. The Velvetra path opens
 * the authentication URL in the browser and polls the auth manager each frame until
 * HandleOnEvritroAuthCompleted fires. The broker path runs a native login with the first provider,
 * then authenticates its access token with the Velvetra ID service. Closing slides the panel up,
 * raises OnLoginCompleted with _loginArgs and destroys the GameObject; cancelling raises the event
 * and destroys it at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Velvetra.Game.Engine.Unity.Plugin;
using Velvetra.Device.Engine;
using Velvetra.Device.Engine.Services;
using Velvetra.Device.Engine.Hardware;
using Velvetra.Game.Engine.Unity.Plugin.BaseFreamework;

public class VelvetraLoginManager : MonoBehaviour
{
    /// <summary>
    /// Inspector textures whose pixel sizes set the container, close button, header and Velvetra
    /// button sizes; Start reads them, so they must be assigned.
    /// </summary>
    public Texture2D Background;
    public Texture2D Container;
    public Texture2D EvritroAuthButton;
    public Texture2D CloseButton;
    public Texture2D LoginHeader;

    /// <summary>
    /// Everything in Sprites is updated each frame and drawn when visible; _brokers is kept apart
    /// so the login buttons can be hidden while a login is pending. _brokers[0] is always the
    /// Velvetra button, which the layout relies on.
    /// </summary>
    private List<SimpleSprite> Sprites;
    private List<SimpleSprite> _brokers;
    private List<VelvetraIDProvider> _providers;

    private EvritroAuthManager _evritroAuthManager;
    private SimpleSprite _background;
    private SimpleSprite _container;
    private SimpleSprite _closeButton;
    private SimpleSprite _header;
    private SimpleSprite _loadingBackground;
    private SimpleSprite _cancelLogin;
    private Label _loading;

    private VelvetraLoginArgs _loginArgs;
    private Rect _containerPosition;
    /// <summary>
    /// _hideLogin stops all drawing in OnGUI; _requestAuth marks a browser login in progress,
    /// turning polling on and the close button off; _closeMenu makes MoveContainer slide the panel
    /// out and finish.
    /// </summary>
    private bool _hideLogin;
    private bool _requestAuth;
    private bool _closeMenu;
    private float _dest;
    /// <summary>
    /// Target y of the container, recomputed every frame by MoveContainer.
    /// </summary>
    private float _scaleX;
    private float _scaleY;
    /// <summary>
    /// Set once a broker login starts, after which OnGUI no longer draws the buttons.
    /// </summary>
    private bool _facebookLoginRequest;

    /// <summary>
    /// Copied into the auth manager in Start, so later changes to this field do not reach it.
    /// </summary>
    public float PoolingTime = 2;

    #region UnityMethods

    private void Start()
    {
        Sprites = new List<SimpleSprite>();
        // Ratios of the real screen to the 1280 by 800 layout; a 1920 by 1200 screen gives 1.5 and
        // 1.5, which OnGUI applies so all positions here stay in layout units.
        _scaleX = Screen.width / 1280.0f;
        _scaleY = Screen.height / 800.0f;

        _loginArgs = new VelvetraLoginArgs();

        _evritroAuthManager = new EvritroAuthManager();

        _evritroAuthManager.OnEvritroAuthCompleted += HandleOnEvritroAuthCompleted;

        _evritroAuthManager.PoolingTime = PoolingTime;

        // Broker login always uses _providers[0], so that path needs at least one provider.
        _providers = ManagerHelper.VelvetraID.Providers;

        for (int i = 0; i < _providers.Count; i++)
        {
            Debug.Log("Imagem do botao: " + _providers[i].ButtonImageURL);
        }

        // Starts horizontally centred with its bottom at y 0, fully above the screen, so the first
        // frames slide it down into view.
        _containerPosition = new Rect(ScreenManager.Instance.ScreenWidth / 2 - Container.width / 2, -Container.height, Container.width, Container.height);

        InstantiateSprites();
    }


    private void InstantiateSprites()
    {
        _brokers = new List<SimpleSprite>();

        _background = new SimpleSprite();
        _background.CurrentTexture = Background;
        _background.Width = (int)ScreenManager.Instance.ScreenWidth;
        _background.Height = (int)ScreenManager.Instance.ScreenHeight;
        Sprites.Add(_background);

        _container = new SimpleSprite();
        _container.CurrentTexture = Container;
        _container.Width = Container.width;
        _container.Height = Container.height;
        // Positions set here are provisional; UpdateSpritesPosition overwrites those of the
        // container, close button, buttons and header every frame.
        _container.Position = new Vector2(_containerPosition.x, _containerPosition.y);
        Sprites.Add(_container);

        _closeButton = new SimpleSprite();
        _closeButton.CurrentTexture = CloseButton;
        _closeButton.Width = CloseButton.width;
        _closeButton.Height = CloseButton.height;
        _closeButton.Position = new Vector2(_container.Position.x, _container.Position.y);
        _closeButton.OnClick += new SimpleSprite.Click(_closeButton_OnClick);
        Sprites.Add(_closeButton);

        _header = new SimpleSprite();
        _header.Position = new Vector2(_container.Position.x, _container.Position.y);
        _header.CurrentTexture = LoginHeader;
        _header.Width = LoginHeader.width;
        _header.Height = LoginHeader.height;
        Sprites.Add(_header);

        SimpleSprite velvetraBroker = new SimpleSprite();
        velvetraBroker.Position = new Vector2(_container.Position.x, _container.Position.y);
        velvetraBroker.CurrentTexture = EvritroAuthButton;
        velvetraBroker.Width = EvritroAuthButton.width;
        velvetraBroker.Height = EvritroAuthButton.height;
        velvetraBroker.OnClick += new SimpleSprite.Click(velvetraBroker_OnClick);

        // Inserir sempre velvetra broker na primeira posição da lista
        _brokers.Add(velvetraBroker);
        foreach (VelvetraIDProvider provider in _providers)
        {
            // Each provider button loads its image from the provider's URL and copies the Velvetra
            // button's size; all start at one position and are spread out by
            // UpdateSpritesPosition.
            SimpleSprite sprite = new SimpleSprite(provider.ButtonImageURL);
            sprite.MonoBehaviour = this;
            sprite.OnClick += new SimpleSprite.Click(sprite_OnClick);
            sprite.Width = velvetraBroker.Width;
            sprite.Height = velvetraBroker.Height;
            sprite.Position = new Vector2(velvetraBroker.Position.x, velvetraBroker.Position.y + velvetraBroker.Height);
            _brokers.Add(sprite);
        }

        // The overlay, cancel button and waiting label start hidden and are shown together when a
        // login starts; they use fixed layout coordinates, not the container's.
        _loadingBackground = new SimpleSprite("whitebackground");
        _loadingBackground.Width = 1280;
        _loadingBackground.Height = 800;
        _loadingBackground.Position = new Vector2(0, 0);
        _loadingBackground.Visible = false;
        Sprites.Add(_loadingBackground);

        _cancelLogin = new SimpleSprite("cancel_login");
        _cancelLogin.OnClick += new SimpleSprite.Click(_cancelLogin_OnClick);
        // Centred in the 1280-wide layout, with its top at 650 plus half its own height.
        _cancelLogin.Position = new Vector2(1280 / 2 - _cancelLogin.Width / 2, 650 + _cancelLogin.Height / 2f);
        _cancelLogin.Visible = false;
        Sprites.Add(_cancelLogin);

        _loading = new Label();
        _loading.Width = 1280;
        _loading.Height = 800;
        _loading.Text = "Aguardando autenticação";
        _loading.Alignment = TextAnchor.MiddleCenter;
        _loading.FontColor = UnityEngine.Color.black;
        _loading.FontSize = 30;
        _loading.FontStyle = FontStyle.Bold;
        _loading.Visible = false;
        Sprites.Add(_loading);
    }

    /// <summary>
    /// Unlike the close button, cancel works during any pending login and skips the slide-out: it
    /// reports not logged at once and destroys the panel, whose OnDestroy then unsubscribes the
    /// service handlers.
    /// </summary>
    private void _cancelLogin_OnClick()
    {
        _loginArgs.UserLogged = false;
        if (this._onLoginCompleted != null)
        {
            this._onLoginCompleted(_loginArgs);
        }
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Same as clicking the Velvetra button, but also clears _hideLogin so the overlay shows again
    /// after HideLogin.
    /// </summary>
    public void LoginWithVelvetraID()
    {
        _loadingBackground.Visible = true;
        _cancelLogin.Visible = true;
        _loading.Visible = true;
        _requestAuth = true;
        _hideLogin = false;
        Application.OpenURL(_evritroAuthManager.AuthenticationUrl);
    }

    public void LoginWithFacebook()
    {
        _loadingBackground.Visible = true;
        _cancelLogin.Visible = true;
        _loading.Visible = true;
        _hideLogin = false;
        // No _requestAuth here, so no polling runs and the close button keeps working; this flag
        // only hides the buttons.
        _facebookLoginRequest = true;
        // Removing before adding keeps at most one subscription when login is started repeatedly;
        // removing an absent handler does nothing.
        ManagerHelper.Hardware.OnLoginWithBrokerCompleted -= new LoginWithBrokerCompleted(Hardware_OnLoginWithBrokerCompleted);
        ManagerHelper.Hardware.OnLoginWithBrokerCompleted += new LoginWithBrokerCompleted(Hardware_OnLoginWithBrokerCompleted);
        ManagerHelper.Hardware.LoginWithBroker(_providers[0]);
    }

    #region EventHandles

    /// <summary>
    /// Every provider button runs the native login with _providers[0], whichever was clicked, and
    /// shows no overlay and sets no flags.
    /// </summary>
    void sprite_OnClick()
    {
        ManagerHelper.Hardware.OnLoginWithBrokerCompleted -= new LoginWithBrokerCompleted(Hardware_OnLoginWithBrokerCompleted);
        ManagerHelper.Hardware.OnLoginWithBrokerCompleted += new LoginWithBrokerCompleted(Hardware_OnLoginWithBrokerCompleted);
        ManagerHelper.Hardware.LoginWithBroker(_providers[0]);
    }

    /// <summary>
    /// Lets outside code feed a native login result into the same handler, which also removes its
    /// subscription.
    /// </summary>
    public void LoginWithBrokerCompleted(object sender, NativeLoginCompletedArgs e)
    {
        Hardware_OnLoginWithBrokerCompleted(sender, e);
    }

    /// <summary>
    /// Only a successful native login goes on to server authentication; otherwise nothing changes
    /// here and the overlay stays up. Either way this handler is removed, as it serves one login.
    /// </summary>
    void Hardware_OnLoginWithBrokerCompleted(object sender, NativeLoginCompletedArgs e)
    {
        ManagerHelper.Hardware.OnLoginWithBrokerCompleted -= new LoginWithBrokerCompleted(Hardware_OnLoginWithBrokerCompleted);
        if (e.LoginOK)
        {
            ManagerHelper.VelvetraID.OnAuthenticateEmailCompleted += new VelvetraIDManager.AuthenticateEmailCompleted(VelvetraID_OnAuthenticateEmailCompleted);
            
            ManagerHelper.VelvetraID.OnAuthenticateError += new VelvetraIDManager.AuthenticateError(VelvetraID_OnAuthenticateError);
            
            // The broker code passed is always Facebook, whatever provider produced the token.
            ManagerHelper.VelvetraID.AuthenticateBroker(e.AccessToken, (int)VelvetraIDIdentificationBroker.Facebook);
        }
    }

    /// <summary>
    /// Removes both handlers so neither fires for a later attempt; the panel's flags and overlay
    /// are left as they are.
    /// </summary>
    void VelvetraID_OnAuthenticateError(object sender, AuthenticateEmailResponseArgs e)
    {
        ManagerHelper.VelvetraID.OnAuthenticateEmailCompleted -= new VelvetraIDManager.AuthenticateEmailCompleted(VelvetraID_OnAuthenticateEmailCompleted);
        ManagerHelper.VelvetraID.OnAuthenticateError -= new VelvetraIDManager.AuthenticateError(VelvetraID_OnAuthenticateError);
        UnityEngine.Debug.Log("Login nao foi relaize por " + e.Message);
    }

    void VelvetraID_OnAuthenticateEmailCompleted(object sender, AuthenticateEmailResponseArgs e)
    {
        ManagerHelper.VelvetraID.OnAuthenticateEmailCompleted -= new VelvetraIDManager.AuthenticateEmailCompleted(VelvetraID_OnAuthenticateEmailCompleted);
        ManagerHelper.VelvetraID.OnAuthenticateError -= new VelvetraIDManager.AuthenticateError(VelvetraID_OnAuthenticateError);

        switch (e.IdReturnCode)
        {
            // Only OK sets _closeMenu, starting the slide-out that raises OnLoginCompleted; any
            // other code records the message and leaves the panel open.
            case (int)AuthenticationReturnCode.OK:
                _loginArgs.UserLogged = true;
                _closeMenu = true;
                break;
            default:
                _loginArgs.UserLogged = false;
                _loginArgs.Message = e.Message;
                UnityEngine.Debug.Log("Login nao foi realizado " + e.Message);
                break;
        }
    }

    void _closeButton_OnClick()
    {
        // Ignored during a browser login, while polling continues; cancel is the way out then.
        if (_requestAuth)
            return;

        _loginArgs.UserLogged = false;
        _closeMenu = true;
    }

    void velvetraBroker_OnClick()
    {
        _loadingBackground.Visible = true;
        _cancelLogin.Visible = true;
        _loading.Visible = true;
        _requestAuth = true;
        Application.OpenURL(_evritroAuthManager.AuthenticationUrl);
    }

    IEnumerator VelvetraIDAuthentication()
    {
        yield return _evritroAuthManager.AuthenticationUrl != null;
        Application.OpenURL(_evritroAuthManager.AuthenticationUrl);
    }

    /// <summary>
    /// Polling stops and all drawing is hidden either way; the panel then closes, raising
    /// OnLoginCompleted with the result, and is destroyed.
    /// </summary>
    void HandleOnEvritroAuthCompleted(bool success)
    {
        _requestAuth = false;
        _hideLogin = true;
        _loginArgs.UserLogged = success;
        _closeMenu = true;
    }

    /// <summary>
    /// However the panel goes (closed, cancelled or with its scene), the shared managers stop
    /// calling it.
    /// </summary>
    private void OnDestroy()
    {
        if (ManagerHelper.Hardware != null)
            ManagerHelper.Hardware.OnLoginWithBrokerCompleted -= new LoginWithBrokerCompleted(Hardware_OnLoginWithBrokerCompleted);
        ManagerHelper.VelvetraID.OnAuthenticateEmailCompleted -= new VelvetraIDManager.AuthenticateEmailCompleted(VelvetraID_OnAuthenticateEmailCompleted);
        ManagerHelper.VelvetraID.OnAuthenticateError -= new VelvetraIDManager.AuthenticateError(VelvetraID_OnAuthenticateError);
    }

    private void Update()
    {
        // ToList copies the visible sprites first, so the loop runs over that copy even if a
        // sprite's Update changes visibility or the list.
        Sprites
              .Where(x => x.Visible)
              .ToList()
              .ForEach(x => x.Update());

        MoveContainer();

        if (_requestAuth)
        {
            // Called every frame while a browser login is pending, until
            // HandleOnEvritroAuthCompleted clears _requestAuth.
            _evritroAuthManager.RequestAuth();
        }
    }

    /// <summary>
    /// Move o container e posiciona os sprites correspondentes
    /// </summary>
    void MoveContainer()
    {

        // Open target is 70 plus the header height plus one 5-pixel-spaced slot per button, minus
        // the container height: with a 100 header, three 80-high buttons and a 600 container it is
        // 70 + 100 + 255 - 600 = -175, so only the lower part shows.
        if (_closeMenu)
            _dest = -_containerPosition.height;
        else
            _dest = 70 + _header.Height + (_brokers.Count * (_brokers[0].Height + 5)) - _container.Height;

        // Each frame moves ten times deltaTime of the remaining gap, easing to a stop; at 60
        // frames per second that is about a sixth of the gap per frame.
        float speed = (_dest - this._containerPosition.y) / 0.1f * Time.deltaTime;

        _containerPosition = new Rect(this._containerPosition.x,
            this._containerPosition.y + speed,
            this._containerPosition.width,
            this._containerPosition.height);

        // Closing finishes once the step truncates to 0, under one pixel this frame; Unity
        // destroys the object at the end of the frame, so the layout below still runs.
        if ((int)speed == 0 && _closeMenu)
        {
            if (_onLoginCompleted != null)
                _onLoginCompleted(_loginArgs);

            _hideLogin = true;
            GameObject.Destroy(this.gameObject);
        }

        UpdateSpritesPosition();
    }

    /// <summary>
    /// Ajusta a posicao de todos os sprites de acordo com o sprite do contrainer
    /// </summary>
    void UpdateSpritesPosition()
    {
        _container.Position = new Vector2(_containerPosition.x, _containerPosition.y);
        // The close button is centred horizontally, with its centre 35 pixels above the
        // container's bottom.
        _closeButton.Position = new Vector2(_containerPosition.center.x - _closeButton.Width / 2,
            _containerPosition.y + (_containerPosition.height - 35) - (_closeButton.Height / 2));

        // Buttons stack upward: the first ends 10 pixels above the close button's top, and each
        // next one ends 5 pixels above the previous button's top.
        Vector2 lastBrokerPos = new Vector2(0, _closeButton.Position.y - 5);
        for (int i = 0; i < _brokers.Count; i++)
        {
            _brokers[i].Position = new Vector2(_containerPosition.center.x - _brokers[i].Width / 2, lastBrokerPos.y - _brokers[i].Height - 5);
            lastBrokerPos = _brokers[i].Position;
        }

        // The header sits one Velvetra-button height above the top button and is centred by the
        // header texture's width.
        _header.Position = new Vector2(_containerPosition.center.x - LoginHeader.width / 2, lastBrokerPos.y - _brokers[0].Height);
    }

    public void OnGUI()
    {
        // Lower depth draws over other GUI; the scale is set before the hide check, so it is
        // applied on every call.
        GUI.depth = -1;
        GUIUtility.ScaleAroundPivot(new Vector2(_scaleX, _scaleY), Vector2.zero);

        if (_hideLogin)

            return;

        Sprites.Where(x => x.Visible)
            .ToList()
            .ForEach(x => x.Draw());

        // While a login is pending the overlay is drawn but the buttons are not.
        if (_requestAuth)
        {
            return;
        }

        if (_facebookLoginRequest)
        {
            return;
        }

        _brokers.ForEach(x => x.Draw());
    }

    /// <summary>
    /// Hides all drawing without closing; the panel still updates, polls and can finish.
    /// </summary>
    internal void HideLogin()
    {
        _hideLogin = true;
    }
    #endregion

    #endregion
    public delegate void LoginCompleted(VelvetraLoginArgs args);
    /// <summary>
    /// Raised with the shared _loginArgs from cancel and from the end of the slide-out, each call
    /// guarded by a null check.
    /// </summary>
    private LoginCompleted _onLoginCompleted;
    public event LoginCompleted OnLoginCompleted
    {
        add { _onLoginCompleted += value; }
        remove { _onLoginCompleted -= value; }
    }
}
