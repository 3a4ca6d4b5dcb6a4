/*
 * Holds one drawable image with its position, size, tint and flip mode, and draws it through
 * IMGUI. With no click subscriber, Draw paints the texture; with one, Draw paints it as a button
 * and raises the click when it is pressed. Textures come from Resources, or, when the path names a
 * web address, arrive later through ImageDownloader's callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Velvetra.Game.SuperPenaty.Unity.Assets.Scripts.Velvetra.BaseFramework;

namespace Velvetra.Game.Engine.Unity.Plugin.BaseFreamework
{
    public class SimpleSprite
    {

        #region events

        /// <summary>
        /// Adding any handler changes how Draw renders, from a plain texture to a clickable button.
        /// </summary>
        public event Click OnClick
        {
            add
            {
                _onClick += value;
            }
            remove
            {
                _onClick -= value;
            }
        }
        #endregion

        #region delegates

        public delegate void Click();

        #endregion

        #region Public Fields

        /// <summary>
        /// Flips are produced by drawing into a rectangle with a negative width or height.
        /// </summary>
        public enum RenderStyle
        {
            Normal,
            Flip_Vertical,
            Flip_Horizontal,

        }
        
        #endregion
    
        #region Private Variables

        private Click _onClick;
        private Texture _texture;
        private Vector2 _position;
        private Vector2 _scale;
        private float _rotation;
        private Color _color;
        private int _width;
        private int _height;
        /// <summary>
        /// Draw itself ignores this flag; GUIObject is the caller that skips hidden sprites.
        /// </summary>
        public bool _visible;
        private string _name = string.Empty;
    
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves the texture null and the size 0, so nothing visible is drawn until both are set.
        /// </summary>
        public SimpleSprite()
        {
            Textures = new List<Texture>();
            Position = new Vector2();
            _scale = new Vector2(1, 1);
            _rotation = 0.0f;
            Visible = true;
            _color = new Color(1f, 1f, 1f, 1f);
            RenderMode = RenderStyle.Normal;
        }
    
        public SimpleSprite(string path)
        {
            Debug.Log(path);
            RenderMode = RenderStyle.Normal;
            // Initialize also sets the position, scale, rotation, colour and visibility defaults
            // for this constructor.
            Initialize(path);
        }
    
        /// <summary>
        /// Textures[0] is the normal image and Textures[1] the pressed one, and Draw shows
        /// CurrentTexture. The paths are loaded as given, without the "Images/" prefix that
        /// Initialize adds. Width and Height are not taken from the textures and stay 0 until set.
        /// </summary>
        public SimpleSprite(string normalResource, string pressedResource)
        {
            RenderMode = RenderStyle.Normal;
            Textures = new List<Texture>();
            Textures.Add(Resources.Load(string.Empty + normalResource) as Texture);
            Textures.Add(Resources.Load(string.Empty + pressedResource) as Texture);
            CurrentTexture = Textures[0];
            Position = new Vector2();
            Visible = true;
            _scale = new Vector2(1, 1);
            _rotation = 0.0f;
            _color = new Color(1f, 1f, 1f, 1f);
            Alpha = 1.0f;
        }

        #endregion

        #region Public Variables

        public List<Texture> Textures { get; set; }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Hosts the download coroutine for web paths. The path constructor calls Initialize before
        /// this property can be set, so a web load started there passes null, and ImageDownloader
        /// then picks a host itself.
        /// </summary>
        public MonoBehaviour MonoBehaviour { get; set; }

        public RenderStyle RenderMode
        { get; set; }

        /// <summary>
        /// Sort key for GUIObject; lower values are drawn first and so lie underneath.
        /// </summary>
        public int ZIndex { get; set; }

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        /// <summary>
        /// The one texture Draw uses; the Textures list is not read when drawing.
        /// </summary>
        public Texture CurrentTexture
        {
            get
            {
                return _texture;
            }
            set
            {
                _texture = value;
            }
        }

        /// <summary>
        /// Width and Height are in GUI pixels before any ScreenManager scale. Initialize sets them
        /// from the texture when it loads a resource.
        /// </summary>
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        public Vector2 Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        public Vector2 Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }

        public float Rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                _rotation = value;
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }
    
        /// <summary>
        /// Shares storage with Color's alpha, so setting either one changes the other.
        /// </summary>
        public float Alpha
        {
            get
            {
                return _color.a;
            }
            set
            {
                _color.a = value;
            }
        }
    
        #endregion

        #region Public Methods

        public virtual void Update()
        {
        }
    
        public virtual void Draw()
        {
            // GUI.color tints every later GUI draw call, so it is put back to opaque white at the
            // end of this method.
            GUI.color = new Color(_color.r, _color.g, _color.b, Alpha);
            switch (RenderMode)
            {
                case RenderStyle.Normal:
                    if (_onClick == null)
                    {
                        GUI.DrawTexture(new Rect(_position.x, _position.y, Width, Height), _texture);
                    }
                    else
                    {
                        // An empty GUIStyle gives the button no background or border, so only the
                        // texture shows.
                        if (GUI.Button(new Rect(_position.x, _position.y, Width, Height), _texture, new GUIStyle()))
                        {
                            _onClick();
                        }
                    }
                    break;

                case RenderStyle.Flip_Vertical:
                    if (_onClick == null)
                    {
                        // The rectangle starts at the bottom edge with a negative height, so it
                        // covers the same area with the image upside down; y 100 and Height 50
                        // give y 150 and height -50, which spans 100 to 150.
                        GUI.DrawTexture(new Rect(_position.x, _position.y + Height, Width, -Height), _texture);
                    }
                    else
                    {
                        // Unlike the Normal case, no style is passed here, so the current GUI
                        // skin's button look applies.
                        if (GUI.Button(new Rect(_position.x, _position.y + Height, Width, -Height), _texture))
                        {
                            _onClick();
                        }
                    }
                    break;
                case RenderStyle.Flip_Horizontal:
                    if (_onClick == null)
                    {
                        // Same idea on the x axis: the rectangle starts at the right edge with a
                        // negative width, so the image is mirrored left to right.
                        GUI.DrawTexture(new Rect(_position.x + Width, _position.y, -Width, Height), _texture);
                    }
                    else
                    {
                        if (GUI.Button(new Rect(_position.x + Width, _position.y, -Width, Height), _texture))
                        {
                            _onClick();
                        }
                    }
                    break;

                // Reached only by a RenderStyle value outside the three named ones.
                default:
                    if (_onClick == null)
                    {
                        GUI.DrawTexture(new Rect(_position.x, _position.y, Width, Height), _texture);
                    }
                    else
                    {
                        if (GUI.Button(new Rect(_position.x, _position.y, Width, Height), _texture))
                        {
                            _onClick();
                        }
                    }
                    break;
            }

            GUI.color = new Color(1, 1, 1, 1f);
        }

        public void Draw(Vector2 rotacaoOrigem)
        {
            // Rotates the GUI matrix by Rotation degrees around the given point and rotates it
            // back after drawing, so later GUI drawing is not rotated.
            GUIUtility.RotateAroundPivot(_rotation, rotacaoOrigem);
            Draw();
            GUIUtility.RotateAroundPivot(-_rotation, rotacaoOrigem);
        }

        public void Draw(Rect rect)
        {
            // Draws into the given rectangle and ignores Position, size, RenderMode and any click
            // handler.
            GUI.color = _color;
            GUI.DrawTexture(rect, _texture);
            GUI.color = new Color(1f, 1f, 1f, 1f);
        }

        public void Initialize(string path)
        {
            Textures = new List<Texture>();
            Visible = true;
            // A path containing either text anywhere is downloaded; any other path is loaded from
            // the Resources folder "Images".
            if ((path.Contains("http")) || (path.Contains("www")))
            {
                // The download finishes later. The Textures list stays empty, and Width and Height
                // keep their current values.
                DownloadImageFromWeb(path);
            }
            else
            {
                _texture = Resources.Load("Images/" + path) as Texture;
                Textures.Add(_texture);
                if (_texture == null)
                {
                    Debug.LogError("Erro ao carregar Textura - Caminho: " + path);
                }

                // Sizes the sprite to the texture's own pixel size; after a failed load, logged
                // above, the size stays 0.
                if (_texture != null) RedefineTamanho();
            }
            // These resets run after the load, so calling Initialize again moves the sprite back
            // to (0,0).
            _position = new Vector2();
            _scale = new Vector2(1, 1);
            _rotation = 0.0f;
            _color = new Color(1f, 1f, 1f, 1f);
        }

        private void DownloadImageFromWeb(string path)
        {
            new ImageDownloader(MonoBehaviour) {OnDownloadImageCompleted = DownloadImageCompleted}.DownloadImage(path);
        }

        /// <summary>
        /// Runs when the download ends, possibly frames later; only the drawn texture changes, not
        /// the size or Textures.
        /// </summary>
        private void DownloadImageCompleted(Texture2D image)
        {
            Debug.Log("DownloadImage Completed");
            CurrentTexture = image;
        }

        public void ChangeResource(string path)
        {
            // Loads the path as given, without the "Images/" prefix, and leaves Width, Height and
            // Textures unchanged.
            _texture = Resources.Load(path) as Texture;
        }

        public bool CheckMouseHover(Vector2 mousePosition)
        {
            // Uses the stored Position and size with no scale or rotation applied, so
            // mousePosition must be in the same unscaled top-left-origin coordinates.
            return new Rect(Position.x, Position.y, Width, Height).Contains(mousePosition);
        }

        private void RedefineTamanho()
        {
            // Called only after a non-null load, so _texture is set here.
            _width = _texture.width;
            _height = _texture.height;
        }
    
        #endregion
    }

}
