using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Jitter;
using Jitter.Dynamics;
using Jitter.LinearMath;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics.Constraints;

namespace Haiku.Engine
{
	public class AvatarRagdoll
	{
		private AvatarRenderer avatarRenderer;

		// Two rigid bodies representing the spine and hips
		private const int bodyCount = 2;
		private RigidBody[] bodies;
        private int[] bonesToBodies = new int[] { 0 };
		/// <summary>
		/// Body i follows bone bodiesToBones[i]: torso on bone 0, hips on bone 2.
		/// </summary>
		private int[] bodiesToBones = new int[] { 0, 2 };
		private int[][] bonesInBodies = new int[bodyCount][];

		// The constraints that joins the spine ridigbody to the hips rigidbody
		private const int constraintCount = 1;
		private PointConstraint[] constraints;

		// Dimensions of the box to place on the Avatar's torso
		private Vector3[] bodySizes;
		private Vector3[] bodyOffsets;

		// Stores world and local-space transforms for every Avatar bone
		private List<Matrix> avatarWorldTransforms;
		private List<Matrix> avatarLocalTransforms;

		// Local-space transforms produced by AnimationController
		private Matrix[] animationTransforms;

		// Local-space transforms passed by 3D object
		private ReadOnlyCollection<Matrix> boneTransforms;
		public ReadOnlyCollection<Matrix> BoneTransforms
		{
            get { return boneTransforms; }
		}
        private static float lerpFactor = 0.25f;
		private static float rootHipSoftness = 0.1f;
		private static float friction = 0.9f;
		private static float bounciness = 0.0f;
		private static float slowAngularVelocity = 0.5f;

		public AvatarRagdoll(AvatarRenderer avatarRenderer)
		{
			this.avatarRenderer = avatarRenderer;
			this.bodySizes = new Vector3[bodyCount] {
				new Vector3(2f, 1f, 2.5f),
				new Vector3(1f, 1f, 2f)
			};
			this.bodyOffsets = new Vector3[bodyCount] {
				new Vector3(0f, 1.25f, 0f),
				new Vector3(0.5f, -1f, 0f)
			};

			// Allocate memory to hold transform data we produce, empty of content
			avatarWorldTransforms = new List<Matrix>(AvatarRenderer.BoneCount);
			avatarLocalTransforms = new List<Matrix>(AvatarRenderer.BoneCount);
			for (int i = 0; i < AvatarRenderer.BoneCount; ++i)
			{
				avatarWorldTransforms.Add(Matrix.Identity);
				avatarLocalTransforms.Add(Matrix.Identity);
			}
			animationTransforms = new Matrix[AvatarRenderer.BoneCount];
			boneTransforms = new ReadOnlyCollection<Matrix>(animationTransforms);

			// Set-up rigid bodies
			bodies = new RigidBody[bodyCount];
			for (int i = 0; i < bodyCount; ++i)
			{
				BoxShape boxShape = new BoxShape(bodySizes[i].X, bodySizes[i].Y, bodySizes[i].Z);
				bodies[i] = new RigidBody(boxShape);
			}
			// Bones listed per body have their rotation cleared in Start so they move rigidly with
			// that body.
			bonesInBodies[0] = new int[3] {
				0,
				1,
				5
			};
			bonesInBodies[1] = new int[4] {
				2,
				6,
				11,
				21
			};

			// Set-up constraint
			constraints = new PointConstraint[constraintCount];
		}

		public void Initialise()
		{
			// Work out positions of the two rigid bodies
			for (int i = 0; i < bodyCount; ++i)
			{
                // Each body starts at its bone's bind-pose position, moved by its offset along
                // that bone's own axes; the hips box sits 0.5 right and 1 down.
                Matrix m = avatarRenderer.BindPose[bodiesToBones[i]];
                Vector3 t = m.Translation;
                t += bodyOffsets[i].X * m.Right;
                t += bodyOffsets[i].Y * m.Up;
                t += bodyOffsets[i].Z * m.Forward;
                bodies[i].Position = Conversion.ToJitterVector(t);				
			}

			// Work out positions for constraint between the two bodies
			constraints[0] = new PointConstraint(bodies[0], bodies[1],
				Conversion.ToJitterVector(Vector3.Lerp(
					Vector3.Lerp(avatarRenderer.BindPose[0].Translation, avatarRenderer.BindPose[2].Translation, lerpFactor),
					Vector3.Lerp(avatarRenderer.BindPose[2].Translation, avatarRenderer.BindPose[0].Translation, lerpFactor),
					0.5f)));
			// Both anchors sit a quarter of the way along the hip-to-spine segment from their own
			// bone, so each lies inside its own box.
			constraints[0].LocalAnchor1 = Conversion.ToJitterVector(Vector3.Lerp(avatarRenderer.BindPose[0].Translation,
					avatarRenderer.BindPose[2].Translation, lerpFactor));
			constraints[0].LocalAnchor2 = Conversion.ToJitterVector(Vector3.Lerp(avatarRenderer.BindPose[2].Translation,
					avatarRenderer.BindPose[0].Translation, lerpFactor));
			// Softness lets the joint give slightly instead of holding the two anchors rigidly
			// together.
			constraints[0].Softness = rootHipSoftness;
		}

		/// <summary>
		/// Expects initialTransforms to hold no more than BoneCount entries; the bodies are added
		/// to the collision system each call, so Reset must run before Start is called again.
		/// </summary>
		public void Start(ReadOnlyCollection<Matrix> initialTransforms, Matrix worldTransform, Vector3 impulse)
		{
			// Create a copy off the RHS initial transforms
			for (int i = 0; i < initialTransforms.Count; ++i)
			{
				animationTransforms[i] = initialTransforms[i];
			}

			// Set-up collision volumes
			for (int i = 0; i < bodyCount; ++i)
			{
				// Reset transform for every bone in the body, so they can be used to work out withing body position offset
				for (int j = 0; j < bonesInBodies[i].Length; ++j)
				{
					// Bones in a body keep only their translation; rotation is reset to identity
					// so the body's orientation alone drives them and their offsets within the
					// body are preserved.
					Vector3 pos = animationTransforms[bonesInBodies[i][j]].Translation;
					animationTransforms[bonesInBodies[i][j]] = Matrix.Identity;
					animationTransforms[bonesInBodies[i][j]].Translation = pos;
				}
			}
			IKAnimator.UpdateTransforms(avatarWorldTransforms, avatarLocalTransforms, worldTransform, avatarRenderer.BindPose, animationTransforms, avatarRenderer.ParentBones);
			for (int i = 0; i < bodyCount; ++i)
			{
				bodies[i].Position = Conversion.ToJitterVector(avatarWorldTransforms[bodiesToBones[i]].Translation);
				bodies[i].Orientation = Conversion.ToJitterMatrix(avatarWorldTransforms[bodiesToBones[i]]);
				// Deactivation is turned off so the bodies keep reacting to the force added in
				// Update even when nearly at rest.
				bodies[i].AllowDeactivation = false;
				bodies[i].Friction = friction;
				bodies[i].Restitution = bounciness;
			}

			// Tell the CollisionSystem about the RigidBodies
			CollisionManager.Instance.AddRagdoll(bodies, constraints);
		}

		public void Reset()
		{
			// Flush form CollisionSystem
			CollisionManager.Instance.RemoveRagdoll(bodies, constraints);
		}

		/// <summary>
		/// Returns the torso body's world transform, which serves as the avatar's root transform
		/// for this frame.
		/// </summary>
		public Matrix Update(GameTime gameTime)
		{
			// Take the root transform from the torso rigidbody and apply gravity to the bodies
			Matrix m = Conversion.ToXNAMatrix(bodies[0].Orientation);
			m.Translation = Conversion.ToXNAVector(bodies[0].Position);
			for (int i = 0; i < bodyCount; ++i)
			{
				// Gravity is applied as a force scaled by mass, giving an acceleration of 9.81
				// downward whatever each box weighs; it must be re-added every frame.
				bodies[i].AddForce(new JVector(0f, -9.81f * bodies[i].Mass, 0f));
			}

			// Update bone transforms
			IKAnimator.UpdateTransforms(avatarWorldTransforms, avatarLocalTransforms, m, avatarRenderer.BindPose, animationTransforms, avatarRenderer.ParentBones);

			// Inverse of the torso's world transform, used to express each body's world pose
			// relative to the root that was passed to UpdateTransforms.
			Matrix w = Matrix.Invert(m);
			for (int i = 0; i < bodyCount; ++i)
			{
				// Angular velocity is halved every frame, so a spin of 4 drops to 2, then 1,
				// keeping the bodies from tumbling.
				bodies[i].AngularVelocity *= slowAngularVelocity;
				Matrix m2 = Conversion.ToXNAMatrix(bodies[i].Orientation);
				m2.Translation = Conversion.ToXNAVector(bodies[i].Position);
				avatarWorldTransforms[bodiesToBones[i]] = m2;
				avatarLocalTransforms[bodiesToBones[i]] = avatarWorldTransforms[bodiesToBones[i]] * w;
				// Removing the bind pose turns the local transform back into an animation
				// transform, the form UpdateTransforms expects next frame; index 0 maps to the
				// root, so its result is relative to itself.
				animationTransforms[bodiesToBones[i]] = avatarLocalTransforms[bodiesToBones[i]] * Matrix.Invert(avatarRenderer.BindPose[bodiesToBones[i]]);
			}

			return m;
		}
	}
}
