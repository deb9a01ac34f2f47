using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Jitter;
using Jitter.Dynamics;
using Jitter.Collision;
using Jitter.LinearMath;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Shadows;

using Haiku.Engine;

using PelreZo.HUD;  // for updating the HUD


namespace PelreZo.Gameplay
{
/// <summary>
/// An augmentation and implementation of the base challenge class.
/// Tries to re-create the ring rush mini-game in Ratchet & Clank Future : Quest for Booty released on PS3.
/// Boundaries affecting gameplay behaviour : position of checkpoint ring indices should probably be zero, at least one checkpoint is required, if the glider collides with the terrain then a fail is detected.
/// There may also be an issue if the gliders speed is really fast, than he could potentially pass through without checking the plane. but we'll see.
/// </summary>
internal class RingRush : TimedChallenge
{
	// constants
	private const int CHECKPOINT_POINTS = 1000;
	private const int BONUS_RING_POINTS = 250;
	private const float CHECKPOINT_TIME_ADDED = 15.0f;
	private const float BONUS_RING_TIME_ADDED = 0.0f;


	// associated data
	private List<Ring> rings;
	private readonly string[] ignoreChecpointRings = { "CheckpointRing" };
	private int[] checkpointRingIndices;
	private int currentCheckpoint;
    private int previousCheckpoint;
    private float originalTimeLimit;
    private float lastCheckpointRingTime;

	// rendering and physical representations
    private HUDChallengeRingRush ringRushHUD;

    // keeping track of bits and pieces
    private int checkpointCount;
    private int bonusRingCount;
    private int ringContainerStartIndex;
    private int ringContainerEndIndex;


	//--------------------------------------------------------------------------------------------
	public RingRush(ChallengeManager challengeManager, string name,
						string worldName, float timeLimit)
				: base (challengeManager, name, worldName, timeLimit) 
	{
        originalTimeLimit = timeLimit;
	}


	//--------------------------------------------------------------------------------------------
	public override void LoadRenderContent(ContentManager content)
	{
	    ringContainerStartIndex = InstanceManager.Instance.ContainerList.Count;
	    checkpointCount = InstanceManager.Instance.AddModelInstancesToListFromLocators( content, 
                                                                                        @"Models/Common/CheckpointRing", 
                                                                                        gameItemsPath, 
                                                                                        "CheckpointRing", 
                                                                                        null, 
                                                                                        Matrix.CreateRotationX(MathHelper.PiOver2));
	    bonusRingCount =    InstanceManager.Instance.AddModelInstancesToListFromLocators( content, 
                                                                                        @"Models/Common/StarGold", 
                                                                                        gameItemsPath,
                                                                                        "Ring", 
                                                                                        ignoreChecpointRings, 
                                                                                        Matrix.CreateRotationX(MathHelper.PiOver2));

        ringContainerEndIndex = InstanceManager.Instance.ContainerList.Count;
        Model arrowUnit = content.Load<Model>(@"Models/Common/RingArrows");
        challengeSceneObject = new SceneObject(arrowUnit);
        challengeSceneObject.ObjectType = ObjectType.Dynamic;
        challengeSceneObject.Visibility = ObjectVisibility.RenderedAndCastShadows;
	}


	//--------------------------------------------------------------------------------------------
	public override void LoadContent(ContentManager content)
	{
		List<int> tags = new List<int>(checkpointCount + bonusRingCount);
		Model gameRingModels = content.Load<Model>(gameItemsPath);

        for (int i = 0; i < gameRingModels.Meshes.Count; ++i)
        {
            ModelMesh mesh = gameRingModels.Meshes[i];
            if (mesh.Name.Contains("CheckpointRing"))
            {
                int tag = 0;
                // checkpoint rings have a number (2 digit) attached to the name to indicate their tag
                // A name that ends at "Ring" has no number and keeps tag 0.
                if (!mesh.Name.EndsWith("Ring"))
                {
                    int ringIndex = mesh.Name.IndexOf("Ring");
                    string val = mesh.Name.Substring(ringIndex + 4); // find an integer part
                    if (val[0] == '.')
                    {
                        val = val.Substring(1);
                    }
                    // A suffix from the next period on, as in "10.2", is not part of the tag.
                    tag = Int32.Parse(val.Split('.')[0]);
                }

                tags.Add(tag);
            }
        }
        
        for (int i = 0; i < gameRingModels.Meshes.Count; ++i)
        {
            ModelMesh mesh = gameRingModels.Meshes[i];
            if (mesh.Name.Contains("Ring") && !mesh.Name.Contains("Checkpoint"))
            {
                int tag = 0;
                // bonus rings have a number attached to the name to indicate their tag
                // A name that ends at "Ring" has no number and keeps tag 0.
                if (!mesh.Name.EndsWith("Ring"))
                {
                    int ringIndex = mesh.Name.IndexOf("Ring");
                    string val = mesh.Name.Substring(ringIndex + 4); // find an integer part
                    if (val[0] == '.')
                    {
                        val = val.Substring(1);
                    }
                    // A suffix from the next period on, as in "10.2", is not part of the tag.
                    tag = Int32.Parse(val.Split('.')[0]);
                }

                tags.Add(tag);
            }
        }
        
        // now create the ring list
        int index = 0;
        rings = new List<Ring>(tags.Count);
        for (int i = ringContainerStartIndex; i < ringContainerEndIndex; ++i)
        {
            for (int j = 0; j < InstanceManager.Instance.ContainerList[i].InstanceCount; ++j)
            {
                Matrix transform = InstanceManager.Instance.ContainerList[i].transforms[j];
                Vector3 scale;
                Quaternion rot;
                Vector3 pos;
                transform.Decompose(out scale, out rot, out pos);

                // model front is pointing in the -z direction
                Plane plane = new Plane(Vector3.Transform(new Vector3(1.0f, 0.0f, 0.0f), transform),
                                        Vector3.Transform(new Vector3(-1.0f, 0.0f, 0.0f), transform),
                                        Vector3.Transform(new Vector3(0.0f, 1.0f, 0.0f), transform));
                
                bool checkpoint = (index < checkpointCount);

	            // The first checkpointCount instances added after ringContainerStartIndex are the
	            // checkpoint rings, so the running index marks them; tags must be collected in the
	            // same mesh order as the instances for tags[index] to line up.
	            rings.Add(new Ring(transform, plane, scale.X, tags[index], checkpoint, i, j));
                index ++;
            }
        }
        // Sorting reorders the rings along the course; every later index, including
        // checkpointRingIndices, refers to this sorted order.
        rings.Sort();
        
        // re-index
        for (int i = 0; i < rings.Count; ++i)
        {
            // Index is rewritten after sorting so each ring knows its position in the sorted list.
            rings[i].Index = i;
        }
        
        // make sure there are checkpoint rings at the start and end
        if (checkpointCount == 0)
        {
            // With no checkpoint rings the first and last rings become the start and finish,
            // giving the two checkpoints play needs.
            checkpointCount = 2;
            rings[0].CheckpointRing = true;
            rings[rings.Count - 1].CheckpointRing = true;
        }
        else if (checkpointCount == 1)
        {
            if (rings[0].CheckpointRing)
            {
                rings[rings.Count - 1].CheckpointRing = true;
            }
            else if (rings[rings.Count - 1].CheckpointRing)
            {
                rings[0].CheckpointRing = true;
            }
            else
            {
                // A lone checkpoint inside the course gets both a start and a finish added.
                rings[0].CheckpointRing = true;
                rings[rings.Count - 1].CheckpointRing = true;
                checkpointCount = 3;
            }
            
            // A single ring can only be one checkpoint; otherwise the added start or end ring
            // makes two, and a start and a finish both added make three.
            if (rings.Count == 1)
            {
                checkpointCount = 1;
            }
            else if (checkpointCount == 1)
            {
                checkpointCount = 2;
            }
        }
        // The array is sized from the count before it is reset to zero and reused as the fill
        // position below.
        checkpointRingIndices = new int[checkpointCount];

        // reset game state
        currentCheckpoint = 0;
        previousCheckpoint = -1;
        lastCheckpointRingTime = 0.0f;
		
		// make an index buffer of checkpoint ring indices
		checkpointCount = 0;
		// The length bound stops the fill once the array is full, even if more rings are flagged
		// as checkpoints.
		for (int i = 0; i < rings.Count && checkpointCount < checkpointRingIndices.Length; ++i)
		{
			if (rings[i].CheckpointRing)
			{
				checkpointRingIndices[checkpointCount] = i;
				checkpointCount++;
			}
		}
		
		// hide all rings appropriately
		int showIndex = 0;
		// With two or more checkpoints the second one bounds the first stage; with one, the only
		// checkpoint is both start and end.
		if (checkpointRingIndices.Length >= 2)
		{
			showIndex = 1;
		}
		
		// we need two checkpoints to start with!
		// one to show as the start/end and one to show the next 'stage'
		for (int i = 0; i < checkpointRingIndices[showIndex]; ++i)
		{
			rings[i].Visible = true;
		}
		
		// between the two checkpoints make all non-checkpoint rings inactive
		if (showIndex > 0)
		{
		    // Bonus rings in the first stage stay visible but cannot be collected until the first
		    // checkpoint is passed.
		    for (int i = checkpointRingIndices[showIndex - 1]; i < checkpointRingIndices[showIndex]; ++i)
		    {
		        if (!rings[i].CheckpointRing)
		        {
		            rings[i].Active = false;
		        }
		    }
		}
		
		// Rings past the first stage are shrunk to zero scale so they are not drawn until their
		// stage opens; checkpoint rings stay untouched.
		for (int i = checkpointRingIndices[showIndex]; i < checkpointRingIndices[checkpointRingIndices.Length - 1]; ++i)
		{
            if (!rings[i].CheckpointRing)
            {
                rings[i].Visible = false;
                rings[i].Active = false;
                InstanceManager.Instance.ContainerList[rings[i].InstanceContainerIndex].transforms[rings[i].InstanceIndex] = Matrix.CreateScale(0.0f);
            }
		}
		
		// prime the hud compass
		challengeSceneObject.World = rings[0].Transform;

		base.LoadContent(content);
	}


	//---------------------------------------------------------------------------------------
    public override void LoadHUDContent()
    {
        // create HUD elements
        ringRushHUD = new HUDChallengeRingRush();
        HUDManager.Instance.AddElement(ringRushHUD);

        base.LoadHUDContent();
        
        // set the start position of score added
        hudScoreAdded.SetStartPosition(ringRushHUD.Rect.Left - ringRushHUD.Rect.Width, ringRushHUD.Rect.Top);
    }


	//---------------------------------------------------------------------------------------
	public override void Unload()
	{
        // clear stuff
		rings.Clear();
		rings = null;
		checkpointRingIndices = null;
		
		HUDManager.Instance.RemoveElement(ringRushHUD);
		ringRushHUD = null;

		base.Unload();
	}


	//--------------------------------------------------------------------------------------------
	public override void Reset()
	{
	    // Reset can run before LoadContent, when rings is still null.
	    if (rings == null)
	    {
	        // nothing to reset, because Load content wasn't called
	        return;
	    }
	    
		// make all rings visible
		for (int i = 0; i < rings.Count; ++i)
		{
		    // Restores every instance transform, undoing the zero scale applied to hidden or
		    // passed rings.
		    InstanceManager.Instance.ContainerList[rings[i].InstanceContainerIndex].transforms[rings[i].InstanceIndex] = rings[i].Transform;
		    rings[i].Active = true;
		    rings[i].Visible = true;
		}
		
        // reset game state
        currentCheckpoint = 0;
        previousCheckpoint = -1;
        lastCheckpointRingTime = 0.0f;
		
		// prime the hud compass
		challengeSceneObject.World = rings[0].Transform;
		// Time bonuses from checkpoints raise timeLimit during play, so it is put back to the
		// value given at construction.
		timeLimit = originalTimeLimit;
		
		int showIndex = 0;
		if (checkpointRingIndices.Length >= 2)
		{
			showIndex = 1;
		}
		
		// we need two checkpoints to start with!
		// one to show as the start/end and one to show the next 'stage'
		for (int i = 0; i < checkpointRingIndices[showIndex]; ++i)
		{
			rings[i].Visible = true;
		}
		
		// between the two checkpoints make all non-checkpoint rings inactive
		if (showIndex > 0)
		{
		    for (int i = checkpointRingIndices[showIndex - 1]; i < checkpointRingIndices[showIndex]; ++i)
		    {
		        if (!rings[i].CheckpointRing)
		        {
		            rings[i].Active = false;
		        }
		    }
		}
		
		for (int i = checkpointRingIndices[showIndex]; i < checkpointRingIndices[checkpointRingIndices.Length - 1]; ++i)
		{
            if (!rings[i].CheckpointRing)
            {
                rings[i].Visible = false;
                rings[i].Active = false;
                InstanceManager.Instance.ContainerList[rings[i].InstanceContainerIndex].transforms[rings[i].InstanceIndex] = Matrix.CreateScale(0.0f);
            }
		}

		base.Reset();
	}


	//--------------------------------------------------------------------------------------------
	protected override void PreGame(GameTime gameTime, Matrix gliderTransform, RigidBody gliderBody)
	{
		base.PreGame(gameTime, gliderTransform, gliderBody);
	}


	//--------------------------------------------------------------------------------------------
	protected override void InProgress(GameTime gameTime, Vector3 gliderVelocity, Matrix gliderTransform,
		                                Vector3 previousGliderPosition, RigidBody gliderBody, bool actionPressed)
	{
        // Running out of checkpoints means the last one has been passed.
        if (currentCheckpoint < 0 || currentCheckpoint >= checkpointRingIndices.Length)
        {
            CurrentState = ChallengeState.Completed;
            return;
        }

        // rotate rings !
        int start = 0;
        if (previousCheckpoint >= 0)
        {
            // Only rings after the last passed checkpoint up to the current one are spun and
            // tested, which keeps each frame's work to one stage.
            start = checkpointRingIndices[previousCheckpoint] + 1;
        }
        for (int i = start; i < rings.Count; ++i)
        {
            if (i > checkpointRingIndices[currentCheckpoint])
            {
                break;
            }

            Ring ringModel = rings[i];
            if (!ringModel.CheckpointRing && ringModel.Visible && ringModel.Active)
            {
                InstanceManager.Instance.ContainerList[ringModel.InstanceContainerIndex].transforms[ringModel.InstanceIndex] =
                        Matrix.CreateRotationY((float)gameTime.TotalGameTime.TotalSeconds - lastCheckpointRingTime + (i - start)) * Matrix.CreateScale(0.975f + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5.0f) * 0.05f);
                InstanceManager.Instance.ContainerList[ringModel.InstanceContainerIndex].transforms[ringModel.InstanceIndex] *= ringModel.Transform; // make it look at where we're going
            }
        }

        // a ring is 17 units high, we'll up this somewhat to allow the triggering to occur before we clip the ring rendering
        // especially given the speed at which the glider can fly
        Vector3 gliderPos = gliderTransform.Translation;
        Vector3 dif = (gliderPos - previousGliderPosition);
        // A glider that has not moved has no direction to extend the test along.
        if (dif.LengthSquared() > float.Epsilon)
        {
            dif.Normalize();
            // The test segment is pushed 18 units ahead, just over the 17 unit ring height, so a
            // pass registers before the glider clips the ring model.
            dif *= 18.0f;
            gliderPos += dif;
        }
        
        // update rings
        for (int i = start; i < rings.Count; ++i)
        {
            if (i > checkpointRingIndices[currentCheckpoint])
            {
                break;
            }
            
            Ring rm = rings[i];
            if (rm.Passed(previousGliderPosition, gliderPos))
            {
                // hide as we pass, set inactive ready to change bits
                InstanceManager.Instance.ContainerList[rm.InstanceContainerIndex].transforms[rm.InstanceIndex] = Matrix.CreateScale(0.0f);
                rm.Visible = false;
                
                if (rm.CheckpointRing)
                {
                    // player has passed a checkpoint !
                    SoundManager.Instance.PlayCue("RingBling");
                    lastCheckpointRingTime = (float)gameTime.TotalGameTime.TotalSeconds;
                    
                    // remove previous checkpointed rings
                    if (previousCheckpoint >= 0)
                    {
                        // Clears the stage just finished, including the checkpoint it started
                        // from.
                        for (int j = checkpointRingIndices[previousCheckpoint]; j < checkpointRingIndices[currentCheckpoint]; ++j)
                        {
                            rings[j].Visible = false;
                            rings[j].Active = false;
                            InstanceManager.Instance.ContainerList[rings[j].InstanceContainerIndex].transforms[rings[j].InstanceIndex] = Matrix.CreateScale(0.0f);
                        }
                    }
                    
                    previousCheckpoint = currentCheckpoint;
                    // The final checkpoint gives points but no extra time.
                    if (currentCheckpoint < checkpointRingIndices.Length - 1)
                    {
                        AddTimeToBank(CHECKPOINT_TIME_ADDED);
                    }
                    AddScoreToBank(CHECKPOINT_POINTS);
                    currentCheckpoint++;

                    // update hud
                    if (currentCheckpoint < checkpointRingIndices.Length)
                    {
                        compass.AutoShow(0.25f, 1.5f, 0.25f); // don't display too much

                        // activate the rings
                        for (int j = checkpointRingIndices[previousCheckpoint]; j < checkpointRingIndices[currentCheckpoint]; ++j)
                        {
                            if (!rings[j].CheckpointRing)
                            {
                                rings[j].Active = true;
                            }
                        }
                    }
                    
                    // After the final checkpoint there is no next stage to reveal.
                    if (currentCheckpoint + 1 >= checkpointRingIndices.Length)
                    {
                        break;
                    }
                    
                    // make next checkpoint visible, we need two checkpoints visible
                    // one that is active and one which is not
                    for (int j = checkpointRingIndices[currentCheckpoint]; j < checkpointRingIndices[currentCheckpoint + 1]; ++j)
                    {
                        rings[j].Visible = true;
                        InstanceManager.Instance.ContainerList[rings[j].InstanceContainerIndex].transforms[rings[j].InstanceIndex] = rings[j].Transform;
                    }
                    // Only one ring is handled per frame; the loop ends after a pass.
                    break;
                }

                SoundManager.Instance.PlayCue("StarCollected");
                // remove rings between checkpoint and i
                if (previousCheckpoint >= 0)
                {
                    // Bonus rings skipped on the way to ring i are removed so they cannot be
                    // collected later.
                    for (int j = checkpointRingIndices[previousCheckpoint]; j < i; ++j)
                    {
                        if (!rings[j].CheckpointRing && rings[j].Visible)
                        {
                            rings[j].Visible = false;
                            rings[j].Active = false;
                            InstanceManager.Instance.ContainerList[rings[j].InstanceContainerIndex].transforms[rings[j].InstanceIndex] = Matrix.CreateScale(0.0f);
                        }
                    }
                }
                
                AddScoreToBank(BONUS_RING_POINTS);
                AddTimeToBank(BONUS_RING_TIME_ADDED);

                break;
            }
        }

        // spin the compass around !
		challengeSceneObject.World = Matrix.CreateRotationZ((float)gameTime.TotalGameTime.TotalSeconds) *
								     Matrix.CreateScale(0.975f + ((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5.0f) * 0.05f));
        // Past the last checkpoint the arrow has nothing to point at and is hidden by zero scale.
        if (currentCheckpoint < checkpointRingIndices.Length)
        {
		    challengeSceneObject.World *= rings[checkpointRingIndices[currentCheckpoint]].Transform;
        }
        else
        {
		    challengeSceneObject.World = Matrix.CreateScale(0.0f);
        }

        base.InProgress(gameTime, gliderVelocity, gliderTransform, previousGliderPosition, gliderBody, actionPressed);
	}


	//--------------------------------------------------------------------------------------------
	protected override void Failed(GameTime gameTime, bool actionPressed, Matrix gliderTransform)
	{
		base.Failed(gameTime, actionPressed, gliderTransform);
	}


	//--------------------------------------------------------------------------------------------
	protected override void Completed(PlayerIndex? controllingPlayer, GameTime gameTime, 
			bool actionPressed, Matrix gliderTransform)
	{
		base.Completed(controllingPlayer, gameTime, actionPressed, gliderTransform);
	}


	//---------------------------------------------------------------------------------------
	protected override void ShowFlyingHUD(bool show)
	{
		ringRushHUD.Visible = show;
		base.ShowFlyingHUD(show);
	}


	//---------------------------------------------------------------------------------------
        public override void UpdateHUDInfo(HUDUpdateInfo info, BaseCamera camera, Matrix projection, 
                float screenWidth, float screenHeight)
	{
		base.UpdateHUDInfo(info, camera, projection, screenWidth, screenHeight);

        // update all targets off by default
        for (int i = 0; i < 2; ++i)
        {
            // Both compass target slots start off and only slot 0 is set again below.
            updateInfo.targetAvailable[i] = false;
        }

        // prepare default 'incase' values
        if (rings == null)
        {
            info.challengeRingsTotal = 0;
            info.challengeRingsCleared = 0;
            info.challengeScore = 0;
            return;
        }

        info.challengeRingsTotal = checkpointRingIndices.Length;
        // Cleared checkpoints equals the index of the next one, from 0 up to the total.
        info.challengeRingsCleared = currentCheckpoint;
        info.challengeScore = challengeScore;
        info.trueChallengeScore = challengeScore + ChallengeScoreBank;
        // Bonus is 100 points per second left; 12.5 seconds gives 1250.
        info.bonusScore = (long)(TimeRemaining * 100.0f);
        
        if (currentCheckpoint < 0 || currentCheckpoint >= checkpointRingIndices.Length)
        {
            return;
        }

        Vector3 nearestItemPosition = rings[checkpointRingIndices[currentCheckpoint]].Position;

        UpdateNearestCompassTarget(info, nearestItemPosition, 0,
                camera, projection, screenWidth, screenHeight);
	}
}
}
