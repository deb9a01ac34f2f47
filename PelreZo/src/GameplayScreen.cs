/*
 * Runs one play session from load to exit. The constructor builds a World and picks a challenge
 * from its name. LoadContent loads the world, glider, camera, challenge, pilot and HUD, wires them
 * together and hands them to the shared manager singletons; UnloadContent clears those
 * registrations and unloads each object. Each active frame, Update reads the glider's pad for
 * camera and zoom, steps glider and collision twice at half the frame time, then feeds glider
 * state to the pilot, challenge, world and HUD. The challenge state and GamerManager's current
 * player decide whether play continues, passes to the next player through the pause screen, or
 * returns to the menus.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using Jitter.Dynamics;
using Jitter.Collision;
using Jitter.LinearMath;
using Jitter.Collision.Shapes;

using Haiku.Engine;

using PelreZo.HUD;
using PelreZo.Gameplay;

using Quaternion = Microsoft.Xna.Framework.Quaternion;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace PelreZo
{
    class GameplayScreen : GameScreen
    {
        /// <summary>
        /// Created on the first LoadContent only; content.Unload in UnloadContent releases
        /// everything loaded through it.
        /// </summary>
        ContentManager content;

        World world;
        /// <summary>
        /// Set once in the constructor from the challenge name; an unrecognised name falls back to
        /// FreeFlight.
        /// </summary>
        BaseChallenge challenge;
        Glider glider;
        Pilot pilot;

        string musicName;

        /// <summary>
        /// Captured in LoadContent before any player handover, so the return to the menus is owned
        /// by the player who started the session.
        /// </summary>
        PlayerIndex initialControllingPlayer;

        /// <summary>
        /// Chase camera that follows the glider; zoomCamera is built around it, and previousCamera
        /// remembers which camera to restore when a zoom ends.
        /// </summary>
        ChaseCamera camera;
        ZoomCamera zoomCamera;
        BaseCamera previousCamera;

        int gliderVariety;

        /// <summary>
        /// Right-stick axes for the glider's pad, clamped to [-1, 1] and rewritten every active
        /// frame before use.
        /// </summary>
        float camPitchOverride;
        float camYawOverride;
        /// <summary>
        /// Right trigger in [0, 1]; any value above 0.0001 keeps the zoom camera engaged.
        /// </summary>
        float rightTrigger;

        private HUDUpdateInfo hudUpdateInfo;

        string challengeName;

        /// <summary>
        /// One instance reused for pausing, player handover and restarting; it is always removed
        /// before AddScreen so it is never stacked twice.
        /// </summary>
        PauseMenuScreen pauseScreen;

        Random random = new Random();

        public GameplayScreen(String worldName, String weatherName, String challengeName, int gliderVariety, string musicName)
        {
            this.musicName = musicName;
            this.gliderVariety = gliderVariety;

            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.5);

            this.challengeName = challengeName;

            world = new World(worldName, weatherName, challengeName);

            // Each known name selects a challenge type and passes its numeric argument unchanged;
            // "Free Flight" and any other name both produce FreeFlight.
            if (challengeName == "Free Flight")
                challenge = new FreeFlight(ChallengeManager.Instance, challengeName, worldName);
            else if (challengeName == "Time Trial")
                challenge = new TimeTrial(ChallengeManager.Instance, challengeName, worldName, 300.0f);
            else if (challengeName == "Ring Rush")
                challenge = new RingRush(ChallengeManager.Instance, challengeName, worldName, 15f);
            else if (challengeName == "Delivery")
                challenge = new Delivery(ChallengeManager.Instance, challengeName, worldName, 240.0f);
            else if (challengeName == "Collector")
                challenge = new Collector(ChallengeManager.Instance, challengeName, worldName, 180.0f);
            else
                challenge = new FreeFlight(ChallengeManager.Instance, challengeName, worldName);

            pauseScreen = new PauseMenuScreen();
        }

        public override void LoadContent()
        {
            // Guarded so a repeated LoadContent reuses the same ContentManager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, PelreZo.ContentRootDirectory);

            world.LoadBaseContent(content);

            Matrix camStartTransform = world.GliderStartTransform;
            Vector3 camStartAngles = Vector3.Zero;
            Vector3 camStartScale;
            Quaternion camStartRotation;
            Vector3 camStartTranslation;
            // The start transform is split into scale, rotation and translation; the rotation
            // becomes yaw (Y), pitch (X) and roll (Z), which both the camera and the glider take
            // as start angles.
            camStartTransform.Decompose(out camStartScale, out camStartRotation, out camStartTranslation);

            Matrix camStartRotationMatrix = Matrix.CreateFromQuaternion(camStartRotation);
            MatrixHelper.ToYawPitchRoll(camStartRotationMatrix, out camStartAngles.Y, out camStartAngles.X, out camStartAngles.Z);

            // The camera starts at the glider start position with the fixed vector (0, 2, -6.5)
            // and the transform's up vector.
            camera = new ChaseCamera(camStartTransform.Translation, camStartAngles, camStartTransform.Up, new Vector3(0, 2, -6.5f), Vector3.Zero);
            CameraManager.Instance.CurrentCamera = camera;

            // The glider takes the X component of the start scale and is driven by the current
            // player controller, recorded as initialControllingPlayer at the same moment.
            glider = new Glider(camStartTransform.Translation, camStartAngles, camStartScale.X, GamerManager.Instance.CurrentPlayerController, gliderVariety);
            initialControllingPlayer = GamerManager.Instance.CurrentPlayerController;

            pilot = new Pilot();
            
            // Loading runs in stages: render, update, collision, particles. Camera and challenge
            // collision setup take glider.Body, so they come after glider.LoadCollisionContent.
            world.LoadRenderContent(content);
            glider.LoadRenderContent(content);
            challenge.LoadRenderContent(content);

            world.LoadUpdateContent(content);
            challenge.LoadContent(content);

            world.LoadCollisionContent(content);
            glider.LoadCollisionContent();
            camera.LoadCollisionContent(glider.Body);
            challenge.LoadCollisionContent(content, glider.Body, camera.Body);

            world.LoadParticlesContent(content);
            glider.LoadParticleContent(content);

            pilot.LoadContent(content);
            pilot.SetAvatar(glider.Player, GamerManager.Instance.CurrentPlayerSignedIn);

            camera.Reset();
            // Projection uses a 75° field of view, the viewport aspect ratio, a near plane of 1
            // and a far plane at the weather's visible distance, so anything beyond that distance
            // is clipped.
            camera.CalculateProjectionMatrix(MathHelper.ToRadians(75.0f), RenderManager.Instance.Graphics.GraphicsDevice.Viewport.AspectRatio, 1.0f, world.Weather.Environment.VisibleDistance);
            previousCamera = camera;

            // Built after the chase camera has its projection set, since the zoom camera wraps it.
            zoomCamera = new ZoomCamera(camera);

            // Shared HUD element content is loaded before challenge.LoadHUDContent.
            HUDBaseText.LoadContent(content);
            HUDIcon.LoadContent(content);
            HUDPanelBackground.LoadContent(content);
            HUDCompass.LoadContent(content);
            HUDPostGame.LoadContent(content);
            challenge.LoadHUDContent();

            hudUpdateInfo = new HUDUpdateInfo();
            
            // pass world to worldmanager
            WorldManager.Instance.World = world;
            // pass challenge to challenge manager
            ChallengeManager.Instance.CurrentChallenge = challenge;

            // Rendering submission happens only after the managers hold this world and challenge.
            WorldManager.Instance.SubmitWorldToRender();
            ChallengeManager.Instance.SubmitGameItemsToRender();

            glider.SubmitToRender();
            pilot.Submit();
            InstanceManager.Instance.SubmitToRender();

            // The glider's world size is the radius of the water's world bounding sphere.
            glider.WorldSize = world.Weather.Water.WorldBoundingSphere.Radius;

            // Removed again in UnloadContent so the handler does not outlive the screen.
            GamerManager.Instance.CurrentPlayerChanged += new CurrentPlayerChanged(Challenge_CurrentPlayerChanged);

            Haiku.Engine.SoundManager.Instance.PlayMusic(musicName);
            world.StartAmbientSounds(camera, glider);
            
            // Work around for having other stuff loading in the background (ie friend avatars) and clogging up the main thread
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // The mouse and glider.ScreenCentre are both set to the viewport centre using integer
            // division, e.g. 1280×720 gives (640, 360); Update repeats this on every PreGame
            // frame.
            Mouse.SetPosition(viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);
            glider.ScreenCentre = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);

            // Turned off for the whole session and turned back on first thing in UnloadContent.
            HighscoreComponent.Instance.AllowGarbageCreation = false;

            // Collecting after loading and resetting elapsed time keeps the loading time from
            // reaching the first Update as one large frame delta.
            GC.Collect();
            ScreenManager.Game.ResetElapsedTime();
        }

        void Challenge_CurrentPlayerChanged(int newPlayer)
        {
            // Acts only when newPlayer is below NumberOfPlayers and both short-name dictionaries
            // contain the current challenge and world; any other change is ignored.
            if ((newPlayer < GamerManager.Instance.NumberOfPlayers) && 
                (ChallengeManager.Instance.ShortChallengeNameList.ContainsKey(challengeName)) && 
                (WorldManager.Instance.ShortWorldNameList.ContainsKey(world.WorldName)))
            {
                glider.Player = GamerManager.Instance.CurrentPlayerController;
                // The highscore key is the short challenge name followed by the short world name,
                // looked up for newPlayer.
                challenge.SetPlayerScore(HighscoreComponent.Instance.GetPlayerScore(ChallengeManager.Instance.ShortChallengeNameList[challengeName] + WorldManager.Instance.ShortWorldNameList[world.WorldName], newPlayer));

                // ControllingPlayer moves with the glider, so HandleInput and the pause screen
                // follow the new player.
                ControllingPlayer = glider.Player;
                pilot.SetAvatar(glider.Player, GamerManager.Instance.CurrentPlayerSignedIn);
                pilot.Submit();
            }
        }

        public override void UnloadContent()
        {
            HighscoreComponent.Instance.AllowGarbageCreation = true;

            // Each manager drops its reference to an object before that object is unloaded and
            // nulled.
            WorldManager.Instance.ClearWorldFromRender();
            WorldManager.Instance.World = null;
            world.Unload();
            world = null;

            InstanceManager.Instance.ClearFromRender();
            InstanceManager.Instance.UnloadInstanceList();

            GamerManager.Instance.CurrentPlayerChanged -= Challenge_CurrentPlayerChanged;
            ChallengeManager.Instance.ClearGameItemsFromRender();
            challenge.Unload();
            challenge = null;

            glider.UnloadContent();
            glider = null;

            pilot.Remove();
            pilot.Unload();
            pilot = null;

            // The camera is unloaded but its field keeps the reference; content.Unload then frees
            // every asset loaded through this screen's ContentManager.
            camera.UnloadContent();

            content.Unload();

            SoundManager.Instance.StopMusic();

            GC.Collect();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Full simulation runs only when the screen is active, uncovered and not exiting;
            // otherwise only the weather is updated, from the current camera position.
            if (IsActive && (!coveredByOtherScreen) && (!IsExiting))
            {
                // Gather data from glider to update the camera
                Vector3 position = glider.Position;
                Vector3 forward = glider.Forward;
                Vector3 up = glider.Up;
            
                // Update camera based on direction player pushes the right stick

                bool camResetFront = false;
            
                // Read the right thumb-stick (camera control)
                camPitchOverride = InputManager.Instance.CurrentGamePadStates[(int)glider.Player].ThumbSticks.Right.Y;
                camYawOverride = InputManager.Instance.CurrentGamePadStates[(int)glider.Player].ThumbSticks.Right.X;
                camResetFront = InputManager.Instance.CurrentGamePadStates[(int)glider.Player].Buttons.LeftShoulder == ButtonState.Pressed;

                // Read the right trigger (zoom control)
                rightTrigger = InputManager.Instance.CurrentGamePadStates[(int)glider.Player].Triggers.Right;

                // Clamped to [0, 1] before the zoom threshold test and zoomCamera.Update use it.
                rightTrigger = MathHelper.Clamp(rightTrigger, 0.0f, 1.0f);
            
                // Clamp values
                camPitchOverride = MathHelper.Clamp(camPitchOverride, -1.0f, 1.0f);
                camYawOverride = MathHelper.Clamp(camYawOverride, -1.0f, 1.0f);

                // Scale to radians
                float pitch = MathHelper.ToRadians(camPitchOverride * -80.0f); // pitch / x
                float yaw = MathHelper.ToRadians(camYawOverride * -100f); // yaw / -y

                // Calculate camera rotation
                camera.Update(gameTime, position, forward, up, pitch, yaw, camResetFront);

                GetFocusPositionCallback zoomCallback = challenge.GetFocusPositionDelegate();
                // Zoom needs both a pulled trigger and a focus callback from the challenge.
                // previousCamera is saved only on the frame zoom begins, so later zoom frames do
                // not overwrite it with the zoom camera itself.
                if ((rightTrigger > 0.0001f) && (zoomCallback != null))
                {
                    zoomCamera.SetFocusPositionCallback(zoomCallback, camera.Forward, camera.Up);
                    if (CameraManager.Instance.CurrentCamera != zoomCamera)
                        previousCamera = CameraManager.Instance.CurrentCamera;
                    CameraManager.Instance.CurrentCamera = zoomCamera;

                    zoomCamera.Update(gameTime, rightTrigger);
                }
                else if (CameraManager.Instance.CurrentCamera == zoomCamera)
                {
                    zoomCamera.SetFocusPositionCallback(null, camera.Forward, camera.Up);
                    if (zoomCamera.FinishedZoomFromTarget)
                        CameraManager.Instance.CurrentCamera = previousCamera;
                    else
                    {
                        zoomCamera.Update(gameTime, rightTrigger);
                    }
                }
            
                // Update glider
                bool actionPressed = false;
                bool extraActionPressed = false;
            
                // Both values are captured before simulation: the crash flag for detecting a
                // false-to-true change, and the position the challenge receives as its previous
                // position.
                bool prevGliderCrashed = glider.Crashed;
                Vector3 prevPosition = glider.Position;

                // During PreGame nothing is simulated; the glider, camera, pilot and world are
                // held at their start state every frame.
                if (challenge.CurrentState == ChallengeState.PreGame)
                {
                    // reset things
                    glider.ReInitialize();

                    Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                    Mouse.SetPosition(viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);
                    glider.ScreenCentre = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);

                    // The chase position is set 6.5 units ahead along the glider's forward, and
                    // its right vector is forward × up.
                    camera.ChasePosition = glider.Position + (glider.Forward * 6.5f);
                    camera.ChaseForward = glider.Forward;
                    camera.ChaseUp = glider.Up;
                    camera.ChaseRight = Vector3.Cross(camera.ChaseForward, camera.ChaseUp);
                    camera.Reset();

                    pilot.Reset();

                    world.Reset();
                }
                else
                {
                    // Each frame runs as two sub-steps of half the elapsed time, e.g. 1/60 s gives
                    // two steps of about 0.00833 s. Each step runs glider update, then collision,
                    // then the post-collision update, in that order.
                    float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds / 2;
                    // double update
                    for (int i = 0; i < 2; ++i)
                    {
                        glider.Update(timeDelta);
                        CollisionManager.Instance.Update(timeDelta);
                        glider.PostCollisionUpdate(timeDelta);
                    }
                    // Crash notifications fire only on the frame the crash flag turns true, not on
                    // every frame the glider stays crashed.
                    if ((prevGliderCrashed == false) && (glider.Crashed == true))
                    {
                        challenge.OnGliderCrashed();
                        pilot.OnGliderCrashed(glider.Velocity);
                    }

                    // get glider input states
                    actionPressed = glider.ActionPressed;
                    extraActionPressed = glider.ExtraActionPressed;

                    if ((challenge.CurrentState == ChallengeState.Completed) || (challenge.CurrentState == ChallengeState.Failed))
                    {
                        // After a finish or failure in multiplayer, with later players still to
                        // go, the glider's presses are discarded and only new A or X presses from
                        // the next player's controller count.
                        if ((GamerManager.Instance.SinglePlayer == false) && (GamerManager.Instance.CurrentPlayer < GamerManager.Instance.NumberOfPlayers - 1))
                        {
                            actionPressed = false;
                            extraActionPressed = false;
                            if (InputManager.Instance.IsNewButtonPress(Buttons.A, GamerManager.Instance.NextPlayerController))
                            {
                                actionPressed = true;
                            }
                            if (InputManager.Instance.IsNewButtonPress(Buttons.X, GamerManager.Instance.NextPlayerController))
                            {
                                extraActionPressed = true;
                            }
                        }

                        // Once finished or failed, X also counts as the action press for the
                        // challenge.
                        if (extraActionPressed == true)
                        {
                            actionPressed = true;
                        }
                    }
                }

                // setup pilot
                Matrix pilotOffset = Matrix.CreateScale(1.75f) *
                    Matrix.CreateRotationY(MathHelper.Pi) *
                    Matrix.CreateTranslation(new Vector3(0.0f, 0.075f, 0.0f));
                // The pilot mesh is scaled by 1.75, turned 180° about Y and raised 0.075, then
                // rotated by the glider's yaw, pitch and roll and moved to the glider position.
                pilot.World = pilotOffset * Matrix.CreateFromYawPitchRoll(glider.Angles.Y, glider.Angles.X, glider.Angles.Z) *
                    Matrix.CreateTranslation(glider.Position);

                // target smoothing
                pilot.Update(gameTime, glider.NormalisedTargetAngles, glider.LeftHandPosition, glider.RightHandPosition, glider.AirSpeed);

                // Recorded before challenge.Update so a change of current player made during that
                // call can be detected below.
                int previousPlayerIndex = GamerManager.Instance.CurrentPlayer;
                // update challenge
                challenge.Update(ControllingPlayer, gameTime, glider.Velocity, glider.Transform, prevPosition, glider.Body, actionPressed);

                // When the challenge leaves CurrentPlayer at or past NumberOfPlayers, it is reset
                // to 0 and the session ends here. An X press restarts through the pause screen;
                // otherwise the menus are loaded.
                if (GamerManager.Instance.CurrentPlayer >= GamerManager.Instance.NumberOfPlayers)
                {
                    GamerManager.Instance.CurrentPlayer = 0;
                    if (extraActionPressed)
                    {
                        // Restart path: the pause screen is re-added and reset for the controlling
                        // player, and HUD scores are cleared. In trial mode an upsell screen is
                        // added, but only if none exists.
                        ScreenManager.RemoveScreen(pauseScreen);
                        hudUpdateInfo.ClearScores();
                        ScreenManager.AddScreen(pauseScreen, ControllingPlayer);
                        pauseScreen.DoResetScreen(ControllingPlayer);

                        if (UpsellScreen.Instance == null)
                        {
                            if (Guide.IsTrialMode == true)
                            {
                                UpsellScreen us = new UpsellScreen();
                                us.AllowContinue = true;
                                ScreenManager.AddScreen(us, null);
                            }
                        }
                    }
                    else
                    {
                        MenuScreen fromScreen = null;
                        // Free Flight returns to its level select and every other challenge to the
                        // event select. The menu background uses a world and a weather chosen by
                        // PseudoRandom.
                        if (ChallengeManager.Instance.CurrentChallenge.ChallengeName == "Free Flight")
                        {
                            fromScreen = new LevelSelectMenuScreen("Free Flight");
                        }
                        else
                        {
                            fromScreen = new EventSelectMenuScreen();
                        }

                        String[] tipString = ChallengeManager.Instance.GetHintsAndTips(null);

                        LoadingScreen.Load(ScreenManager, true, tipString, initialControllingPlayer,
                        new BackgroundScreen(WorldManager.Instance.BackgroundWorldList[PseudoRandom.Next(WorldManager.Instance.BackgroundWorldList.Length)], 
                            WorldManager.Instance.WeatherList[PseudoRandom.Next(WorldManager.Instance.WeatherList.Length)], "Music_Menu1"),
                        new MainMenuScreen(),
                        fromScreen);
                        // The loading screen is queued before ExitScreen; the return skips the
                        // world and HUD updates for this frame.
                        ExitScreen();

                        if (UpsellScreen.Instance == null)
                        {
                            if (Guide.IsTrialMode == true)
                            {
                                UpsellScreen us = new UpsellScreen();
                                us.AllowContinue = true;
                                ScreenManager.AddScreen(us, null);
                            }
                        }
                        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                            return;
                    }
                    // The restart path returns without base.Update or the world and HUD updates.
                    return;
                }
                else if ((!GamerManager.Instance.SinglePlayer) && (previousPlayerIndex != GamerManager.Instance.CurrentPlayer))
                {
                    ScreenManager.RemoveScreen(pauseScreen);
                    ScreenManager.AddScreen(pauseScreen, ControllingPlayer);
                    pauseScreen.DoResetScreen(ControllingPlayer);
                    return;
                }

                // update world
                world.Update(gameTime, CameraManager.Instance.CurrentCamera.Position, glider);
                world.UpdateParticles(gameTime, CameraManager.Instance.CurrentCamera.Position, CameraManager.Instance.CurrentCamera.Frustum);

                glider.UpdateParticles(gameTime);

                // update the HUD
                UpdateHUD(gameTime);
            }
            else
            {
                // calculate environment values
                world.Weather.Update(gameTime, CameraManager.Instance.CurrentCamera.Position);
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        protected void UpdateHUD(GameTime gameTime)
        {
            // Glider readings are truncated to whole numbers, and both toggle flags are cleared
            // every frame.
            hudUpdateInfo.gliderSpeed = (int)glider.AirSpeed;
            hudUpdateInfo.gliderAltitudeSea = (int)glider.TrueAltitude;
            hudUpdateInfo.gliderAltitudeGround = (int)glider.AbsoluteAltitude;
            hudUpdateInfo.toggleFlightInfo = false;
            hudUpdateInfo.toggleTargetScores = false;

            float leftTrigger = InputManager.Instance.CurrentGamePadStates[(int)glider.Player].Triggers.Left;
            // Compass alpha follows the left trigger only above 0.001 and when preGamePauseTime is
            // not positive, e.g. a half pull gives 0.5; otherwise the compass is hidden.
            if ((leftTrigger > 0.001f) && (hudUpdateInfo.preGamePauseTime <= 0.0f))
                hudUpdateInfo.compassAlpha = leftTrigger;
            else
                hudUpdateInfo.compassAlpha = 0.0f;

            // The challenge fills the shared info first, then the world, and HUDManager reads the
            // combined result.
            challenge.UpdateHUDInfo(hudUpdateInfo, CameraManager.Instance.CurrentCamera, CameraManager.Instance.CurrentCamera.Projection, HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height);
            world.UpdateHUDInfo(hudUpdateInfo, CameraManager.Instance.CurrentCamera, CameraManager.Instance.CurrentCamera.Projection, HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height);

            HUDManager.Instance.Update(gameTime, hudUpdateInfo);
        }

        public override void HandleInput(InputManager input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            int playerIndex = (int)ControllingPlayer.Value;

            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // The game pauses if either the player presses the pause button, or if they
            // unplug the active gamepad. This requires us to keep track of whether a gamepad was
            // ever plugged in, because we don't want to pause on PC if they are playing with
            // a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                input.GamePadWasConnected[playerIndex];

            // The pause screen is removed first so it is never added twice, and it is not shown
            // while this screen is exiting.
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                if (!IsExiting)
                {
                    // Create and add the screen.
                    ScreenManager.RemoveScreen(pauseScreen);

                    pauseScreen.PrepareToShow();
                    ScreenManager.AddScreen(pauseScreen, ControllingPlayer);
                }
            }

            if (!IsExiting)
            {
                PlayerIndex hudPlayerIndex = PlayerIndex.One;
                // Back toggles the HUD only when the press came from the controlling player.
                if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out hudPlayerIndex))
                {
                    if (ControllingPlayer.Equals(hudPlayerIndex))
                        hudUpdateInfo.drawHUD = !hudUpdateInfo.drawHUD;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            WorldManager.Instance.Draw(gameTime);
            // The HUD is drawn after the world so it overlays it, and only while drawHUD is on.
            if (hudUpdateInfo.drawHUD)
                HUDManager.Instance.Draw(gameTime);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
    }
}
