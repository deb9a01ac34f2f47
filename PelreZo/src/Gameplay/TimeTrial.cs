using System;
using System.Collections.Generic;
using System.Linq;
using Haiku.Engine;
using PelreZo.HUD;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PelreZo.Gameplay
{
	class TimeTrial : TimedChallenge
	{
		/// <summary>
		/// Each ring passed in order adds 500 points to the score bank.
		/// </summary>
		const int POINTS_PER_RING = 500;


		List<Ring> rings;
		int currentRing;

		int ringCount;
		int ringContainerStartIndex;
		int ringContainerEndIndex;


		public TimeTrial(ChallengeManager challengeManager, string name, string worldName, float timeLimit)
			: base(challengeManager, name, worldName, timeLimit)
		{
		}


		//loads models before frustum culling is setup so challenges can decide on view layers before
		//being culled; this allows for the challenge to hide checkpoints/targets so they don't appear
		//in the wrong layer of the scene
		public override void LoadRenderContent(ContentManager content)
		{
			//rings for challenge
			ringContainerStartIndex = InstanceManager.Instance.ContainerList.Count;
			// Ring instances are appended to the shared container list; the start and end indices
			// capture the span this challenge owns so later loops touch only its rings.
			ringCount = InstanceManager.Instance.AddModelInstancesToListFromLocators(content, "Models/Common/CheckpointRing", gameItemsPath, "Ring", null, Matrix.CreateRotationX(MathHelper.PiOver2));
			ringContainerEndIndex = InstanceManager.Instance.ContainerList.Count;

			Model arrowModel = content.Load<Model>("Models/Common/RingArrows");

			challengeSceneObject = new SceneObject(arrowModel);
			challengeSceneObject.ObjectType = ObjectType.Dynamic;
			challengeSceneObject.Visibility = ObjectVisibility.RenderedAndCastShadows;
		}


		//loads physical items; not draw specific models
		public override void LoadContent(ContentManager content)
		{
			Model worldModel = content.Load<Model>(gameItemsPath);
			List<int> indexes = new List<int>(ringCount);
			for (int i = 0; i < worldModel.Meshes.Count; ++i)
			{
				ModelMesh mesh = worldModel.Meshes[i];

				if (mesh.Name.Contains("Ring"))
				{
					//parse index out of the substring into the next "period" or the end of the string
					int index = 0;
					// Mesh names are assumed to start with four characters before the number; a
					// bare "Ring" keeps index 0.
					if (mesh.Name.Length >= 5)
					{
						//get substring with the index including a ".1" - watch out for ring10.2
						string indexString = mesh.Name.Substring(4);
						// Drops a leading period so that both "Ring3" and "Ring.3" parse to 3.
						if (indexString[0] == '.')
						{
							indexString = indexString.Substring(1);
						}
						// A suffix from the next period on, as in "10.2", is not part of the index.
						index = Int32.Parse(indexString.Split('.')[0]);
					}

					indexes.Add(index);
				}
			}

			int count = 0;
			rings = new List<Ring>(indexes.Count);
			for (int it = ringContainerStartIndex; it < ringContainerEndIndex; ++it)
			{
				//process
				for (int i = 0; i < InstanceManager.Instance.ContainerList[it].InstanceCount; ++i)
				{
					Matrix transform = InstanceManager.Instance.ContainerList[it].transforms[i];

					//decompose instance transform
					Vector3 scale;
					Vector3 translation;
					Quaternion rotation;
					transform.Decompose(out scale, out rotation, out translation);

					//"center" of ring, offset from transform's position
					Plane plane = new Plane(
						Vector3.Transform(new Vector3(1.0f, 0.0f, 0.0f), transform), 
						Vector3.Transform(new Vector3(-1.0f, 0.0f, 0.0f), transform),
						Vector3.Transform(new Vector3(0.0f, 1.0f, 0.0f), transform));

					// Rings are matched to parsed indices by count, assuming the instance order
					// follows mesh order; each ring keeps its container and instance slot so it
					// can be hidden or restored later.
					rings.Add(new Ring(transform, plane, scale.X, indexes[count], true, it, i));

					count++;
				}
			}

			//sort list
			rings.Sort();

			//set sorted indexes into the list
			for (int i = 0; i < rings.Count; ++i)
			{
				rings[i].Index = i;
			}

			//start!
			currentRing = 0;
			// Requires at least one ring; the arrow marker starts on the first ring.
			challengeSceneObject.World = rings[0].Transform;

			base.LoadContent(content);
		}


		public override void LoadHUDContent()
		{
			ringRushHUD = new HUDChallengeRingRush();
			HUDManager.Instance.AddElement(ringRushHUD);

			base.LoadHUDContent();

			// Must follow base.LoadHUDContent, where the score popup is created, and places it one
			// panel width left of the ring panel.
			hudScoreAdded.SetStartPosition(ringRushHUD.Rect.Left - ringRushHUD.Rect.Width, ringRushHUD.Rect.Top);
		}


		public override void Unload()
		{
			rings.Clear();
			rings = null;

			HUDManager.Instance.RemoveElement(ringRushHUD);
			ringRushHUD = null;

			base.Unload();
		}


		public override void Reset()
		{
			// Reset can be called before content is loaded or after unload; without rings there is
			// nothing to restore.
			if (rings == null)
			{
				return;
			}

			//go through list and set all indexes sequentially
			for (int i = 0; i < rings.Count; ++i)
			{
				//clear all rings
				rings[i].Active = true;
				// Rings hidden by a zero scale during the last run are given their original
				// transform back.
				InstanceManager.Instance.ContainerList[rings[i].InstanceContainerIndex].transforms[rings[i].InstanceIndex] = rings[i].Transform;
			}

			//start!
			currentRing = 0;
			challengeSceneObject.World = rings[0].Transform;

			base.Reset();
		}


		#region game state functions

		protected override void PreGame(GameTime gameTime, Matrix gliderTransform, Jitter.Dynamics.RigidBody gliderBody)
		{
			base.PreGame(gameTime, gliderTransform, gliderBody);
		}


		protected override void InProgress(
			GameTime gameTime,
			Vector3 gliderVelocity,
			Matrix gliderTransform,
			Vector3 previousGliderPosition,
			Jitter.Dynamics.RigidBody gliderBody,
			bool actionPressed)
		{
			//this challenge is complete once you go through all the rings
			if (currentRing < 0 || currentRing >= rings.Count)
			{
				CurrentState = ChallengeState.Completed;
				return;
			}

			//check for collision with Ring[currentRing] to see if it was destroyed
			Vector3 endPoint = gliderTransform.Translation;
			// This is the movement this frame; it is pushed 18 units further along the flight
			// direction so a fast glider cannot skip past a ring between two frames.
			Vector3 delta = endPoint - previousGliderPosition;
			//extrapolate end point a little so that contact spreads out for fast moving objects
			if (delta.LengthSquared() > float.Epsilon)
			{
				delta.Normalize();
				delta *= 18.0f;
				endPoint += delta;
			}

			Ring ring = rings[currentRing];

			//check for ring passing
			if (ring.Passed(previousGliderPosition, endPoint))
			{
				//ring is cleared
				//hide ring
				// A zero scale hides the passed ring without removing its instance, so Reset can
				// bring it back.
				InstanceManager.Instance.ContainerList[ring.InstanceContainerIndex].transforms[ring.InstanceIndex] = Matrix.CreateScale(0.0f);

				AddScoreToBank(POINTS_PER_RING);

				//next ring
				currentRing++;

				//show compass to show next ring
				if (currentRing < rings.Count)
				{
					compass.AutoShow(0.15f, 0.7f, 0.15f);
					SoundManager.Instance.PlayCue("RingBling");
				}
			}

			//update ring 
			challengeSceneObject.World =
				Matrix.CreateRotationZ((float)gameTime.TotalGameTime.TotalSeconds) *
				Matrix.CreateScale(0.975f + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5.0f) * 0.05f);

			if (currentRing < rings.Count)
			{
				challengeSceneObject.World *= rings[currentRing].Transform;
			}
			else
			{
				challengeSceneObject.World = Matrix.CreateScale(0.0f);
			}

			base.InProgress(
				gameTime,
				gliderVelocity,
				gliderTransform,
				previousGliderPosition,
				gliderBody,
				actionPressed);
		}

		protected override void Failed(GameTime gameTime, bool actionPressed, Matrix gliderTransform)
		{
			base.Failed(gameTime, actionPressed, gliderTransform);
		}

		protected override void Completed(PlayerIndex? controllingPlayer, GameTime gameTime, bool actionPressed, Matrix gliderTransform)
		{
			base.Completed(controllingPlayer, gameTime, actionPressed, gliderTransform);
		}

		#endregion


		#region flying hud

		HUDChallengeRingRush ringRushHUD;


		protected override void ShowFlyingHUD(bool show)
		{
			ringRushHUD.Visible = show;

			base.ShowFlyingHUD(show);
		}

		#endregion


		#region hud info

		public override void UpdateHUDInfo(HUDUpdateInfo info, BaseCamera camera, Matrix projection, float screenWidth, float screenHeight)
		{
			base.UpdateHUDInfo(info, camera, projection, screenWidth, screenHeight);

			//**** reset target info
			for (int i = 0; i < 2; ++i)
			{
				// Clears both target slots on the shared info object before only the current
				// ring's slot is filled below.
				updateInfo.targetAvailable[i] = false;
			}

			//****

			//number of rings and which ringIndex we're at
			if (rings == null)
			{
				info.challengeRingsTotal = 0;
				info.challengeRingsCleared = 0;
				info.challengeScore = 0;
				return;
			}

			info.challengeRingsTotal = rings.Count;
			info.challengeRingsCleared = currentRing;
			info.challengeScore = challengeScore;
			info.trueChallengeScore = challengeScore + ChallengeScoreBank;
			// Mirrors the completion bonus: 100 points per remaining second.
			info.bonusScore = (long)(TimeRemaining * 100.0f);

			//target 1 and 2 HUD items
			if (currentRing < 0 || currentRing >= rings.Count)
			{
				//this challenge is complete
				return;
			}

			//target 1
			UpdateNearestCompassTarget(info, rings[currentRing].Position, (int)CompassPosition.Left, camera, projection, screenWidth, screenHeight);
		}

		#endregion
	}
}
