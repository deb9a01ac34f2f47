/*
 * HUD panel showing the challenge score as five large digits and a multiplier line, anchored at
 * the top right of the HUD safe zone. Initialize lays out the digits and the line through
 * HUDPanel's sizing methods, and Update rewrites them from HUDUpdateInfo every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Haiku.Engine;

namespace PelreZo.HUD
{
    class HUDChallengeStars : HUDPanel
    {
        private HUDGiantTextBig[] scoreDigits;

        private HUDPanelLine starsMultiplier;

        /// <summary>
        /// Style for lit digits; greyed digits use the inherited inactiveColor and inactiveAlpha.
        /// </summary>
        private Color activeColor = Color.Gold;
        private float activeAlpha = 1;

        // constructor
        public HUDChallengeStars()
        {
            Initialize();
        }

        void Initialize()
        {
            Visible = true;
            title.Text = "Star Smash";
            titleIcon.Texture = HUDIcon.starIcon;
            topSpace = 60;
            SetWidth(168);

            int numberOfDigits = 5;

            scoreDigits = new HUDGiantTextBig[numberOfDigits];

            for (int i = 0; i < scoreDigits.Length; ++i)
            {
                scoreDigits[i] = new HUDGiantTextBig("0");
                scoreDigits[i].HAlign = HAlignment.Centered;
                // Digits sit 30 px apart from x = 24, so digit i is centred at 24 + 30·i, which
                // puts the last one at 144 inside the 168-wide panel.
                scoreDigits[i].SetArea(new Rectangle(24 + 30 * i, 32, 0, 0));
                AddElement(scoreDigits[i]);
            }

            starsMultiplier = new HUDPanelLine(new Rectangle(0, 0, 0, 0), null, "Multiplier", "100", " %");
            lines.Add(starsMultiplier);
            AddElement(starsMultiplier);

            HAlign = HAlignment.Right;
            VAlign = VAlignment.Top;

            // SetWidth runs again because the multiplier line was added after the first call; the
            // panel height is recomputed with that line included.
            SetWidth(168);
            SetPosition(HUDManager.Instance.SafeZone.Right, HUDManager.Instance.SafeZone.Top);

        }

        public override void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            // For a zero or negative score, the first four digits show a greyed "0" and only the
            // last shows a lit "0".
            if (updateInfo.challengeScore<=0)
            {
                for (int i = 0; i < scoreDigits.Length-1; ++i)
                {
                    scoreDigits[i].Text = "0";
                    scoreDigits[i].Alpha = inactiveAlpha;
                    scoreDigits[i].Color = inactiveColor;
                }
                scoreDigits[scoreDigits.Length - 1].Text = "0";
                scoreDigits[scoreDigits.Length - 1].Alpha = activeAlpha;
                scoreDigits[scoreDigits.Length - 1].Color = activeColor;
            }
            else
            {
                IntegerToDigits(scoreDigits, (int)updateInfo.challengeScore, activeColor, activeAlpha);
            }
            // The multiplier is shown as a rounded percentage, e.g. 1.25 becomes index 125 in
            // IntStrings, so the value times 100 must stay within that table.
            starsMultiplier.ValueMajor.Text = StringManager.Instance.IntStrings[(int)Math.Round(updateInfo.challengeStarsMultiplier*100)];

            base.Update(gameTime, updateInfo);
        }
    }
}
