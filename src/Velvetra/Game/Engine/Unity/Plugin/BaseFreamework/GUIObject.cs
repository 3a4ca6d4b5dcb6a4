/*
 * Hosts a list of SimpleSprites on a MonoBehaviour. Update forwards to the visible sprites, and
 * each GUI pass applies ScreenManager's shared scale and then draws the visible sprites in ZIndex
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Velvetra.Game.Engine.Unity.Plugin.BaseFreamework
{
    public class GUIObject : MonoBehaviour
    {
        #region Private Fields
        
        public List<SimpleSprite> Sprites;

        #endregion

        #region Constructors
       
        public GUIObject()
        {
            Sprites = new List<SimpleSprite>();
        }

        #endregion

        #region Unity-Generated Code
        
        public void Update()
        {
        
            Sprites.Where(x => x.Visible).ToList().ForEach(x => x.Update());
        }

        #endregion
 
        #region Methods
 
        public void OnGUI()
        {
            Draw();
        }
        
        public virtual void Draw()
        {
            //apply scale
            ScreenManager.Instance.ApplyScale();
    
            // OrderBy sorts ascending and is stable, so a higher ZIndex is drawn later and on top,
            // and sprites with equal ZIndex keep their list order.
            Sprites.Where(x => x.Visible).ToList().OrderBy(x => x.ZIndex).ToList().ForEach(x => x.Draw());
        }

        
        #endregion
    }
}
