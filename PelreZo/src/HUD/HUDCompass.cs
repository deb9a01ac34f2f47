/*
 * Draws a compass ring for up to MAX_TARGETS targets. Each available target shows either an arrow
 * on the ring's rim, turned to the angle from updateInfo, or a pulsing box at its screen position,
 * plus a distance label. Visibility and alpha come from updateInfo.compassAlpha or an AutoShow
 * fade timer, whichever is larger. The static LoadContent must run before any HUDCompass is built,
 * since Initialize hands those textures to its child graphics, which draw nothing for a null
 * texture.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelreZo.HUD
{
    class HUDCompass : HUDBaseGroup
    {
        #region Variables

        /// <summary>
        /// Textures are per target index, filled by LoadContent from assets numbered 1 to
        /// MAX_TARGETS.
        /// </summary>
        static Texture2D[] compassArrowTexture = new Texture2D[MAX_TARGETS];
        static Texture2D[] compassBoxTexture = new Texture2D[MAX_TARGETS];

        static Texture2D compassRingTexture;
        HUDBaseGraphic compassRing;

        Rectangle compassRect;

        /// <summary>
        /// Sizes every per-target array here and the loops in Initialize, LoadContent and Update.
        /// </summary>
        public const int MAX_TARGETS = 2;
        const int INDICATOR_SIZE = 64;

        HUDBaseGraphic[] compassArrows = new HUDBaseGraphic[MAX_TARGETS];
        HUDSmallText[] compassDistances = new HUDSmallText[MAX_TARGETS];

        HUDBaseGraphic[] compassBoxes = new HUDBaseGraphic[MAX_TARGETS];

        float[] compassAngles = new float[MAX_TARGETS];
        Vector2[] compassPositions = new Vector2[MAX_TARGETS];

        float autoShowFadeInDuration, autoShowDuration, autoShowFadeOutDuration;
        /// <summary>
        /// Counts down from the total AutoShow time; any value at or below zero means no auto show
        /// is running.
        /// </summary>
        float autoShowTimer = -1.0f;

        #endregion

        #region Initialization
        public HUDCompass()
            : base()
        {
            Initialize();
        }

        private void Initialize()
        {
            Visible = false;
            Alpha = 0.75f;

            // Compass Ring
            compassRing = new HUDBaseGraphic(compassRingTexture);
            compassRing.Visible = true;
            compassRing.Alpha = 0.1f;
            AddElement(compassRing);

            // Arrows
            for (int i = 0; i < MAX_TARGETS; i++)
            {
                HUDBaseGraphic arrow = new HUDBaseGraphic(compassArrowTexture[i]);
                compassArrows[i] = arrow;
                arrow.StaticPosition = false;
                arrow.Visible = true;
                arrow.Alpha = 0.75f;
                // 32 is half of INDICATOR_SIZE, the size indicators are laid out at.
                arrow.Origin = new Vector2(32.0f);
                AddElement(arrow);
            }

            // Distances
            for (int i = 0; i < MAX_TARGETS; i++)
            {
                HUDSmallText distance = new HUDSmallText("0000");
                compassDistances[i] = distance;
                distance.StaticPosition = false;
                distance.Visible = true;
                distance.Alpha = 1.0f;
                distance.VAlign = VAlignment.Centered;
                distance.HAlign = HAlignment.Centered;
                distance.Origin = new Vector2(32.0f);
                AddElement(distance);
            }

            // Boxes
            for (int i = 0; i < MAX_TARGETS; i++)
            {
                HUDBaseGraphic box = new HUDBaseGraphic(compassBoxTexture[i]);
                compassBoxes[i] = box;
                box.StaticPosition = false;
                box.Visible = true;
                box.Alpha = 0.33f;
                box.VAlign = VAlignment.Top;
                box.HAlign = HAlignment.Left;
                box.Origin = new Vector2(32.0f);
                AddElement(box);
            }

            VAlign = VAlignment.Centered;
            HAlign = HAlignment.Centered;
            Viewport viewport = HUDManager.Instance.Graphics.Viewport;
            // Viewports wider than 800 get a 512-pixel compass, narrower ones 350; either way the
            // area is placed at the viewport centre.
            if (viewport.Width > 800)
            {
                compassRect = new Rectangle(HUDManager.Instance.Graphics.Viewport.Width / 2, HUDManager.Instance.Graphics.Viewport.Height / 2, 512, 512);
            }
            else
            {
                compassRect = new Rectangle(HUDManager.Instance.Graphics.Viewport.Width / 2, HUDManager.Instance.Graphics.Viewport.Height / 2, 350, 350);
            }
            // SetArea runs only after every child exists, since it lays out the ring, arrows,
            // boxes and labels.
            SetArea(compassRect);
        }

        public static void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            compassRingTexture = content.Load<Texture2D>("textures/HUD/compass_ring");
            
            // Starts at 1 because the asset names are numbered from 1; each texture goes to slot i
            // - 1.
            for(int i=1; i<=MAX_TARGETS; i++)
            {
                compassArrowTexture[i - 1] = content.Load<Texture2D>("textures/HUD/compass_arrow" + i.ToString());
                compassBoxTexture[i - 1] = content.Load<Texture2D>("textures/HUD/compass_target" + i.ToString());
            }
        }
        #endregion

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            float compassAlpha;

            compassAlpha = updateInfo.compassAlpha;

            // The timer runs fade-in, hold, fade-out. Example: AutoShow(1, 2, 1) starts at 4; at
            // 3.5 alpha is 0.5, from 3 down to 1 it is 1, at 0.5 it is 0.5. The duration > 0
            // guards skip empty phases and avoid dividing by zero.
            if (autoShowTimer > 0.0f)
            {
                float alpha = 0.0f;

                autoShowTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                // A positive compassAlpha from updateInfo cancels the auto show outright.
                if (autoShowTimer < 0.0f || compassAlpha > 0.0f)
                {
                    autoShowTimer = -1.0f;
                }
                else if (autoShowTimer >= (autoShowDuration + autoShowFadeOutDuration) && autoShowFadeInDuration > 0.0f)
                {
                    float relative = autoShowTimer - (autoShowDuration + autoShowFadeOutDuration);
                    alpha = 1.0f - (relative / autoShowFadeInDuration);
                }
                else if (autoShowTimer <= autoShowFadeOutDuration && autoShowFadeOutDuration > 0.0f)
                {
                    alpha = autoShowTimer / autoShowFadeOutDuration;
                }
                else
                {
                    alpha = 1.0f;
                }
                compassAlpha = Math.Max(alpha, compassAlpha);
            }

            if (compassAlpha <= 0.0f)
            {
                Visible = false;
            }
            else
            {
                Visible = true;
                Alpha = compassAlpha;
            }

            // While hidden, the base update and all indicator layout are skipped.
            if (Visible == false) return;

            base.Update(gameTime, updateInfo);

            for (int i = 0; i < MAX_TARGETS; i++)
            {
                if (updateInfo.targetAvailable[i] == false)
                {
                    compassArrows[i].Visible = false;
                    compassBoxes[i].Visible = false;
                    compassDistances[i].Visible = false;
                }
                else
                {
                    compassDistances[i].Visible = true;
                    // The truncated distance indexes IntStrings, so it must lie within that table.
                    compassDistances[i].Text = Haiku.Engine.StringManager.Instance.IntStrings[(int)updateInfo.nearestTargetDistance[i]];

                    if (updateInfo.showNearestTargetInsideCompass[i])
                    {
                        // The label's alignment changes only on the frame a target switches from
                        // arrow to box, or back below, which the arrow's previous visibility tells
                        // apart.
                        if(compassArrows[i].Visible == true)
                        {
                            compassDistances[i].VAlign = VAlignment.Bottom;
                        }

                        compassArrows[i].Visible = false;
                        compassBoxes[i].Visible = true;
                        // Pulses between 0.6 and 1.0 at 10 radians per second.
                        compassBoxes[i].Alpha = 0.6f + 0.2f * (1.0f + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 10.0f));
                        compassPositions[i] = updateInfo.nearestTargetScreenPosition[i];
                    }
                    else
                    {
                        if (compassArrows[i].Visible == false)
                        {
                            compassDistances[i].VAlign = VAlignment.Centered;
                        }

                        compassBoxes[i].Visible = false;
                        compassArrows[i].Visible = true;
                        compassArrows[i].Alpha = 0.6f + 0.2f * (1.0f + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 10.0f));
                        compassAngles[i] = updateInfo.nearestTargetAngle[i];
                    }

                    // Lays out every target from compassRect, not only target i.
                    UpdateTargetIndicators(compassRect);
                }
            }
        }

        public override void SetArea(Rectangle area)
        {
            base.SetArea(area);

            // The ring is centred on the middle of the compass area, in the area's own
            // coordinates.
            compassRing.SetArea(new Rectangle(area.Width / 2, area.Height / 2, area.Width, area.Height));
            compassRing.VAlign = VAlignment.Centered;
            compassRing.HAlign = HAlignment.Centered;
             
            UpdateTargetIndicators(area);
        }

        public void AutoShow(float fadeInDuration, float showDuration, float fadeOutDuration)
        {
            autoShowFadeInDuration = fadeInDuration;
            autoShowDuration = showDuration;
            autoShowFadeOutDuration = fadeOutDuration;
            // Calling again restarts the full sequence; if all three durations are zero the timer
            // stays at zero and nothing shows.
            autoShowTimer = autoShowFadeInDuration + autoShowDuration + autoShowFadeOutDuration;
        }

        /// <summary>
        /// Angle 0 points up and grows clockwise: x from sine, y from cosine, with screen y
        /// subtracted. Example for a 512 area: the arrow sits 252 from the centre (512 - 8,
        /// halved), the label 216 (512 - 80, halved), inside it.
        /// </summary>
        void UpdateTargetIndicators(Rectangle area)
        {
            for (int i = 0; i < compassAngles.Length; i++)
            {
                if (compassArrows[i].Visible)
                {
                    float angle = compassAngles[i];

                    double x = Math.Sin(angle);
                    double y = Math.Cos(angle);

                    compassArrows[i].Rotation = angle;
                    compassArrows[i].SetArea(new Rectangle(area.Width / 2 + (int)(x * ((area.Width - (area.Width / 60)) / 2)),
                                                            area.Height / 2 - (int)(y * ((area.Height - (area.Height / 60)) / 2)),
                                                    INDICATOR_SIZE,
                                                    INDICATOR_SIZE));

                    compassDistances[i].SetArea(new Rectangle(area.Width / 2 + (int)(x * ((area.Width - 80) / 2)),
                                                                area.Height / 2 - (int)(y * ((area.Height - 80) / 2)),
                                            0,
                                            0));
                }
                else if (compassBoxes[i].Visible)
                {
                    // The target's position has the area's X and Y taken off and half its size
                    // added; the label sits 40 pixels below the box.
                    compassBoxes[i].SetArea(new Rectangle(area.Width / 2 + (int)(compassPositions[i].X) - area.X,
                                                            area.Height / 2 + (int)(compassPositions[i].Y) - area.Y,
                                                            INDICATOR_SIZE,
                                                            INDICATOR_SIZE));
                    compassDistances[i].SetArea(new Rectangle(area.Width / 2 + (int)(compassPositions[i].X) - area.X,
                                                            area.Height / 2 + (int)(compassPositions[i].Y) - area.Y + 40,
                                                            INDICATOR_SIZE,
                                                            INDICATOR_SIZE));
                }
            }
        }
    }
}
