using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelreZo.HUD
{
    /// <summary>
    /// HUD element that contains child elements; it updates and draws them, and passes on position
    /// changes so cached child positions follow the group.
    /// </summary>
    internal class HUDBaseGroup : HUDBase
    {
        private List<HUDBase> hudElements = new List<HUDBase>();

        public HUDBaseGroup()
        {
            Initialize();
        }

        // For chaining purposes
        private void Initialize()
        {
        }

        // We have to override this, because any HUD we use might be set to static information.
        // This would not automatically update the static coordinates of its child objects.
        public override Vector2 CalculateGlobalPosition()
        {
            // Recalculate the position of this element relative to its parent 
            // (maybe the parent just changed?)
            StaticGlobalPosition = base.CalculateGlobalPosition();
            // Then do it for all of its children... A moving group is asked for its position by
            // each child, so it only refreshes them while its own position is static.
            if (StaticPosition)
                foreach (HUDBase hudb in hudElements)
                    hudb.StaticGlobalPosition = hudb.CalculateGlobalPosition();

            return StaticGlobalPosition;
        }


        public override void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            foreach (HUDBase hudb in hudElements)
                hudb.Update(gameTime, updateInfo);

            base.Update(gameTime, updateInfo);
        }

        public override void Draw(GameTime gameTime)
        {
            // An invisible group skips its children's Draw completely.
            if (!Visible) return;

            foreach (HUDBase hudb in hudElements)
                hudb.Draw(gameTime);
            
            base.Draw(gameTime);
        }

        public void AddElement(HUDBase element)
        {
            // The parent is set before adding, which also works out the child's cached position
            // against this group.
            element.Parent = this;
            hudElements.Add(element);
        }

        public void RemoveElement(HUDBase element)
        {
            // The child's position is recalculated without a parent, falling back to its own rect
            // alone.
            element.Parent = null;
            hudElements.Remove(element);
        }

        public void RemoveAllElements()
        {
            foreach (HUDBase hud in hudElements)
                hud.Parent = null;

            hudElements.Clear();
        }
    }
}
