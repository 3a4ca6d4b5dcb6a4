/*
 * Keeps one shared GUI scale: the ratio of the real screen size to a reference layout size,
 * 1280x800 by default. ApplyScale pushes this ratio into the IMGUI matrix, so layouts written in
 * reference coordinates fill the screen.
 */
using UnityEngine;

namespace Velvetra.Game.Engine.Unity.Plugin.BaseFreamework
{
    /// <summary>
    /// Manage the GUI Scale
    /// </summary>
    /// <remarks>
    /// Uses the Singleton model (http://en.wikipedia.org/wiki/Singleton_pattern)
    /// </remarks>
    public class ScreenManager
    {
        #region Public fields

        public static ScreenManager Instance = new ScreenManager();

        #endregion

        #region Private fields

        private float _scaleX;
        private float _scaleY;
        private Vector2 _scale;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ScreenManager()
        {
            ScreenWidth = 1280;
            ScreenHeight = 800;
            // Screen.width is an int and ScreenWidth a float, so this divides in float; a
            // 1920x1200 screen gives a scale of (1.5, 1.5). The screen size is read only here and
            // in RecalculateScale, so a later resize needs RecalculateScale.
            _scaleX = Screen.width / ScreenWidth;
            _scaleY = Screen.height / ScreenHeight;
            _scale = new Vector2(_scaleX, _scaleY);
        }
        #endregion

        #region Public Properties

        public float ScreenWidth { get; set; }
        public float ScreenHeight { get; set; }

        #endregion

        #region Public Methods

        public void RecalculateScale(float desiredWidth, float desiredHeight)
        {
            // The new reference size replaces the old one, and the scale is rebuilt from the
            // current screen size.
            ScreenWidth = desiredWidth;
            ScreenHeight = desiredHeight;
            _scaleX = Screen.width / desiredWidth;
            _scaleY = Screen.height / desiredHeight;
            _scale = new Vector2(_scaleX, _scaleY);
        }

        public void ApplyScale()
        {
            // Scales around the top-left corner, so reference point (0,0) stays at the screen's
            // origin.
            GUIUtility.ScaleAroundPivot(_scale, Vector2.zero);
        }

        #endregion
    }
}
