/*
 * Runs a challenge against a countdown clock that later subclasses build on. Once HUD elements are
 * created, the pre-game countdown drains preGamePause until PreGame moves the state to InProgress.
 * InProgress then feeds banked bonus time into timeLimit, plays countdown cues and switches to
 * Failed when time runs out. Subclasses can set Completed first. On entering Failed or Completed,
 * the score is recorded and a medal cue plays. UpdateHUDInfo reads the same preGamePause and
 * message state to choose the "3, 2, 1, Fly!" text.
 */
using Haiku.Engine;
using PelreZo.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelreZo.Gameplay
{
	abstract class TimedChallenge : BaseChallenge
	{
		#region constructor and destructor and overrides

		//time the player has at the beginning of a race; so that there is some time to take
		//in the level before entering it
		private const float SINGLEPLAYER_PREGAME_PAUSE_DURATION = 2.5f;
		/// <summary>
		/// 3.125 / 0.625 gives five message slots against the single-player 2.5 / 0.625 = 4, so the
		/// extra first slot can show the player's name.
		/// </summary>
		private const float MULTIPLAYER_PREGAME_PAUSE_DURATION = 3.125f;

		//time to watch the final positioning and score after an event is completed (won or lost)
		private const float POSTGAME_PAUSE_DURATION = 5.0f;

		//time per "ready, set, go" message
		private const float TIME_PER_MESSAGE = 0.625f;

		//rate at which banked time is moved into the time limit
		private const float TIME_BANKED_PER_SECOND = 20.0f;


		private HUDTargetScores targetScores;
		protected HUDCompass compass;
		private HUDTimerRemainingElapsed timer;
		private HUDPreGame hudPreGame;
		private HUDValueAdded hudTimeAdded;

		/// <summary>
		/// Seconds left in the pre-game countdown. PreGame reduces it, UpdateHUDInfo reads it, and
		/// Reset restores it.
		/// </summary>
		private float preGamePause;

		public TimedChallenge(ChallengeManager challengeManager, string name, string worldName, float timeLimit)
			: base(challengeManager, name, worldName)
		{
			this.timeLimit = timeLimit;

			//initialize to "3, 2, 1, fly!"
			if (GamerManager.Instance.SinglePlayer)
			{
				preGamePause = SINGLEPLAYER_PREGAME_PAUSE_DURATION;
			}
			else
			{
				preGamePause = MULTIPLAYER_PREGAME_PAUSE_DURATION;
			}
		}


		/// <summary>
		/// hudPreGame is created here but only added to the HUD in OnEnterPreGame and removed in
		/// OnExitPreGame.
		/// </summary>
		public override void LoadHUDContent()
		{
			targetScores = new HUDTargetScores(
				HighscoreComponent.Instance.GetPlayerScore(ChallengeManager.Instance.ShortChallengeNameList[challengeName] + WorldManager.Instance.ShortWorldNameList[worldName],
					GamerManager.Instance.CurrentPlayer),
				GamerManager.Instance.CurrentPlayerController);

			timer = new HUDTimerRemainingElapsed();

			compass = new HUDCompass();

			hudPreGame = new HUDPreGame();

			// The popup is placed from timer.Rect, so timer has to be constructed before this
			// line.
			hudTimeAdded = new HUDValueAdded(timer.Rect.Right, timer.Rect.Top, HUDBase.HAlignment.Left, new Color(byte.Parse("90"), byte.Parse("160"), byte.Parse("230")));

			HUDManager.Instance.AddElement(targetScores);
			HUDManager.Instance.AddElement(compass);
			HUDManager.Instance.AddElement(timer);
			HUDManager.Instance.AddElement(hudTimeAdded);

			base.LoadHUDContent();
		}


		public override void Unload()
		{
			//stop all pregame cues
			for (int i = 0; i < preGameSounds.Length; ++i)
			{
				// Every countdown cue is stopped by name, so a sound started during PreGame does
				// not keep playing after unloading.
				SoundManager.Instance.StopCueNow(preGameSounds[i]);
			}

			targetScores.Unload();

			HUDManager.Instance.RemoveElement(targetScores);
			HUDManager.Instance.RemoveElement(hudTimeAdded);
			HUDManager.Instance.RemoveElement(timer);
			HUDManager.Instance.RemoveElement(compass);
			HUDManager.Instance.RemoveElement(hudPreGame);

			targetScores = null;
			compass = null;
			hudTimeAdded = null;
			timer = null;
			hudPreGame = null;

			base.Unload();
		}


		/// <summary>
		/// Reset is the point where timeAddedBank goes back to zero. OnExitInProgress leaves it
		/// untouched.
		/// </summary>
		public override void Reset()
		{
			if (GamerManager.Instance.SinglePlayer)
			{
				preGamePause = SINGLEPLAYER_PREGAME_PAUSE_DURATION;
			}
			else
			{
				preGamePause = MULTIPLAYER_PREGAME_PAUSE_DURATION;
			}

			previousMessageNumber = -1;

			timeAddedBank = 0.0f;

			base.Reset();
		}

		#endregion


		#region added time

		protected float timeLimit = 60.0f;
		/// <summary>
		/// Set to -1 so that whichever message index is computed first differs from it and plays
		/// its sound.
		/// </summary>
		private int previousMessageNumber = -1;
		/// <summary>
		/// Bonus seconds waiting to be moved into timeLimit a little at a time by InProgress.
		/// </summary>
		private float timeAddedBank = 0.0f;


		//add time to the time limit
		protected void AddTimeToBank(float time)
		{
			// The popup only appears for positive amounts and shows the time cut to a whole number
			// (2.9 shows as 2). Zero or negative values still change the bank.
			if (time > 0.0f)
			{
				hudTimeAdded.Show((int)time);
			}

			timeAddedBank += time;
		}


		protected float TimeAddedBank { get { return timeAddedBank; } }
		/// <summary>
		/// Can go negative once elapsedTime passes timeLimit. The banked time is not included here.
		/// </summary>
		protected float TimeRemaining { get { return timeLimit - elapsedTime; } }

		#endregion


		#region game state functions

		static float TIMEOUT_SOUND_DURATION = 0.2f;

		static readonly string[] preGameMessages = { "3", "2", "1", "Fly!" };
		static readonly string[] preGameSounds = { "Three", "Two", "One", "Fly" };
		static readonly string[] countDownSounds = { "CountOut1", "CountOut2", "CountOut3", "CountOut4", "CountOut5" };

		/// <summary>
		/// Each threshold also picks its cue: (int)5.15 - 1 = 4 plays "CountOut5", and (int)1.15 -
		/// 1 = 0 plays "CountOut1".
		/// </summary>
		static readonly float[] COUNTDOWN_TIMES = { 5.15f, 4.15f, 3.15f, 2.15f, 1.15f };


		protected override void OnEnterPreGame()
		{
			hudPreGame.ClearText();

			HUDManager.Instance.AddElement(hudPreGame);

			ShowFlyingHUD(true);

			hudTimeAdded.Clear();

			base.OnEnterPreGame();
		}


		protected override void PreGame(GameTime gameTime, Matrix gliderTransform, Jitter.Dynamics.RigidBody gliderBody)
		{
			//count down preGame messages; after finished, switch to inProgress
			preGamePause -= (float)gameTime.ElapsedGameTime.TotalSeconds;

			// The state changes on the first frame after the pause drops below zero. Base PreGame
			// is still called on that frame.
			if (preGamePause < 0.0f)
			{
				CurrentState = ChallengeState.InProgress;
			}

			base.PreGame(gameTime, gliderTransform, gliderBody);
		}


		protected override void OnExitPreGame()
		{
			HUDManager.Instance.RemoveElement(hudPreGame);

			base.OnExitPreGame();
		}

		protected override void InProgress(
			    GameTime gameTime,
				Vector3 gliderVelocity,
				Matrix gliderTransform,
				Vector3 previousGliderPosition,
				Jitter.Dynamics.RigidBody gliderBody,
				bool actionPressed)
		{
			//countdown to 0
			//when the timer reaches 0, switch to failed state

			//apply time bonus gradually
			if (timeAddedBank > 0.0f)
			{
				// Moves at most 20 seconds per real second. For example, a bank of 5 with a 0.1 s
				// frame adds 2 to timeLimit and leaves 3. A bank smaller than the frame's share is
				// moved in full.
				float adjustedTimeChange = TIME_BANKED_PER_SECOND * (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (timeAddedBank < adjustedTimeChange)
				{
					timeLimit += timeAddedBank;
					timeAddedBank = 0.0f;
				}
				else
				{
					timeLimit += adjustedTimeChange;
					timeAddedBank -= adjustedTimeChange;
				}
			}

			//sounds
			float previousTime = TimeRemaining + timeAddedBank;
			// A cue fires when a threshold lies between previousTime and previousTime plus the
			// frame time. That happens on one frame as the remaining time drops past it. Time
			// still in the bank counts as remaining.
			float timeNow = previousTime + (float)gameTime.ElapsedGameTime.TotalSeconds;
			if (previousTime <= TIMEOUT_SOUND_DURATION)
			{
				if (timeNow > TIMEOUT_SOUND_DURATION)
				{
					SoundManager.Instance.PlayCue("TimeOut");
				}
			}
			else if (previousTime <= COUNTDOWN_TIMES[0])
			{
				for (int i = 0; i < COUNTDOWN_TIMES.Length; ++i)
				{
					if (previousTime <= COUNTDOWN_TIMES[i] && timeNow > COUNTDOWN_TIMES[i])
					{
						// The cue array is indexed from the whole seconds of the threshold, so
						// COUNTDOWN_TIMES and countDownSounds must stay in step.
						SoundManager.Instance.PlayCue(countDownSounds[(int)COUNTDOWN_TIMES[i] - 1]);
					}
				}
			}

			// The state check keeps the timeout from overwriting a state set earlier in the frame,
			// such as Completed. Because previousTime includes the bank, pending bonus time delays
			// failure.
			if (previousTime <= 0.0f && CurrentState == ChallengeState.InProgress)
			{
				CurrentState = ChallengeState.Failed;
			}

			base.InProgress(
				gameTime,
				gliderVelocity,
				gliderTransform,
				previousGliderPosition,
				gliderBody,
				actionPressed);
		}


		protected override void OnExitInProgress()
		{
			//final time bonus
			if (timeAddedBank > 0.0f)
			{
				// Any bonus not yet moved is added all at once, so TimeRemaining is final when
				// OnEnterFailed or OnEnterCompleted run.
				timeLimit += timeAddedBank;
			}

			base.OnExitInProgress();
		}


		protected override void OnEnterFailed()
		{
			ShowFlyingHUD(false);

			Highscore timeTrialScore = HighscoreComponent.Instance.GetPlayerScore(ChallengeManager.Instance.ShortChallengeNameList[challengeName] + WorldManager.Instance.ShortWorldNameList[worldName],
				GamerManager.Instance.CurrentPlayer);

			updateInfo.previousScore = timeTrialScore.Score;
			updateInfo.challengeScore = challengeScore;
			updateInfo.bonusScore = 0;

			// The medal is judged on the raw score with no time bonus. Medal values 3 to 0 map to
			// the cues below, and any other value plays nothing.
			int medal = HighscoreComponent.Instance.GetCurrentMedal(timeTrialScore.EventName, challengeScore);
			//play medal sound
			if (medal == 3)
			{
				SoundManager.Instance.PlayCue("Platinum");
			}
			else if (medal == 2)
			{
				SoundManager.Instance.PlayCue("Gold");
			}
			else if (medal == 1)
			{
				SoundManager.Instance.PlayCue("Silver");
			}
			else if (medal == 0)
			{
				SoundManager.Instance.PlayCue("Bronze");
			}

			//only save a time trial score if its greater than 0
			if (challengeScore > 0)
			{
				HighscoreComponent.Instance.SetNewScore(
					GamerManager.Instance.CurrentPlayer,
					challengeScore,
					ChallengeManager.Instance.ShortChallengeNameList[challengeName] + WorldManager.Instance.ShortWorldNameList[worldName]);
			}

			base.OnEnterFailed();
		}


		protected override void Failed(GameTime gameTime, bool actionPressed, Matrix gliderTransform)
		{
			base.Failed(gameTime, actionPressed, gliderTransform);
		}


		protected override void OnExitFailed()
		{
			base.OnExitFailed();
		}


		protected override void OnEnterCompleted()
		{
			ShowFlyingHUD(false);

			Highscore timeTrialScore = HighscoreComponent.Instance.GetPlayerScore(ChallengeManager.Instance.ShortChallengeNameList[challengeName] + WorldManager.Instance.ShortWorldNameList[worldName],
				GamerManager.Instance.CurrentPlayer);

			updateInfo.previousScore = timeTrialScore.Score;
			updateInfo.challengeScore = challengeScore;
			// The bonus is 100 points per remaining second, so 12.34 s becomes 1234. That same
			// total is used for the medal and is saved without a zero check.
			updateInfo.bonusScore = (long)(TimeRemaining * 100.0f);

			int medal = HighscoreComponent.Instance.GetCurrentMedal(timeTrialScore.EventName, challengeScore + (long)(TimeRemaining * 100.0f));
			//play medal sound
			if (medal == 3)
			{
				SoundManager.Instance.PlayCue("Platinum");
			}
			else if (medal == 2)
			{
				SoundManager.Instance.PlayCue("Gold");
			}
			else if (medal == 1)
			{
				SoundManager.Instance.PlayCue("Silver");
			}
			else if (medal == 0)
			{
				SoundManager.Instance.PlayCue("Bronze");
			}

			HighscoreComponent.Instance.SetNewScore(
				GamerManager.Instance.CurrentPlayer,
				challengeScore + (long)(TimeRemaining * 100.0f),
				ChallengeManager.Instance.ShortChallengeNameList[challengeName] + WorldManager.Instance.ShortWorldNameList[worldName]);


			base.OnEnterCompleted();
		}


		protected override void Completed(PlayerIndex? controllingPlayer, GameTime gameTime, bool actionPressed, Matrix gliderTransform)
		{
			base.Completed(controllingPlayer, gameTime, actionPressed, gliderTransform);
		}


		protected override void OnExitCompleted()
		{
			base.OnExitCompleted();
		}

		#endregion


		#region flying HUD visibility and alpha

		//show or hide flying HUD parts
		protected override void ShowFlyingHUD(bool show)
		{
			targetScores.Visible = show;
			compass.Visible = show;
			// Alpha is reset to zero on every show or hide, so the compass starts invisible until
			// something such as AutoShow raises it.
			compass.Alpha = 0.0f;
			timer.Visible = show;
			hudTimeAdded.Visible = show;

			base.ShowFlyingHUD(show);
		}

		#endregion

		#region HUD info

		protected static void UpdateNearestCompassTarget(
			HUDUpdateInfo info,
			Vector3 targetPosition,
			int target,
			BaseCamera camera,
			Matrix projection,
			float screenWidth,
			float screenHeight)
		{
			// The target is marked available even when it is off screen. The angle from
			// WorldToScreen is written straight into the info.
			info.targetAvailable[target] = true;

			Vector2 targetScreenPos = Vector2.Zero;
			bool onScreen = camera.WorldToScreen(
				targetPosition,
				projection,
				screenWidth,
				screenHeight,
				out targetScreenPos,
				out info.nearestTargetAngle[target]
			);

			info.showNearestTargetInsideCompass[target] = false;

			if (onScreen)
			{
				//see how close the center of the marker is to the center of the screen;
				//need to compensate for the width of the marker
				Vector2 screenCenter = new Vector2(screenWidth * 0.5f, screenHeight * 0.5f);
				float mag = (screenCenter - targetScreenPos).Length();
				float thresholdMagnitude = 256.0f;
				// The marker counts as centred within 256 pixels of screen centre, or within 175
				// on viewports 800 pixels wide or narrower.
				if (HUDManager.Instance.Graphics.Viewport.Width <= 800)
				{
					thresholdMagnitude = 175.0f;
				}

				if (mag <= thresholdMagnitude)
				{
					info.showNearestTargetInsideCompass[target] = true;
				}
			}

			// The distance is measured from the camera, not the glider, and is filled in whether
			// or not the target is on screen.
			info.nearestTargetDistance[target] = (camera.Position - targetPosition).Length();
			info.nearestTargetScreenPosition[target] = targetScreenPos;
		}


		public override void UpdateHUDInfo(HUDUpdateInfo updateInfo, BaseCamera camera, Matrix projection, float screenWidth, float screenHeight)
		{
			updateInfo.preGamePauseTime = preGamePause;

			//"3, 2, 1, Fly!"
			if (preGamePause > 0.0f)
			{
				int messageNumber = previousMessageNumber;
				bool playSound = false;

				if (GamerManager.Instance.SinglePlayer)
				{
					// Example: with 1.0 s left, (2.5 - 1.0) / 0.625 = 2.4 gives message 2 ("1").
					// The leftover 1.5 - 1.25 = 0.25 s makes the size 0.4.
					messageNumber = (int)((SINGLEPLAYER_PREGAME_PAUSE_DURATION - preGamePause) / TIME_PER_MESSAGE);
					if (messageNumber >= preGameMessages.Length)
					{
						messageNumber = preGameMessages.Length - 1;
					}
					float messageTimer = SINGLEPLAYER_PREGAME_PAUSE_DURATION - preGamePause - (messageNumber * TIME_PER_MESSAGE);
					messageTimer = MathHelper.Clamp(messageTimer, 0.0f, TIME_PER_MESSAGE);

					updateInfo.preGameMessageSize = messageTimer / TIME_PER_MESSAGE;

					updateInfo.preGameMessage = preGameMessages[messageNumber];
					playSound = (messageNumber != previousMessageNumber);
					previousMessageNumber = messageNumber;
				}
				else
				{
					messageNumber = (int)((MULTIPLAYER_PREGAME_PAUSE_DURATION - preGamePause) / TIME_PER_MESSAGE);
					// The clamp allows an index equal to Length, because slot 0 is the player name
					// and the decrement below brings 4 back to the last message.
					if (messageNumber > preGameMessages.Length)
					{
						messageNumber = preGameMessages.Length;
					}
					float messageTimer = MULTIPLAYER_PREGAME_PAUSE_DURATION - preGamePause - (messageNumber * TIME_PER_MESSAGE);
					messageTimer = MathHelper.Clamp(messageTimer, 0.0f, TIME_PER_MESSAGE);

					updateInfo.preGameMessageSize = messageTimer / TIME_PER_MESSAGE;

					if (messageNumber == 0)
					{
						updateInfo.preGameMessage = GamerManager.Instance.CurrentPlayerName;
						playSound = false;
						previousMessageNumber = 0;
					}
					else
					{
						playSound = (messageNumber != previousMessageNumber);
						previousMessageNumber = messageNumber;

						// The decrement happens after previousMessageNumber is stored, so the
						// change check uses the unshifted slot numbers while the sound and text
						// use the shifted array index.
						messageNumber--;
						updateInfo.preGameMessage = preGameMessages[messageNumber];
					}
				}

				if (playSound)
				{
					SoundManager.Instance.PlayCue(preGameSounds[messageNumber]);
				}
			}

			updateInfo.timeElapsed = elapsedTime;
			updateInfo.timeRemaining = TimeRemaining;

			base.UpdateHUDInfo(updateInfo, camera, projection, screenWidth, screenHeight);
		}

		#endregion


		#region medal functions

		public override void SetPlayerScore(Highscore highscore)
		{
			// Passes the score straight to the HUD element, which must already exist from
			// LoadHUDContent.
			targetScores.SetPlayerScore(highscore);
		}

		#endregion
	}
}
