/*
 * Holds HUD textures in static fields and arrays, all filled by LoadContent, and wraps
 * HUDBaseGraphic so an icon is just an element drawing one of them. LoadContent must run before
 * any code reads these fields; HUDTimerRemainingElapsed reads clockIcon while it is being built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelreZo.HUD
{
    class HUDIcon : HUDBaseGraphic
    {
        #region Variables
        public static Texture2D clockIcon;
        public static Texture2D crateIcon;
        public static Texture2D starIcon;
        public static Texture2D ringIcon;
        public static Texture2D altitudeIcon;
        public static Texture2D speedIcon;

        /// <summary>
        /// Fixed slot orders that callers index into: see the blocks in LoadContent.
        /// </summary>
        public static Texture2D[] buttonIcons;
        public static Texture2D[] medalIcons;
        public static Texture2D[] colourTextures;
        #endregion

        #region Initialization
        public HUDIcon()
            : base()
        {
            Initialize();
        }

        public HUDIcon(Texture2D tex)
            : base(tex)
        {
            Initialize();
        }

        /// <summary>
        /// Declares its own Initialize, hiding the base one of the same name; each constructor
        /// calls the one in its own class, and both are empty.
        /// </summary>
        protected void Initialize()
        {
        }

        public static void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            clockIcon = content.Load<Texture2D>("textures/HUD/clock");
            starIcon = content.Load<Texture2D>("textures/HUD/star");
            crateIcon = content.Load<Texture2D>("textures/HUD/crate");
            ringIcon = content.Load<Texture2D>("textures/HUD/ring");
            altitudeIcon = content.Load<Texture2D>("textures/HUD/altitude");
            speedIcon = content.Load<Texture2D>("textures/HUD/speed");

            // Slots: 0-1 bumpers, 2-5 A, B, X, Y, 6 back, 7 start, 8-11 d-pad up, down, left,
            // right, 12-13 sticks, 14-15 triggers.
            buttonIcons = new Texture2D[16];
            {
                buttonIcons[0] = content.Load<Texture2D>("textures/buttons/48/bumper_left");
                buttonIcons[1] = content.Load<Texture2D>("textures/buttons/48/bumper_right");
                buttonIcons[2] = content.Load<Texture2D>("textures/buttons/48/button_a");
                buttonIcons[3] = content.Load<Texture2D>("textures/buttons/48/button_b");
                buttonIcons[4] = content.Load<Texture2D>("textures/buttons/48/button_x");
                buttonIcons[5] = content.Load<Texture2D>("textures/buttons/48/button_y");
                buttonIcons[6] = content.Load<Texture2D>("textures/buttons/48/button_back");
                buttonIcons[7] = content.Load<Texture2D>("textures/buttons/48/button_start");
                buttonIcons[8] = content.Load<Texture2D>("textures/buttons/48/dpad_up");
                buttonIcons[9] = content.Load<Texture2D>("textures/buttons/48/dpad_down");
                buttonIcons[10] = content.Load<Texture2D>("textures/buttons/48/dpad_left");
                buttonIcons[11] = content.Load<Texture2D>("textures/buttons/48/dpad_right");
                buttonIcons[12] = content.Load<Texture2D>("textures/buttons/48/stick_left");
                buttonIcons[13] = content.Load<Texture2D>("textures/buttons/48/stick_right");
                buttonIcons[14] = content.Load<Texture2D>("textures/buttons/48/trigger_left");
                buttonIcons[15] = content.Load<Texture2D>("textures/buttons/48/trigger_right");
            }

            // Ascending slots: 0 none, then bronze, silver, gold, platinum at 4.
            medalIcons = new Texture2D[5];
            {
                medalIcons[0] = content.Load<Texture2D>("textures/HUD/medals_none");
                medalIcons[1] = content.Load<Texture2D>("textures/HUD/medals_bronze");
                medalIcons[2] = content.Load<Texture2D>("textures/HUD/medals_silver");
                medalIcons[3] = content.Load<Texture2D>("textures/HUD/medals_gold");
                medalIcons[4] = content.Load<Texture2D>("textures/HUD/medals_platinum");
            }

            // Slot 0 is black, slot 1 white.
            colourTextures = new Texture2D[2];
            {
                colourTextures[0] = content.Load<Texture2D>("textures/HUD/colour_black");
                colourTextures[1] = content.Load<Texture2D>("textures/HUD/colour_white");
            }
        }
        #endregion
    }
}
