/*
 * A panel showing time remaining as large M:SS digits with a small tenths digit, and a Time
 * Elapsed line in M:SS.t form below. Update recolours everything each frame: steady neutral above
 * 60 seconds, pulsing neutral below, pulsing danger colour below 30. Fields such as title, lines,
 * dangerColor and the digit helpers come from the base panel, and base.Update runs last, once
 * every child's text and colour is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Haiku.Engine;

using PelreZo.HUD;

namespace PelreZo.HUD
{
    class HUDTimerRemainingElapsed : HUDPanel
    {
        #region Variables

        readonly Color neutralColor = new Color(90, 160, 230);

        HUDGiantTextBig[] minutesDigits;
        HUDGiantTextBig colon;
        HUDGiantTextBig[] secondsDigits;
        HUDGiantTextSmall dot;
        HUDGiantTextSmall millisecondsDigit;

        HUDPanelLine timeElapsed;

        Color activeColor = new Color(90, 160, 230);
        float activeAlpha = 1.0f;

        System.Text.StringBuilder secondsBuilder = new System.Text.StringBuilder(2);

        #endregion

        #region Initialization

        public HUDTimerRemainingElapsed()
        {
            Initialize();
        }

        private void Initialize()
        {
            Visible = true;
            title.Text = "Time Remaining";
            flipTitleAlignment = true;
            titleIcon.Texture = HUDIcon.clockIcon;

            topSpace = 60;

            int digits = 2;
            minutesDigits = new HUDGiantTextBig[digits];
            secondsDigits = new HUDGiantTextBig[digits];

            // Minutes are 20, 47
            for (int i = 0; i < digits; i++)
            {
                minutesDigits[i] = new HUDGiantTextBig("0");
                minutesDigits[i].HAlign = HUDBase.HAlignment.Centered;
                minutesDigits[i].SetArea(new Rectangle(20 + (27 * i), 32, 0, 0));
                AddElement(minutesDigits[i]);
            }

            // Colon is centered at 67
            colon = new HUDGiantTextBig(":");
            colon.HAlign = HUDBase.HAlignment.Centered;
            colon.SetArea(new Rectangle(67, 30, 0, 0));
            AddElement(colon);

            // Seconds are 89, 116
            for (int i = 0; i < digits; i++)
            {
                secondsDigits[i] = new HUDGiantTextBig("0");
                secondsDigits[i].HAlign = HUDBase.HAlignment.Centered;
                secondsDigits[i].SetArea(new Rectangle(89 + (27 * i), 32, 0, 0));
                AddElement(secondsDigits[i]);
            }

            // Dot is centered at 133
            dot = new HUDGiantTextSmall(".");
            dot.HAlign = HUDBase.HAlignment.Centered;
            dot.SetArea(new Rectangle(133, 62, 0, 0));
            AddElement(dot);

            // Milliseconds this stat is centered at 143
            millisecondsDigit = new HUDGiantTextSmall("0");
            millisecondsDigit.HAlign = HUDBase.HAlignment.Centered;
            millisecondsDigit.SetArea(new Rectangle(143, 62, 0, 0));
            AddElement(millisecondsDigit);

            // The line is also added to lines besides being an element.
            timeElapsed = new HUDPanelLine(new Rectangle(0, 0, 0, 0), null, "Time Elapsed", "0:00", ".0");

            lines.Add(timeElapsed);

            AddElement(timeElapsed);

            HAlign = HUDBase.HAlignment.Left;
            VAlign = HUDBase.VAlignment.Top;
            SetWidth(160);
            SetPosition(HUDManager.Instance.SafeZone.Left, HUDManager.Instance.SafeZone.Top);
        }
        #endregion

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            if (updateInfo.timeRemaining < 30.0f)
            {
                // Pulses alpha between 0.6 and 1.0 at 10 radians per second.
                activeAlpha = 0.8f + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 10.0f) * 0.2f;
                activeColor = dangerColor;
            }
            else if (updateInfo.timeRemaining < 60.0f)
            {
                activeAlpha = 0.8f + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 10.0f) * 0.2f;
                activeColor = neutralColor;
            }
            else
            {
                activeAlpha = 1.0f;
                activeColor = neutralColor;
            }

            // Minutes
            int minutes = (int)(updateInfo.timeRemaining / 60.0f);
            if (minutes <= 0)
            {
                // Colon
                colon.Alpha = inactiveAlpha;
                colon.Color = inactiveColor;

                minutes = 0;
            }
            else
            {
                // Colon
                colon.Alpha = activeAlpha;
                colon.Color = activeColor;
            }
            IntegerToDigits(minutesDigits, minutes, activeColor, activeAlpha);

            // Seconds
            int seconds = (int)(updateInfo.timeRemaining % 60.0f);

            // With minutes showing, pad single-digit seconds with a leading zero
            if (seconds < 10 && minutes > 0)
            {
                // The builder is cleared, filled with the seconds text, and a 0 put in front, so 5
                // becomes 05.
                secondsBuilder.Remove(0, secondsBuilder.Length);
                secondsBuilder.Append(StringManager.Instance.IntStrings[seconds]);
                secondsBuilder.Insert(0, "0");
                StringToDigits(secondsDigits, secondsBuilder.ToString(), activeColor, activeAlpha);
            }
            else
            {
                IntegerToDigits(secondsDigits, seconds, activeColor, activeAlpha);
            }

            // Dot
            dot.Alpha = activeAlpha;
            dot.Color = activeColor;

            // Milliseconds
            int subseconds = (int)((updateInfo.timeRemaining - (int)(updateInfo.timeRemaining)) * 10);
            millisecondsDigit.Text = StringManager.Instance.IntStrings[subseconds];
            millisecondsDigit.Alpha = activeAlpha;
            millisecondsDigit.Color = activeColor;

            // Time Elapsed
            minutes = (int)(updateInfo.timeElapsed / 60.0f);
            seconds = (int)(updateInfo.timeElapsed % 60.0f);
            subseconds = (int)((updateInfo.timeElapsed - (int)(updateInfo.timeElapsed)) * 10);

            // Major Value
            timeElapsed.ValueMajor.TextBuilder.Remove(0, timeElapsed.ValueMajor.TextBuilder.Length);
            timeElapsed.ValueMajor.TextBuilder.Append(StringManager.Instance.IntStrings[minutes]);
            timeElapsed.ValueMajor.TextBuilder.Append(":");
            // Minutes are always shown here, so seconds are always padded: 75.3 becomes 1:15 and
            // .3.
            if (seconds < 10)
            {
                timeElapsed.ValueMajor.TextBuilder.Append("0");
            }
            timeElapsed.ValueMajor.TextBuilder.Append(StringManager.Instance.IntStrings[seconds]);
            // Called only once the builder holds the full new text.
            timeElapsed.ValueMajor.CalculateSize();

            // Minor Value
            timeElapsed.ValueMinor.TextBuilder.Remove(0, timeElapsed.ValueMinor.TextBuilder.Length);
            timeElapsed.ValueMinor.TextBuilder.Append(".");
            timeElapsed.ValueMinor.TextBuilder.Append(StringManager.Instance.IntStrings[subseconds]);
            timeElapsed.ValueMinor.CalculateSize();

            base.Update(gameTime, updateInfo);
        }
    }
}
