/*
 * Shows the ring-race score as five large digits, plus a checkpoint line, in a panel anchored to
 * the top right of the HUD safe zone. Initialize builds the digit row and the line once. Update
 * then reads the challenge score and ring counts from HUDUpdateInfo every frame, showing a
 * placeholder zero until the score is positive.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Haiku.Engine;

namespace PelreZo.HUD
{
    internal class HUDChallengeRingRush : HUDPanel
    {
        private HUDGiantTextBig[] scoreDigits;
        private HUDPanelLine checkpointsCleared;

        private Color activeColor = Color.Gold;

        private float activeAlpha = 1.0f;

        public HUDChallengeRingRush()
            : base()
        {
            Initialize();
        }

        private void Initialize()
        {
            Visible = true;

            title.Text = "Ring Rush";
            titleIcon.Texture = HUDIcon.ringIcon;

            topSpace = 60;

            int digits = 5;

            scoreDigits = new HUDGiantTextBig[digits];

            for (int i = 0; i < scoreDigits.Length; ++i)
            {
                scoreDigits[i] = new HUDGiantTextBig("0");
                scoreDigits[i].HAlign = HAlignment.Centered;
                // Digits sit 29 pixels apart starting at x 20, so the fifth one is at 20 + 29 × 4
                // = 136, inside the 160-wide panel.
                scoreDigits[i].SetArea(new Rectangle(20 + (29 * i), 32, 0, 0));
                AddElement(scoreDigits[i]);
            }

            checkpointsCleared = new HUDPanelLine(new Rectangle(0, 0, 0, 0), null, "Checkpoints", "0", " / 00");
            lines.Add(checkpointsCleared);
            AddElement(checkpointsCleared);

            // Setup position
            HAlign = HAlignment.Right;
            VAlign = VAlignment.Top;
            SetWidth(160);
            SetPosition(HUDManager.Instance.SafeZone.Right, HUDManager.Instance.SafeZone.Top);

        }

        public override void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            // If challenge has not completed, just draw the group
            if (updateInfo.challengeScore <= 0)
            {
                for (int i = 0; i < scoreDigits.Length - 1; ++i)
                {
                    scoreDigits[i].Text = "0";
                    scoreDigits[i].Alpha = inactiveAlpha;
                    scoreDigits[i].Color = inactiveColor;
                }

                scoreDigits[scoreDigits.Length - 1].Text = "0";
                scoreDigits[scoreDigits.Length - 1].Alpha = activeAlpha;
                scoreDigits[scoreDigits.Length - 1].Color = activeColor;
            }
            // When done, animate the score!
            else
            {
                // Positive scores go to IntegerToDigits, which fills the digit elements using the
                // active colour and alpha.
                HUDBase.IntegerToDigits(scoreDigits, (int)updateInfo.challengeScore, activeColor, activeAlpha);
            }

            // The cleared count is looked up in the shared IntStrings table, indexed by the count
            // itself.
            checkpointsCleared.ValueMajor.Text = StringManager.Instance.IntStrings[updateInfo.challengeRingsCleared];
            
            // The minor text is rebuilt in place in its StringBuilder rather than assigned a new
            // string. CalculateSize then re-measures it so the layout follows the new width.
            checkpointsCleared.ValueMinor.TextBuilder.Remove(0, checkpointsCleared.ValueMinor.TextBuilder.Length);
            checkpointsCleared.ValueMinor.TextBuilder.Append(" / ");
            checkpointsCleared.ValueMinor.TextBuilder.Append(StringManager.Instance.IntStrings[updateInfo.challengeRingsTotal]);

            checkpointsCleared.ValueMinor.CalculateSize();

            base.Update(gameTime, updateInfo);
        }
    }
}
