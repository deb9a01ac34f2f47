using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PelreZo.Gameplay;
using PelreZo.HUD;
using Haiku.Engine;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace PelreZo
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class PelreZo : Game
	{
		/// <summary>
		/// Main game type: shows the splash screens, wires up the engine managers, then hands the
		/// frame loop to the screen manager once splashing ends.
		/// </summary>
		GraphicsDeviceManager graphics;
		public static readonly string ContentRootDirectory = "Content";

		SpriteBatch spriteBatch;

		/// <summary>
		/// While true, Update skips every engine manager and Draw only runs the splash sequence;
		/// Draw clears it once all splashes are finished.
		/// </summary>
		bool splashing;
		static bool showSplashScreens = false;	// set to true for release

		SplashScreen haikuSplash;
		SplashScreen jitterSplash;

		SplashScreenGameComponent splashScreenGameComponent;

		RenderTargetHelper reflectionTarget;
		ScreenManager screenManager;

		NetworkSessionProperties identifyPelreZoProperties;

		HighscoreComponent highscoreComponent;

		readonly bool useHDR = true;
		bool initialisedHighScoreComponentInTrialMode;

		public PelreZo()
		{
			// This overrides the false field initializer for every instance, so the splash
			// durations set in Initialize are always non-zero.
			showSplashScreens = true;

			IsFixedTimeStep = true;
			// Fixed 30 Hz step: gameTime values passed to Update advance in 1/30 second
			// increments.
			TargetElapsedTime = TimeSpan.FromSeconds( 1.0/30.0 );

			//Ensure that all possible lap times are loaded
			StringManager.Instance.AllocateIntegerStrings( 0, 99999 );
			
			graphics = new GraphicsDeviceManager( this );
			graphics.MinimumPixelShaderProfile = ShaderProfile.PS_3_0;
			graphics.MinimumVertexShaderProfile = ShaderProfile.VS_3_0;
			// Also set again in Initialize; the actual sample count is chosen in
			// PrepareDeviceSettings.
			graphics.PreferMultiSampling = true;
			
			// Some graphics cards have a smaller desktop resolution than 1280*720 so
			// we initialise the back buffer to something sensible and then revise it in
			// the Initialise method once we know what we have to play with.
			graphics.PreferredBackBufferWidth = 1280;
			// Initialize can lower this to 800x600 once the display mode is known.
			graphics.PreferredBackBufferHeight = 720;
			
			graphics.IsFullScreen = false;			// debugging; change to true prior to builds
			
			graphics.SynchronizeWithVerticalRetrace = true;

			// A stencil buffer is requested alongside 24-bit depth; changing the format drops the
			// stencil bits.
			graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
			
			Content.RootDirectory = ContentRootDirectory;
		}

		// For HDR we need to use a high colour space for multi-sampling (i.e. anti-aliasing!)
		// although we want to fallback to multi-sampling if not use DPSF here doesn't matter
		// as this is ignored in Deferred Rendering mode (e.g. Xbox)
		void PrepareDeviceSettings( object sender, PreparingDeviceSettingsEventArgs e )
		{
			// Runs each time the device is created or reset, so these values override whatever the
			// manager preferred.
			PresentationParameters pp = e.GraphicsDeviceInformation.PresentationParameters;

			pp.RenderTargetUsage = RenderTargetUsage.PlatformContents;
			pp.MultiSampleQuality = 0;
			pp.MultiSampleType = MultiSampleType.FourSamples;
			// HDR uses fewer samples, dropping from four to two, presumably to limit the cost of
			// the higher colour format.
			if ( useHDR == true )
			{
				pp.MultiSampleType = MultiSampleType.TwoSamples;
			}
		}

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			// default settings
			int shadowMapSize = 128;
			MultiSampleType reflectionMultiSample = MultiSampleType.None;
			DetailPreference shadowDetail = DetailPreference.High;

			//	setup the graphics preferences
			LightingSystemPreferences preferences = new LightingSystemPreferences();

			// initial 360 preferences
			preferences.EffectDetail = DetailPreference.Medium;
			preferences.MaxAnisotropy = 4;
			preferences.PostProcessingDetail = DetailPreference.High;
			preferences.ShadowDetail = DetailPreference.Medium;
			preferences.ShadowQuality = 2;
			preferences.TextureQuality = DetailPreference.High;
			preferences.TextureSampling = SamplingPreference.Anisotropic;

			// These overwrite the defaults declared above, so the 128 shadow map size never
			// reaches the render manager.
			shadowDetail = DetailPreference.Medium;
			shadowMapSize = 512;
			reflectionMultiSample = MultiSampleType.None;
			
			graphics.PreferMultiSampling = true;
			graphics.PreferredBackBufferWidth = 1280;
			graphics.PreferredBackBufferHeight = 720;

			// Must be hooked before ApplyChanges so the multi-sample settings apply to the device
			// built below.
			graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(PrepareDeviceSettings);
			
			// Reads the device created by the constructor's settings; any display 800 wide or
			// narrower gets 800x600.
			if ( graphics.GraphicsDevice.DisplayMode.Width <= 800 )
			{
				graphics.PreferredBackBufferWidth = 800;
				graphics.PreferredBackBufferHeight = 600;
			}
			
			graphics.ApplyChanges();

			splashing = true;

			splashScreenGameComponent = new SplashScreenGameComponent(this, graphics);
			// The splash components are added hidden; Draw makes each one visible in turn.
			splashScreenGameComponent.ShowDuringDevelopment = showSplashScreens;
			splashScreenGameComponent.Visible = false;
			Components.Add(splashScreenGameComponent);

			// Zero durations mean a splash finishes immediately if screens are not shown.
			float fadeInDuration = 0.0f;
			float fadeOutDuration = 0.0f;
			float holdDuration = 0.0f;

			// The splash screens only get time on screen when they are shown
			if ( showSplashScreens )
			{
				fadeInDuration = 0.15f;
				fadeOutDuration = 0.15f;
				holdDuration = 4.0f;
			}

			haikuSplash = new SplashScreen(this, "Textures/Frontend/haiku_logo", fadeInDuration, fadeOutDuration, holdDuration, true);
			haikuSplash.Visible = false;
			Components.Add(haikuSplash);

			jitterSplash = new SplashScreen(this, "Textures/Frontend/JitterLogo", fadeInDuration, fadeOutDuration, holdDuration, true);
			jitterSplash.Visible = false;
			Components.Add(jitterSplash);
			
			RenderManager.Instance.Initialize( this, Services, graphics, shadowDetail, useHDR, shadowMapSize );
			RenderManager.Instance.ApplyPreferences(preferences);
			
			// The reflection target is square and reuses the shadow map size, 512 here.
			reflectionTarget = new RenderTargetHelper( graphics, RenderTargetHelper.TargetType.Color, shadowMapSize, shadowMapSize,
														1, SurfaceFormat.Color, reflectionMultiSample, 0, RenderTargetUsage.PlatformContents );

			// Apply the lighting preferences to the reflection target as well
			LightingSystemPreferences reflectionPreferences = new LightingSystemPreferences();
			// Reflections are cheaper to draw: no shadows, low effects and post-processing,
			// trilinear filtering.
			reflectionPreferences.EffectDetail = DetailPreference.Low;
			reflectionPreferences.MaxAnisotropy = 0;
			reflectionPreferences.PostProcessingDetail = DetailPreference.Low;
			reflectionPreferences.ShadowDetail = DetailPreference.Off;
			reflectionPreferences.ShadowQuality = 0;
			reflectionPreferences.TextureQuality = DetailPreference.High;
			reflectionPreferences.TextureSampling = SamplingPreference.Trilinear;
			reflectionTarget.ApplyPreferences(reflectionPreferences);
			
			Components.Add( new GamerServicesComponent( this ) );

			// Must come last so the components added above, including GamerServicesComponent, get
			// initialised.
			base.Initialize();
		}

		/// <summary>
		/// LoadGraphicsContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			SoundManager.Instance.LoadContent( ContentRootDirectory );

			// NOTE: maxSounds should be a minimum of how many cues you think will be playing
			//		 at any one point in time to avoid cues being overwritten by new ones.
            SoundManager.Instance.Initialise3DAudio(28, 3);		// max 3d sounds = 7 cars * 4 + etc.
            StorageManager.Instance.Initialise(Components, "PelreZo Storage");
            // Also registered as a service so other components can fetch the same SpriteBatch.
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);			// used to display the splash screen
			Services.AddService( typeof( SpriteBatch ), spriteBatch );

			// World, challenge and HUD managers must be ready before the screens below are
			// created, since the background uses the world and weather lists.
			WorldManager.Instance.Initialize( this, reflectionTarget );			// gets a reference to sun lights, local lights, world positions etc.
			ChallengeManager.Instance.Initialize( this );
			HUDManager.Instance.Initialize( this );

			//Set the default camera that will be used when the world loads.
			CameraManager.Instance.CurrentCamera =
				new OrbitCamera( Vector3.Up, Vector3.Zero, Vector3.UnitZ, Vector3.Zero, 90.0f );

			screenManager = new ScreenManager( this );
			screenManager.LoadContent();

			// A random world and weather are picked each launch; both lists must be non-empty or
			// indexing fails.
			screenManager.AddScreen( new BackgroundScreen( WorldManager.Instance.BackgroundWorldList[PseudoRandom.Next(WorldManager.Instance.BackgroundWorldList.Length)],
				WorldManager.Instance.WeatherList[PseudoRandom.Next(WorldManager.Instance.WeatherList.Length)], @"Music_Menu1" ), null );
			screenManager.AddScreen( new TitleScreen(), null );
			
            // Audio stays paused during the splash sequence; Draw resumes it once splashing ends.
            SoundManager.Instance.PauseMusic();
            SoundManager.Instance.PauseAllCues();
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
			// Notify the highscore component before the managers it may depend on are unloaded.
			HighscoreComponent.Instance.GameExiting();

			RenderManager.Instance.Unload();
			reflectionTarget.Unload();
			WorldManager.Instance.Unload();
			ChallengeManager.Instance.Unload();

			base.UnloadContent();
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update( GameTime gameTime )
		{
			if ( splashing == false )
			{
				// Update the engine managers
				// these are updated before Update because if you want to scroll a GUI element
				// you need to know the new thumbstick position as soon as possible
				InputManager.Instance.Update();
                StorageManager.Instance.Update();

				screenManager.Update( gameTime );
				SoundManager.Instance.Update( gameTime );
				RenderManager.Instance.Update( gameTime );
			}

			// Game components, including the splashes and highscore component, update even while
			// splashing.
			base.Update( gameTime );

			// Created lazily, only once more than 0.25 seconds of game time have passed.
			if ( highscoreComponent == null )
			{
				// Make sure the guide has a chance to get up and running before
				// we initialise the highscore component
				if ( gameTime.TotalGameTime.TotalSeconds > 0.25f )
				{
					InitHighscoreComponent();
					// Remembers the mode at creation so the switch to the full game can be
					// detected later.
					initialisedHighScoreComponentInTrialMode = Guide.IsTrialMode;
				}
			}
			else if ( initialisedHighScoreComponentInTrialMode == true && Guide.IsTrialMode == false )
			{
				// The regular (non-trial) version has different highscore medal structure
				// So we enable the highscore component when we snap over to the full version of the game
				Dictionary< string, List< int > > medalScores = new Dictionary< string, List< int > >();
				string[] eventList = CreateEventList( medalScores );
				List< Highscore > defaultScores = CreateDefaultScores( eventList );

				highscoreComponent.SetEventList( eventList, medalScores, defaultScores );
				initialisedHighScoreComponentInTrialMode = false;
			}

			// UpsellScreen.Instance being null stops a second upsell screen being stacked while
			// one is open.
			if ( Guide.IsTrialMode == true )
			{
				// after X time running the trial version of the game we should show an upsell screen
				if ( gameTime.TotalRealTime.TotalSeconds > UpsellScreen.TIME_TO_SHOW && UpsellScreen.Instance == null )
				{
					UpsellScreen upsell = new UpsellScreen();
					// The player cannot dismiss the offer and carry on playing the trial.
					upsell.AllowContinue = false;

					screenManager.AddScreen( upsell, null );
				}
			}
		}

		/// <summary>
		/// Builds the session properties, event list, medal table and default scores, then
		/// registers the highscore component disabled.
		/// </summary>
		private void InitHighscoreComponent()
		{
			identifyPelreZoProperties = new NetworkSessionProperties();

			// These numbers identify this game's highscore sessions
			identifyPelreZoProperties[0] = -789382827;
			identifyPelreZoProperties[1] = 927329221;
			identifyPelreZoProperties[2] = -127409403;
			identifyPelreZoProperties[3] = 487621098;
			identifyPelreZoProperties[4] = -174873943;
			identifyPelreZoProperties[5] = 875392842;
			identifyPelreZoProperties[6] = 872737598;
			identifyPelreZoProperties[7] = -365392891;

			// Pass the trial version cookie regardless...
			identifyPelreZoProperties[0] = -628283987;

			Dictionary< string, List< int > > medalScores = new Dictionary< string, List< int > >();

			string[] eventList = CreateEventList( medalScores );

			List< Highscore > defaultScores = CreateDefaultScores( eventList );
            
			// Scores are limited to 0 to 99999, the same range preallocated as strings in the
			// constructor.
			highscoreComponent = new HighscoreComponent( this, identifyPelreZoProperties, eventList, medalScores, defaultScores, 0L, 99999L );
			
            Components.Add( highscoreComponent );
			// Enabled is turned off straight after the component is added.
			HighscoreComponent.Instance.Enabled = false;
		}

		/// <summary>
		/// Seeds three global (non-local) entries per known event code, each with Rank -1; event
		/// codes without a case get no defaults.
		/// </summary>
		private List< Highscore > CreateDefaultScores( string[] eventList )
		{
			List< Highscore > defaultHighscores = new List< Highscore >();
			// One instance is reused as a template, so each Add must take a Clone or all entries
			// would share the last values.
			Highscore defaultHighscore = new Highscore();

			for ( int i = 0; i < eventList.Length; ++i )
			{
				switch ( eventList[i] )
				{
					case @"RRRT":
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Glider One";
						defaultHighscore.Score = 41871;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Sky Runner";
						defaultHighscore.Score = 43772;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"wind rider";
						defaultHighscore.Score = 39670;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						break;
					case @"RRCT":
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Glider One";
						defaultHighscore.Score = 40814;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Sky Runner";
						defaultHighscore.Score = 42750;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"wind rider";
						defaultHighscore.Score = 38151;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						break;
					case @"RRFL":
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Glider One";
						defaultHighscore.Score = 41306;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Sky Runner";
						defaultHighscore.Score = 41250;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"wind rider";
						defaultHighscore.Score = 38753;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						break;
					case @"DERT":
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Glider One";
						defaultHighscore.Score = 32769;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Sky Runner";
						defaultHighscore.Score = 46129;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"wind rider";
						defaultHighscore.Score = 38794;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						break;
					case @"DECT":
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Glider One";
						defaultHighscore.Score = 31797;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Sky Runner";
						defaultHighscore.Score = 42278;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"wind rider";
						defaultHighscore.Score = 37459;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						break;
					case @"DEFL":
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Glider One";
						defaultHighscore.Score = 32644;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Sky Runner";
						defaultHighscore.Score = 39537;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"wind rider";
						defaultHighscore.Score = 34349;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						break;
					case @"CORT":
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Glider One";
						defaultHighscore.Score = 10767;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Sky Runner";
						defaultHighscore.Score = 10448;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"wind rider";
						defaultHighscore.Score = 11091;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						break;
					case @"COCT":
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Glider One";
						defaultHighscore.Score = 11720;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Sky Runner";
						defaultHighscore.Score = 9096;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"wind rider";
						defaultHighscore.Score = 8042;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						break;
					case @"COFL":
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Glider One";
						defaultHighscore.Score = 9440;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"Sky Runner";
						defaultHighscore.Score = 14746;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						defaultHighscore.Rank = -1;
						defaultHighscore.Gamer = @"wind rider";
						defaultHighscore.Score = 5975;
						defaultHighscore.EventName = eventList[i];
						defaultHighscore.IsLocal = false;
						defaultHighscore.IsGlobal = true;
						defaultHighscores.Add( defaultHighscore.Clone() );
						break;
				}
			}

			return defaultHighscores;
		}

		/// <summary>
		/// Fills medalScores as a side effect; calling it twice on the same dictionary throws on
		/// the duplicate Add.
		/// </summary>
		private string[] CreateEventList( Dictionary< string, List< int > > medalScores )
		{
			string[] worldList = WorldManager.Instance.WorldList;
			string[] challengeList = ChallengeManager.Instance.ChallengeList;

			// Events are challenge-major: index = chl * worldCount + wld. With 3 worlds, challenge
			// 1 and world 2 give index 5.
			string[] eventList = new string[worldList.Length*challengeList.Length];

			for ( int chl = 0; chl < challengeList.Length; ++chl )
			{
				for ( int wld = 0; wld < worldList.Length; ++wld )
				{
					// Event name is short challenge code followed by short world code, e.g. RR +
					// RT gives RRRT.
					eventList[chl*worldList.Length + wld] = ChallengeManager.Instance.ShortChallengeNameList[challengeList[chl]] + WorldManager.Instance.ShortWorldNameList[worldList[wld]];
				}
			}

			// The ordering for these is quite important to make it easier to load
			// in the corresponding stats from the Aquire XML
			// Each consecutive entry is medal+1 so Gold, Silver, Bronze, None

			// Races
			medalScores.Add( @"RRRT", new List< int >( 4 ) );
			medalScores[@"RRRT"].Add( 10000 );
			medalScores[@"RRRT"].Add( 20000 );
			medalScores[@"RRRT"].Add( 30000 );
			medalScores[@"RRRT"].Add( 42000 );

			medalScores.Add( @"RRCT", new List< int >( 4 ) );
			medalScores[@"RRCT"].Add( 10000 );
			medalScores[@"RRCT"].Add( 20000 );
			medalScores[@"RRCT"].Add( 30000 );
			medalScores[@"RRCT"].Add( 42000 );

			medalScores.Add( @"RRFL", new List< int >( 4 ) );
			medalScores[@"RRFL"].Add( 10000 );
			medalScores[@"RRFL"].Add( 20000 );
			medalScores[@"RRFL"].Add( 30000 );
			medalScores[@"RRFL"].Add( 42000 );

			// Displacement
			medalScores.Add( @"DERT", new List< int >( 4 ) );
			medalScores[@"DERT"].Add( 5000 );
			medalScores[@"DERT"].Add( 15000 );
			medalScores[@"DERT"].Add( 30000 );
			medalScores[@"DERT"].Add( 45000 );

			medalScores.Add( @"DECT", new List< int >( 4 ) );
			medalScores[@"DECT"].Add( 5000 );
			medalScores[@"DECT"].Add( 15000 );
			medalScores[@"DECT"].Add( 25000 );
			medalScores[@"DECT"].Add( 40000 );

			medalScores.Add( @"DEFL", new List< int >( 4 ) );
			medalScores[@"DEFL"].Add( 5000 );
			medalScores[@"DEFL"].Add( 15000 );
			medalScores[@"DEFL"].Add( 25000 );
			medalScores[@"DEFL"].Add( 40000 );

			// Combos
			medalScores.Add( @"CORT", new List< int >( 4 ) );
			medalScores[@"CORT"].Add( 2000 );
			medalScores[@"CORT"].Add( 5000 );
			medalScores[@"CORT"].Add( 10000 );
			medalScores[@"CORT"].Add( 20000 );

			medalScores.Add( @"COCT", new List< int >( 4 ) );
			medalScores[@"COCT"].Add( 2000 );
			medalScores[@"COCT"].Add( 5000 );
			medalScores[@"COCT"].Add( 10000 );
			medalScores[@"COCT"].Add( 20000 );

			medalScores.Add( @"COFL", new List< int >( 4 ) );
			medalScores[@"COFL"].Add( 2000 );
			medalScores[@"COFL"].Add( 5000 );
			medalScores[@"COFL"].Add( 10000 );
			medalScores[@"COFL"].Add( 20000 );

			return eventList;
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw( GameTime gameTime )
		{
			//Clear the back buffer
			graphics.GraphicsDevice.Clear( Color.Black );

			if ( splashing == true )
			{
				// Order is fixed: the first logo, then the splash component, then the second logo;
				// each returns early until done.
				if ( haikuSplash != null && haikuSplash.BeenSplashed == false )
				{
					haikuSplash.Visible = true;
					base.Draw( gameTime );
					return;
				}
				else if ( haikuSplash != null )
				{
					// A finished splash is removed from Components so it stops updating and
					// drawing.
					Components.Remove( haikuSplash );
					haikuSplash = null;
				}

				// This reads a static member, so it is checked even after the component field has
				// been cleared.
				if ( SplashScreenGameComponent.DisplayComplete == false )
				{
					splashScreenGameComponent.Visible = true;
					base.Draw( gameTime );
					return;
				}
				
				if ( splashScreenGameComponent != null )
				{
					Components.Remove( splashScreenGameComponent );
					splashScreenGameComponent = null;
				}

				if ( jitterSplash != null && jitterSplash.BeenSplashed == false )
				{
					jitterSplash.Visible = true;
					base.Draw( gameTime );
					return;
				}
				else if ( jitterSplash != null )
				{
					Components.Remove( jitterSplash );
					jitterSplash = null;
				}

				// Audio paused in LoadContent resumes only after the last splash, and engine
				// updates start on the next frame.
				SoundManager.Instance.ResumeMusic();
                SoundManager.Instance.ResumeAllCues();
				splashing = false;
			}

			// Draw the screens
			screenManager.Draw( gameTime );
			
			base.Draw( gameTime );
		}
	}
}
