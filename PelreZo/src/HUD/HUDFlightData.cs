/*
 * Builds a collapsible HUD panel at the bottom-left of the safe zone with one altitude line and
 * one speed line. Each Update may toggle the collapse and, only while expanded, writes the glider
 * values as text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Haiku.Engine;


namespace PelreZo.HUD
{
	class HUDFlightData : HUDPanel
	{
		public HUDFlightData()
		{
			Initialize();
		}


		private void Initialize()
		{
			flipTitleAlignment = false;

			//text elements
			title.Text = "Flight Data";

			//icon elements
			titleIcon.Texture = null;

			//text lines
			HUDPanelLine altitude = new HUDPanelLine(new Rectangle(0, 0, 0, 0), HUDIcon.altitudeIcon, "Sea Level", "000", " m");
			lines.Add(altitude);
			AddElement(altitude);

			// Update relies on the order lines are added here: altitude is lines[0] and speed is
			// lines[1].
			HUDPanelLine speed = new HUDPanelLine(new Rectangle(0, 0, 0, 0), HUDIcon.speedIcon, "Speed", "00", " m/s");
			lines.Add(speed);
			AddElement(speed);

			//initial orientation
			HAlign = HAlignment.Left;
			VAlign = VAlignment.Bottom;
			collapseDown = true;

			//configure width
			SetWidth(180);

			//position
			SetPosition(HUDManager.Instance.SafeZone.Left, HUDManager.Instance.SafeZone.Bottom);
		}


		public override void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
		{
			if (updateInfo.toggleFlightInfo)
			{
				ToggleCollapse();
			}

			// Values are looked up through IntStrings by their integer value, and the lookup is
			// skipped entirely while the panel is collapsed.
			if (!collapsed)
			{
				//display altitude above sea level
				lines[0].ValueMajor.Text = StringManager.Instance.IntStrings[updateInfo.gliderAltitudeSea];

				//speed
				lines[1].ValueMajor.Text = StringManager.Instance.IntStrings[updateInfo.gliderSpeed];
			}

			base.Update(gameTime, updateInfo);
		}
	}
}
