using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelreZo
{
	/// <summary>
	/// A splash screen that has an image fade in and then out.
	/// </summary>
	class SplashScreen : DrawableGameComponent
	{
		private ContentManager content;
		private SpriteBatch spriteBatch;

		// logo rectangle
		Rectangle logoRectangle;
		Rectangle blankRectangle;
		Rectangle blackRectangleUpper;
		Rectangle blackRectangleLower;

		// logo texture
		Texture2D logo;
		Texture2D blank;
		Texture2D border;

		float existenceTimer;
		bool beenSplashed;

		public bool BeenSplashed
		{
			get { return beenSplashed;  }
		}

		Game game;
		string logoFilename;
		float fadeInTime;
		float fadeOutTime;
		float showDuration;

		bool firstDraw = true;
		bool drawBorder;
		bool doBorderOnLowRes;

		public SplashScreen(Game game, string logoFilename, float fadeInTime, float fadeOutTime, float showDuration, bool doBorderOnLowRes)
			: base(game)
		{
			this.game = game;
			this.logoFilename = logoFilename;
			this.fadeInTime = fadeInTime;
			this.fadeOutTime = fadeOutTime;
			this.showDuration = showDuration;
			this.doBorderOnLowRes = doBorderOnLowRes;

			beenSplashed = false;
		}


		protected override void LoadContent()
		{
			content = new ContentManager(game.Services, PelreZo.ContentRootDirectory);
			spriteBatch = new SpriteBatch(GraphicsDevice);

			logo = content.Load<Texture2D>(logoFilename);
			blank = content.Load<Texture2D>("Textures/Frontend/blank");
			border = content.Load<Texture2D>("Textures/Frontend/BlackBlank");

			blankRectangle = new Rectangle(
				0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);

			logoRectangle = new Rectangle(
				GraphicsDevice.Viewport.Width / 2 - logo.Width / 2,
				GraphicsDevice.Viewport.Height / 2 - logo.Height / 2,
				logo.Width,
				logo.Height);

			// Letterbox bands are only drawn when asked for and the viewport is 800 wide or less;
			// each band is an eighth of the height.
			drawBorder = doBorderOnLowRes && (GraphicsDevice.Viewport.Width <= 800);

			if (drawBorder)
			{
				blackRectangleUpper = new Rectangle(
					0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height / 8);

				blackRectangleLower = new Rectangle(
					0, GraphicsDevice.Viewport.Height - GraphicsDevice.Viewport.Height / 8, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height / 8);
			}

			firstDraw = true;

			base.LoadContent();
		}

		protected override void UnloadContent()
		{
			// Guards against a second unload, since Draw calls this itself once the timer runs out
			// and the framework may call it again.
			if (!beenSplashed)
			{
				beenSplashed = true;

				blank.Dispose();
				blank = null;
				logo.Dispose();
				logo = null;
				spriteBatch.Dispose();
				spriteBatch = null;
				content.Unload();
				content = null;

				base.UnloadContent();
			}
		}


		public override void Draw(GameTime gameTime)
		{
			if (firstDraw)
			{
				// The total time is set on the first draw, not in the constructor, so loading time
				// does not eat into the fade.
				existenceTimer = showDuration + fadeInTime + fadeOutTime;
				firstDraw = false;
			}

			// if the logo was shown for as long as it needed to, now remove it
			if (existenceTimer <= 0)
			{
				base.Draw(gameTime);

				// this no longer needs Draw called now, because it's invisible
				this.Visible = false;
				UnloadContent();
				return;
			}

			// update the timer
			existenceTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

			// this value is used to interpolate from transparent to opaque and back
			float alpha = 1.0f;

			// if the timer is within fadeInTime of the start, fade in
			if (existenceTimer >= showDuration + fadeOutTime && fadeInTime > 0)
			{
				// Time spent so far in the fade-in; alpha climbs from 0 to 1 over fadeInTime. With
				// 1 s in, 2 s shown and 1 s out, the timer starts at 4 and reaches full alpha at
				// 3.
				float timeFadingIn = existenceTimer - (showDuration + fadeOutTime);
				alpha = 1.0f - timeFadingIn / fadeInTime;
			}
				// if the time is within fadeOutTime of the end, fade out
			else if (existenceTimer <= fadeOutTime && fadeOutTime > 0)
			{
				// Alpha falls linearly to 0 over the final fadeOutTime; the greater-than-zero
				// checks avoid dividing by zero.
				alpha = existenceTimer / fadeOutTime;
			}

			// clamp between 0 and 1 to be safe
			alpha = MathHelper.Clamp(alpha, 0, 1);

			// use alpha to create a color
			Color color = Color.White;
			// Only the alpha byte changes; the tint stays white.
			color.A = (byte)(255 * alpha);

			spriteBatch.Begin();
			spriteBatch.Draw(blank, blankRectangle, color);
			spriteBatch.Draw(logo, logoRectangle, color);

			if (drawBorder)
			{
				spriteBatch.Draw(border, blackRectangleUpper, color);
				spriteBatch.Draw(border, blackRectangleLower, color);
			}

			spriteBatch.End();


			base.Draw(gameTime);
		}

	}
}
