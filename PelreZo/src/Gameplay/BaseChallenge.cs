using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Haiku.Engine;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework.Graphics;
using Jitter.Dynamics;
using PelreZo.HUD;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// Handles the visuals/states of the different glider challenges. Provides asbtract methods/
    /// virtual events that should be used when deriving a fully functional challenge.
    /// </summary>
    class BaseChallenge
    {
        /// <summary>
        /// indicates which methods should be called when the currently running challenge
        /// swithces its state.
        /// </summary>
        protected delegate void OnEnterState();

        /// <summary>
        /// indicates which methods should be called when the currently running challenge
        /// swithces its state.
        /// </summary>
        protected delegate void OnExitState();
        
        /// <summary>
        /// delegate arrays that hold all the functions that should be called when entering/
        /// exiting a challenge state.
        /// </summary>
        protected OnExitState[] OnExitStates = new OnExitState[4];
        /// <summary>
        /// Both arrays are indexed by (int)ChallengeState, so they hold one slot per state and the
        /// state enum values must stay within 0..3.
        /// </summary>
        protected OnEnterState[] OnEnterStates = new OnEnterState[4];

    
        /// <summary>
        /// Hold the hud elements that represent the flight data (speed, altitude...) the
        /// newly earned score and the HUD when the player is back at the race track.
        /// </summary>
        HUDFlightData flightData;
        HUDPostGame hudPostGame;
        protected HUDValueAdded hudScoreAdded;

        /// <summary>
        /// Holds the ChallengeManager that is managing this challenge
        /// (Used to get some user input for tracking completion the challenge, etc).
        /// </summary>
        protected ChallengeManager challengeManager;

        /// <summary>
        /// Store the current and previous state the challenge should be in.
        /// </summary>
        ChallengeState currentState;
        ChallengeState previousState;

        /// <summary>
        /// This counter stores the time that has elapsed from the start until the end
        /// (completion or failure) of a challenge.
        /// </summary>
        protected float elapsedTime = 0;

        /// <summary>
        /// The score for the current challenge run.
        /// </summary>
        protected long score = 0;

        /// <summary>
        /// A scene object that contains all the rendable models that are associated with the challenge
        /// (e.g. rings, stars).
        /// </summary>
        protected SceneObject challengeSceneObject = null;


        /// <summary>
        /// Holds the amount that the player should get when running a challenge
        /// </summary>
        protected long challengeScore = 0;

        /// <summary>
        /// Indicates how many points are still left to add from the last challenge run.
        /// </summary>
        long challengeScoreBank = 0;
        /// <summary>
        /// Points earned but not yet moved into challengeScore; Update drains it while the
        /// challenge is in progress.
        /// </summary>
        protected long ChallengeScoreBank
        {
            get
            {
                return this.challengeScoreBank;
            }
        }

        /// <summary>
        /// Help the derived challenges to add the points to the player score.
        /// (They should be kept in the ScoreBank before being transfered as time progresses).
        /// </summary>
        /// <param name="score"></param>
        protected void AddScoreToBank(long score)
        {
            // update HUD ScoreAdded Counter
            if (score > 0)
            {
                // Negative or zero amounts are still banked but never shown in the popup.
                this.hudScoreAdded.Show((int)score);
            }

            // The drain rate is reset from the whole bank so it always empties in about 1.75
            // seconds; for example a bank of 875 drains at 500 points per second.
            this.challengeScoreBank += score;
            this.scoreBankedPerSecond = this.challengeScoreBank / 1.75f;
        }

        protected string challengeName = System.String.Empty;
        public string ChallengeName
        {
            get
            {
                return this.challengeName;
            }
        }
        protected string worldName = System.String.Empty;
        protected string gameItemsPath = System.String.Empty;

        /// <summary>
        /// Getters for some challenge properties
        /// (the Target/ChallengeScoreBank points are added to the player score as time progresses).
        /// </summary>
        public SceneObject ChallengeSceneObject
        {
            get
            {
                return challengeSceneObject;
            }
        }
        public ChallengeState CurrentState
        {
            get
            {
                return currentState;
            }
            // Setting the state always runs the exit handler of the old state and then the enter
            // handler of the new one, even when the value is unchanged.
            protected set
            {
                previousState = currentState;
                currentState = value;

                // execute the functions that are needed when this challenge exits/enters the state
                OnExitStates[(int)previousState]();
                OnEnterStates[(int)currentState]();
            }
        }
        protected ChallengeState PreviousState
        {
            get
            {
                return previousState;
            }
        }

        /// <summary>
        /// # of points that are converted per second from the ScoreBank to the player's score.
        /// </summary>
        float scoreBankedPerSecond = 500.0f;


        /// <summary>
        /// Constructor which initializes the data related to the challenge and registers functions
        /// with the delegates offered. 
        /// </summary>
        public BaseChallenge(ChallengeManager challengeManager, string name, string worldName)
        {
            this.challengeManager = challengeManager;
            this.challengeName = name;
            this.worldName = worldName;
            // For example, world "Canyon" and challenge "Rings" give
            // "Models/Canyon/GameItems/Rings".
            this.gameItemsPath = "Models/" + this.worldName + "/GameItems/" + this.challengeName;

            // Each state gets one enter and one exit handler; derived classes change behaviour by
            // overriding these virtual methods, not by replacing the delegates.
            this.OnEnterStates[(int)ChallengeState.PreGame] = new OnEnterState(this.OnEnterPreGame);
            this.OnExitStates[(int)ChallengeState.PreGame] = new OnExitState(this.OnExitPreGame);

            this.OnEnterStates[(int)ChallengeState.InProgress] = new OnEnterState(this.OnEnterInProgress);
            this.OnExitStates[(int)ChallengeState.InProgress] = new OnExitState(this.OnExitInProgress);

            this.OnEnterStates[(int)ChallengeState.Failed] = new OnEnterState(this.OnEnterFailed);
            this.OnExitStates[(int)ChallengeState.Failed] = new OnExitState(this.OnExitFailed);

            this.OnEnterStates[(int)ChallengeState.Completed] = new OnEnterState(this.OnEnterCompleted);
            this.OnExitStates[(int)ChallengeState.Completed] = new OnExitState(this.OnExitCompleted);
        }


        /// <summary>
        /// Loads all the render information necessary for the challenge (InstantiateModel steps, 
        /// LoadChallengeSettings, etc).
        /// </summary>
        public virtual void LoadRenderContent(ContentManager content)
        { }

        /// <summary>
        /// Loads the content related to the challenge (vertex declarations...).
        /// </summary>
        public virtual void LoadContent(ContentManager content)
        {
            // Only the run score is cleared here; the bank is cleared in Reset.
            this.challengeScore = 0;
        }
        
        /// <summary>
        /// Loads all the collision information related to the challenge (LoadCollisionBody calls,
        /// OnIntersection assignments, etc).
        /// </summary>
        public virtual void LoadCollisionContent(ContentManager content, RigidBody gliderBody, RigidBody cameraBody)
        { }

        /// <summary>
        /// Loads all the hud information necessary for the challenge (activate hud elements, etc).
        /// </summary>
        public virtual void LoadHUDContent()
        {
            // The HUD elements must exist before the state is set, since the state handlers use
            // them.
            this.flightData = new HUDFlightData();
            this.hudScoreAdded = new HUDValueAdded(0, 0, HUDBase.HAlignment.Right, Color.Gold);
            this.hudPostGame = new HUDPostGame();

            // The post-game board is created here but only added to the manager when a run fails
            // or completes.
            HUDManager.Instance.AddElement(this.flightData);
            HUDManager.Instance.AddElement(this.hudScoreAdded);

            // Because the previous state defaults to the first enum value, this also runs that
            // state's exit handler once.
            CurrentState = ChallengeState.PreGame;
        }

        /// <summary>
        /// Unloads the resources allocated in the LoadHUDContent(), LoadContent()
        /// </summary>
        public virtual void Unload()
        {
            // The scene object is removed only if a derived class created one.
            if (this.challengeSceneObject != null)
            {
                RenderManager.Instance.Remove(this.challengeSceneObject);
                this.challengeSceneObject = null;
            }

            HUDManager.Instance.RemoveElement(this.flightData);
            HUDManager.Instance.RemoveElement(this.hudScoreAdded);
            // Removing the post-game board is harmless when it was never added, since List.Remove
            // just returns false.
            HUDManager.Instance.RemoveElement(this.hudPostGame);

            this.flightData = null;
            this.hudPostGame = null;
            this.hudScoreAdded = null;
        }
        
        /// <summary>
        /// Resets any counters/states/points/any object referenced by the challenge
        /// (To its original states).
        /// </summary>
        public virtual void Reset()
        {
            this.elapsedTime = 0;
            // Changing state runs the exit handler first, so leaving InProgress moves any banked
            // points into challengeScore, and the next line then clears them.
            CurrentState = ChallengeState.PreGame;
            this.challengeScore = 0;
            this.challengeScoreBank = 0;
            // The post-game board is only reset for the first player so earlier players' results
            // stay visible during a multi-player round.
            if (GamerManager.Instance.CurrentPlayer == 0)
            {
                this.hudPostGame.Reset();
            }
        }

        /// <summary>
        /// Updates the challenge elements based on the currentState of the challenge.
        /// </summary>
        public void Update(PlayerIndex? controllingPlayer, GameTime gameTime, Vector3 gliderVelocity,
            Matrix gliderTransform, Vector3 previousGliderPosition, RigidBody gliderBody,
            bool actionPressed)
        {
            switch (this.currentState)
            {
                case ChallengeState.PreGame:
                    this.PreGame(gameTime, gliderTransform, gliderBody);
                    break;
                case ChallengeState.InProgress:
                    // Time is only counted while the challenge is in progress, so pre-game and
                    // post-game screens do not add to it.
                    this.elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // the ChallengeScoreBank are points that were added to the player score at the end
                    // of the challenge and the ScoreBankedPerSecond represent the amount of points in the
                    // bank that should be transferred to the player score each second.
                    if (this.challengeScoreBank > 0)
                    {
                        // The transfer is rounded down to whole points, at least 1 per frame so a
                        // low rate still drains; for example 500 per second at 1/60 s gives 8.
                        int tempScore = (int)(this.scoreBankedPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds);
                        tempScore = System.Math.Max(tempScore, 1);

                        // add the last remaining points (if any) to the score
                        if (this.challengeScoreBank < tempScore)
                        {
                            this.challengeScore += this.challengeScoreBank;
                            this.challengeScoreBank = 0;
                        }
                            // update the score bank (substract this amount from it)
                        else
                        {
                            this.challengeScore += tempScore;
                            this.challengeScoreBank -= tempScore;
                        }
                    }

                    this.InProgress(gameTime, gliderVelocity, gliderTransform, previousGliderPosition, gliderBody,
                        actionPressed);
                    break;
                case ChallengeState.Failed:
                    this.Failed(gameTime, actionPressed, gliderTransform);
                    break;
                case ChallengeState.Completed:
                    this.Completed(controllingPlayer, gameTime, actionPressed, gliderTransform);
                    break;
            }
        }

        /// <summary>
        /// Updates the challenge state to failed if the glider crashes.
        /// </summary>
        public void OnGliderCrashed()
        {
            // Crashes outside a running challenge are ignored, so a crash never turns a completed
            // run into a failure.
            if (this.currentState == ChallengeState.InProgress)
            {
                CurrentState = ChallengeState.Failed;
            }
        }

        /// <summary>
        /// Update the HUDUpdateInfo struct that which contains information about the current challenges
        /// to help draw some elements of the HUD that require some info about the challenge 
        /// (distance to current target, etc).
        /// </summary>
        public virtual void UpdateHUDInfo(HUDUpdateInfo updateInfo, BaseCamera camera, Matrix projection,
            float screenWidth, float screenHeight)
        {
            // Only the reference is kept; the enter handlers for Failed and Completed write into
            // this object, so UpdateHUDInfo must be called before either state is entered.
            this.updateInfo = updateInfo;
        }
       
        /// <summary>
        /// Sets the player score depending on the current challenge.
        /// </summary>
        public virtual void SetPlayerScore(Highscore highscore)
        { }

        /// <summary>
        /// Logic functions that are called according to the current state inside Update
        /// </summary>
        protected virtual void PreGame(GameTime gameTime, Matrix gliderTransform, RigidBody gliderBody)
        { }
        protected virtual void InProgress(GameTime gameTime, Vector3 gliderVelocity, Matrix gliderTransform,
            Vector3 previousGliderPosition, RigidBody gliderBody, bool actionPressed)
        { }
        protected virtual void Failed(GameTime gameTime, bool actionPressed, Matrix gliderTransform)
        {
            // Pressing action on the result screen passes control to the next player.
            if (actionPressed)
            {
                GamerManager.Instance.CurrentPlayer = GamerManager.Instance.CurrentPlayer + 1;
            }
        }
        protected virtual void Completed(PlayerIndex? controllingPlayer, GameTime gameTime,
            bool actionPressed, Matrix gliderTransform)
        {
            if (actionPressed)
            {
                GamerManager.Instance.CurrentPlayer = GamerManager.Instance.CurrentPlayer + 1;
            }
        }

        /// <summary>
        /// If the passed in parameter is set to true it shows the flying HUD,
        /// if it is set to false it hides the flying HUD.
        /// </summary>
        protected virtual void ShowFlyingHUD(bool show)
        {
            this.flightData.Visible = show;
            this.hudScoreAdded.Visible = show;
        }

        /// <summary>
        /// Cues are stopped by name, so these names must match those used when the cues were
        /// played.
        /// </summary>
        protected virtual void OnEnterPreGame()
        {
            // stop all the timer sounds
            SoundManager.Instance.StopCueNow("Bronze");
            SoundManager.Instance.StopCueNow("Silver");
            SoundManager.Instance.StopCueNow("Gold");
            SoundManager.Instance.StopCueNow("Platinum");

            SoundManager.Instance.StopCueNow("WaterCrash");
            SoundManager.Instance.StopCueNow("Crash");
        }
        protected virtual void OnExitPreGame()
        { }
        protected virtual void OnEnterInProgress()
        { }
        /// <summary>
        /// Leaving the running state pays out the whole remaining bank at once, so no earned points
        /// are lost when the run ends early.
        /// </summary>
        protected virtual void OnExitInProgress()
        {
            // transfer the points from the ScoreBank to the challenge score
            if (this.challengeScoreBank > 0)
            {
                this.challengeScore += this.challengeScoreBank;
                this.challengeScoreBank = 0;
            }
        }
        protected virtual void OnEnterFailed()
        {
            // update the hud info
            this.updateInfo.multiPlayerScores[GamerManager.Instance.CurrentPlayer] = this.updateInfo.challengeScore;
            // A failed run always scores no bonus.
            this.updateInfo.multiPlayerBonusScores[GamerManager.Instance.CurrentPlayer] = 0; // no bonus
            for (int i = 0; i < GamerManager.Instance.NumberOfPlayers; i++)
            {
                this.updateInfo.multiPlayerNames[i] = GamerManager.Instance.NameFromPlayer(i);
            }

            string shortEventName = null;
            // The short name is looked up only when the challenge is listed; the world name is
            // assumed to be listed whenever it is, and a null name is passed on otherwise.
            if (ChallengeManager.Instance.ShortChallengeNameList.ContainsKey(this.challengeName))
            {
                shortEventName = ChallengeManager.Instance.ShortChallengeNameList[this.challengeName]
                    + WorldManager.Instance.ShortWorldNameList[this.worldName];
            }

            this.updateInfo.drawHUD = true;
            this.hudPostGame.Show(this.updateInfo, shortEventName);
            // The board is added again on every entry and removed on exit, so entering the same
            // state twice in a row leaves it in the list twice.
            HUDManager.Instance.AddElement(this.hudPostGame);
        }
        protected virtual void OnExitFailed()
        {
            HUDManager.Instance.RemoveElement(this.hudPostGame);
        }
        protected virtual void OnEnterCompleted()
        {
            // update the hud info
            this.updateInfo.multiPlayerScores[GamerManager.Instance.CurrentPlayer] = this.updateInfo.challengeScore;
            this.updateInfo.multiPlayerBonusScores[GamerManager.Instance.CurrentPlayer] = this.updateInfo.bonusScore;
            for (int i = 0; i < GamerManager.Instance.NumberOfPlayers; i++)
            {
                this.updateInfo.multiPlayerNames[i] = GamerManager.Instance.NameFromPlayer(i);
            }

            string shortEventName = null;
            if (ChallengeManager.Instance.ShortChallengeNameList.ContainsKey(this.challengeName))
            {
                shortEventName = ChallengeManager.Instance.ShortChallengeNameList[this.challengeName]
                    + WorldManager.Instance.ShortWorldNameList[this.worldName];
            }

            this.updateInfo.drawHUD = true;
            this.hudPostGame.Show(this.updateInfo, shortEventName);
            HUDManager.Instance.AddElement(this.hudPostGame);
        }
        protected virtual void OnExitCompleted()
        {
            HUDManager.Instance.RemoveElement(this.hudPostGame);
        }
        
        /// <summary>
        /// Gets the delegate needed by real-time camera management.
        /// </summary>
        public virtual GetFocusPositionCallback GetFocusPositionDelegate()
        {
            return null;
        }

        /// <summary>
        /// The HUD information last passed in through UpdateHUDInfo.
        /// </summary>
        protected HUDUpdateInfo updateInfo;
    }
}
