/*
 * Shows the Delivery Dash panel at the top-right of the HUD safe zone: a five-digit score and a
 * "Targets Hit" line reading cleared over total. The constructor lays out the digits and the line
 * once. Each Update copies the challenge values from HUDUpdateInfo into them and then calls the
 * base update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Haiku.Engine;

namespace PelreZo.HUD
{
    class HUDChallengeDelivery : HUDPanel
    {
        //Colouring
        Color activeColor = Color.Gold;
        float activeAlpha = 1f;

        #region MemberVariables

        HUDGiantTextBig[] scoreDigits;

        HUDPanelLine targetsCleared;

        #endregion

        #region Constructor

        public HUDChallengeDelivery()
            : base()
        {
            Initialize();
        }
        #endregion

        #region Initialise

        private void Initialize()
        {
            Visible = true;
            this.title.Text = "Delivery Dash";
            this.titleIcon.Texture = HUDIcon.crateIcon;
            this.topSpace = 60;

            int scoreDigitCount = 5;

            this.scoreDigits = new HUDGiantTextBig[scoreDigitCount];
            for (int i = 0; i < this.scoreDigits.Length; i++)
            {
                this.scoreDigits[i] = new HUDGiantTextBig("0");
                this.scoreDigits[i].HAlign = HAlignment.Centered;
                // Digits sit 29 pixels apart starting at x = 20, so the five go at 20, 49, 78, 107
                // and 136 inside the 160-wide panel.
                this.scoreDigits[i].SetArea(new Rectangle(20 + (29 * i), 32, 0, 0));
                this.AddElement(this.scoreDigits[i]);
            }

            this.targetsCleared = new HUDPanelLine(new Rectangle(0, 0, 0, 0), null, "Targets Hit", "0", " / 00");
            lines.Add(this.targetsCleared); AddElement(this.targetsCleared);
            
            this.HAlign = HAlignment.Right;
            this.VAlign = VAlignment.Top;
            this.SetWidth(160);
            // Placed at the safe zone's right and top edges, using the right and top alignment set
            // just above.
            this.SetPosition(HUDManager.Instance.SafeZone.Right, HUDManager.Instance.SafeZone.Top);
        }

        #endregion

        #region Update/Draw

        public override void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            // A zero or negative score shows 00000 with the first four digits in the inactive
            // style and only the last one in the active gold style; positive scores go through
            // IntegerToDigits.
            if (updateInfo.challengeScore <= 0)
            {
                for (int i = 0; i < this.scoreDigits.Length - 1; i++)
                {
                    this.scoreDigits[i].Text = "0";
                    this.scoreDigits[i].Alpha = inactiveAlpha;
                    this.scoreDigits[i].Color = inactiveColor;
                }
                this.scoreDigits[scoreDigits.Length - 1].Text = "0";
                this.scoreDigits[scoreDigits.Length - 1].Alpha = activeAlpha;
                this.scoreDigits[scoreDigits.Length - 1].Color = activeColor;
            }
            else
                IntegerToDigits(this.scoreDigits, (int)updateInfo.challengeScore, activeColor, activeAlpha);

            // IntStrings is indexed by the counts, so both the cleared and total counts must lie
            // within that table.
            this.targetsCleared.ValueMajor.Text = StringManager.Instance.IntStrings[updateInfo.challengeTargetsCleared];
            // The minor value is rebuilt inside its existing StringBuilder: cleared, then " / "
            // and the total appended, e.g. a total of 12 gives " / 12".
            this.targetsCleared.ValueMinor.TextBuilder.Remove(0, this.targetsCleared.ValueMinor.TextBuilder.Length);
            this.targetsCleared.ValueMinor.TextBuilder.Append(" / ");
            this.targetsCleared.ValueMinor.TextBuilder.Append(StringManager.Instance.IntStrings[updateInfo.challengeTargetsTotal]);
            // Recomputes the element's size, since its text was just changed through the builder.
            this.targetsCleared.ValueMinor.CalculateSize();

            base.Update(gameTime, updateInfo);
        }


        #endregion 
    }
}
