/*
 * Keeps one Jitter physics world behind a singleton, builds its static ground and prop collision
 * from level data, and answers raycast and height queries against that world. Ground comes from
 * either an XNA model's triangles or the HeightMap stored in the model's Tag. Each
 * CreateTerrainCollision overload adds props differently: as heights stamped into the grid, as
 * per-instance triangle meshes, or as cone-and-cylinder compounds. Proxy bodies, ragdolls and
 * constraints go in through thin wrappers, and Update advances the world. The terrain body,
 * terrainTags and heightMap are set by a CreateTerrainCollision call and read by the raycast
 * filters and GetVerticalDistanceToTerrain, so one of those overloads has to run before terrain
 * queries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Jitter;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.Dynamics.Constraints;
using Jitter.Dynamics.Joints;
using Jitter.LinearMath;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

using HeightMapShared;

namespace Haiku.Engine
{
    public class CollisionManager
    {
        /// <summary>
        /// Length in world units of the downward probe in GetVerticalDistanceToTerrain. It is also
        /// the value returned when that probe hits nothing or when the point is at or below the
        /// heightmap surface.
        /// </summary>
        public const float MAX_RAYLENGTH = 10000;
        /// <summary>
        /// Yaw threshold in radians (0.001 rad is about 0.057 degrees). Below it a prop counts as
        /// unrotated, so EmbedForRotation and RotateHeightMap are skipped for it.
        /// </summary>
        private const float VERY_SMALL_ANGLE = 1f / 1000f;

        /// <summary>
        /// Factors for the tree compound in the props-only CreateTerrainCollision overload, each
        /// multiplied by the instance scale. A scale of (2, 3, 2) gives a crown cone 2.541 high
        /// with radius 0.708, and a trunk 1.764 high with radius 0.174 whose center sits 1.5 below
        /// the body center.
        /// </summary>
        private const float CONE_TREE_COLLISION_YOFFSET = 0.588f;
        private const float CONE_TREE_COLLISION_HEIGHT_MULT = 0.847f;
        private const float CONE_TREE_COLLISION_RADIUS_MULT = 0.354f;
        private const float CONE_TREE_COLLISION_TRUNK_HEIGHT = 0.588f;
        private const float CONE_TREE_COLLISION_TRUNK_RADIUS = 0.087f;
        private const float CONE_TREE_COLLISION_TRUNK_VERTICAL_OFFSET = -0.5f;


        /// <summary>
        /// Built during type initialization. Because the constructor is private, Instance is the
        /// only way to reach the world.
        /// </summary>
        private static readonly CollisionManager instance = new CollisionManager();


        /// <summary>
        /// The world is built on the same CollisionSystem object that is kept in collision, so
        /// raycasts through collision see every body added to the world.
        /// </summary>
        World world;
        CollisionSystem collision;
        /// <summary>
        /// Static ground body. It is replaced by every CreateTerrainCollision call and set to null
        /// by RemoveTerrainCollision.
        /// </summary>
        RigidBody terrain;
        /// <summary>
        /// Integer tags that RaycastOnlyTerrainCallback accepts as ground besides the terrain body
        /// itself. Bodies created in this class are given only the first entry.
        /// </summary>
        int[] terrainTags;
        /// <summary>
        /// Both delegates are built once in the constructor from the callback methods and reused by
        /// every raycast, so queries create no new delegate each time.
        /// </summary>
        RaycastCallback cachedTerrainOnlyCallback;
        RaycastCallback cachedRayCastIgnoreBodyCallback;
        /// <summary>
        /// Read-only constraint list taken once from the world in the constructor and scanned by
        /// AreBodiesConstrained.
        /// </summary>
        ReadOnlyCollection<Constraint> constraints;
        /// <summary>
        /// Set from model.Tag. When it is non-null, GetVerticalDistanceToTerrain reads heights from
        /// it directly instead of casting a ray.
        /// </summary>
        HeightMap heightMap;    // can be null
        /// <summary>
        /// Minimum of the raw grid heights, computed only in the heightmap branches. Prop stamps
        /// merge with Math.Max, so they never lower it. It is used as the ground level for points
        /// outside the grid.
        /// </summary>
        float lowestTerrainHeight;


        /// <summary>
        /// For temp use in RaycastIgnoreBody().
        /// </summary>
        RigidBody rayCastIgnoreBody;


        /// <summary>
        /// When false, Update does nothing, RayCast returns 0 and GetVerticalDistanceToTerrain
        /// returns 200, none of them touching the world.
        /// </summary>
        private bool doCollisionUpdate = true;
        public bool DoCollisionUpdate
        {
            get { return doCollisionUpdate; }
        }

        private CollisionManager()
        {
            // Sweep-and-prune broad phase, shared by the world and by the raycast methods below.
            collision = new CollisionSystemSAP();

            world = new World(collision, 64, 32, 2, 8);
            // Lets bodies that come to rest be deactivated by the world. Every static body built
            // here sets the same flag on itself.
            world.AllowDeactivation = true;
            // With zero gravity the world adds no constant acceleration, so any body motion has to
            // come from velocities or forces that callers set.
            world.Gravity = JVector.Zero;
            world.SetIterations(3, 3);
            // Captured here once; AreBodiesConstrained iterates this collection rather than asking
            // the world again.
            constraints = world.Constraints;

            cachedTerrainOnlyCallback = RaycastOnlyTerrainCallback;
            cachedRayCastIgnoreBodyCallback = RaycastIgnoreBodyCallback;
        }


        /// <summary>
        /// The single shared manager; all callers reach the same world and the same terrain state
        /// through it.
        /// </summary>
        public static CollisionManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Exposes the broad phase so callers can run their own queries against every body in the
        /// world.
        /// </summary>
        public CollisionSystem Collision
        {
            get { return collision; }
        }

        #region Terrain Collision CreationCode

        #region Heightmap Based
        /// <summary>
        /// Builds the ground from the model. If model.Tag holds a HeightMap, heights are copied
        /// into a TerrainShape, and first every prop instance that has its own heightmap is stamped
        /// into the grid. Otherwise the model's triangles become a static mesh and the prop lists
        /// are not read. Stamped values are also written back into heightMap.heights, which is the
        /// object held by model.Tag, so later grid lookups include the props.
        /// </summary>
        public void CreateTerrainCollision(Microsoft.Xna.Framework.Graphics.Model model,
            List<InstanceContainer> props, List<HeightMap> propHeightMaps, // so we can determine holes in the terrain
            Matrix worldScale, params int[] terrainTags)
        {
            // Stored first so the raycast filter uses the new tags. The array needs at least one
            // element because [0] is read below; an empty one throws IndexOutOfRangeException.
            this.terrainTags = terrainTags;

            JOctree octree = null;


            // A null Tag selects the triangle-mesh path. A Tag of any type other than HeightMap
            // makes this cast throw.
            heightMap = (HeightMap)model.Tag; // gets set by heightmap builder
            if (heightMap == null)
            {
                // create a static triangle mesh for the ground
                List<JVector> vertices = new List<JVector>();
                List<JOctree.TriangleVertexIndices> indices = new List<JOctree.TriangleVertexIndices>();
                // Vertices come back already transformed by bone transforms and worldScale, which
                // is why the body is placed at the origin.
                ExtractVertexAndIndexLists(vertices, indices, model, worldScale);
                octree = new JOctree(vertices, indices);
                TriangleMeshShape triangleShape = new TriangleMeshShape(octree);
                terrain = new RigidBody(triangleShape);
                terrain.AllowDeactivation = true;
                terrain.Position = new JVector(0, 0, 0);
                terrain.IsStatic = true;
                terrain.Tag = terrainTags[0]; // test
                this.world.AddBody(terrain);
            }
            else
            {
                // create a terrain shape
                float[,] heights = new float[heightMap.xLength, heightMap.zLength];
                // Starts at float.MaxValue so the first sample always replaces it.
                lowestTerrainHeight = float.MaxValue;
                for (int z = 0; z < heightMap.zLength; z++)
                {
                    for (int x = 0; x < heightMap.xLength; x++)
                    {
                        // The HeightMap is stored row by row along x (index z * xLength + x),
                        // while TerrainShape takes [x, z]. For example, with xLength 4, the sample
                        // at x=1, z=2 is heights[9].
                        float h = heightMap.heights[(z * heightMap.xLength) + x];
                        heights[x, z] = h;
                        if (h < lowestTerrainHeight)
                        {
                            lowestTerrainHeight = h;
                        }
                    }
                }

                // hm walks propHeightMaps in the same flattened order as props and their
                // instances, so the list needs one entry per instance (nulls allowed). If it is
                // shorter than the total instance count, indexing past its end throws.
                if (propHeightMaps.Count > 0) // update collision with information from props that have
                {                           // their own collision meshes
                    int hm = 0; // index
                    for (int i = 0; i < props.Count; i++)
                    {
                        for (int j = 0; j < props[i].InstanceCount; j++)
                        {
                            HeightMap hmap = propHeightMaps[hm];
                            if (hmap != null)
                            {
                                // decompose transforms
                                Vector3 pos = Vector3.Zero;
                                Vector3 scale = Vector3.One;
                                Quaternion rot = Quaternion.Identity;
                                // Splits the instance matrix into scale, rotation and translation.
                                // Scale is applied to the heights here and to the grid's extent
                                // further down; translation is applied after resampling.
                                props[i].transforms[j].Decompose(out scale, out rot, out pos);

                                // scale heights
                                float[] h = new float[hmap.xLength * hmap.zLength];
                                float smallestHeight = float.MaxValue;
                                for (int hx = 0; hx < h.Length; hx++)
                                {
                                    // Vertical scale is baked into each height. smallestHeight
                                    // then becomes the fill value for cells exposed by rotation,
                                    // so padding never rises above the prop's own lowest point.
                                    h[hx] = hmap.heights[hx] * scale.Y;

                                    if (h[hx] < smallestHeight)
                                    {
                                        smallestHeight = h[hx];
                                    }
                                }


                                // get the yaw-pitch-roll of the instance transform
                                Matrix rotMat = Matrix.CreateFromQuaternion(rot);
                                float yaw, pitch, roll;
                                // Only the yaw of the instance rotation is applied to the grid,
                                // and its sign is flipped before rotating.
                                MatrixHelper.ToYawPitchRoll(rotMat, out yaw, out pitch, out roll);
                                // These describe the unrotated grid and stay in use unless the yaw
                                // exceeds VERY_SMALL_ANGLE.
                                float[] heightsAfterRotation = h;
                                int afterRotationHMapX = hmap.xLength;
                                int afterRotationHMapZ = hmap.zLength;
                                float afterRotationXOffset = hmap.xOffset;
                                float afterRotationZOffset = hmap.zOffset;
                                yaw = -yaw;



                                // rotate heights
                                if (Math.Abs(yaw) > VERY_SMALL_ANGLE)
                                {
                                    // embed before rotation
                                    float[] embeddedHeights = EmbedForRotation(
                                        h, // source height array
                                        hmap.xLength, hmap.zLength, // original heightmap dims
                                        yaw, // angle for rotation
                                        smallestHeight, // height to embed
                                        out afterRotationHMapX, out afterRotationHMapZ // width and height of embedded heights
                                        );

                                    // now rotate
                                    heightsAfterRotation = RotateHeightMap(
                                        embeddedHeights, // source heights
                                        afterRotationHMapX, afterRotationHMapZ, // dims of embedded heights
                                        yaw, // rotation angle
                                        smallestHeight // value to pad blank pixels with
                                        );

                                    // update offsets
                                    afterRotationXOffset = hmap.xOffset - ((afterRotationHMapX - hmap.xLength) * hmap.xScale * 0.5f);
                                    // Rotation grows the grid by (new - old) cells, centered on
                                    // the original, so each offset moves back by half that growth
                                    // in world units. For example, going from 10 to 14 cells with
                                    // xScale 0.5 moves xOffset back by 1.0.
                                    afterRotationZOffset = hmap.zOffset - ((afterRotationHMapZ - hmap.zLength) * hmap.zScale * 0.5f);
                                }

                                // calculate width and height in world-space after scaling
                                float scaledWidth = afterRotationHMapX * hmap.xScale * scale.X;
                                // World-space extent of the prop grid is cells × prop cell size ×
                                // instance scale. For example, 14 cells × 0.5 × 2 = 14 units.
                                float scaledHeight = afterRotationHMapZ * hmap.zScale * scale.Z;

                                // find the right width and height number of heights
                                int translatedHMapX = (int)Math.Round(scaledWidth / heightMap.xScale);
                                // The extent is converted to terrain cells and rounded to the
                                // nearest integer. The 14-unit example at terrain xScale 1 becomes
                                // 14 cells, so the resample below brings the prop to the terrain's
                                // resolution.
                                int translatedHMapZ = (int)Math.Round(scaledHeight / heightMap.zScale);

                                // interpolate heights
                                float[,] interpolatedHeights = null;

                                // Bilinear resample that also switches from the flat row-by-row
                                // layout to the [x, z] layout used by heights.
                                ResampleHeightMap(
                                    heightsAfterRotation, // source heights (possibly rotated)
                                    afterRotationHMapX, afterRotationHMapZ, // source dimensions
                                    out interpolatedHeights, // output heights
                                    translatedHMapX, translatedHMapZ); // target dimensions

                                // shift by position.y
                                for (int hz = 0; hz < translatedHMapZ; hz++)
                                {
                                    for (int hx = 0; hx < translatedHMapX; hx++)
                                    {
                                        // Instance translation is added only after resampling,
                                        // putting the stamped heights in world space.
                                        interpolatedHeights[hx, hz] += pos.Y;
                                    }
                                }


                                // figure out the start x and z
                                float startX = pos.X - heightMap.xOffset;
                                // Gives the prop grid's origin relative to the terrain grid's
                                // origin, first in world units and then in terrain cells. For
                                // example, pos.X 20, terrain xOffset -100 and prop xOffset -2.5 at
                                // scale 2 give 20 + 100 - 5 = 115 units, which is cell 115 at
                                // xScale 1.
                                float startZ = pos.Z - heightMap.zOffset;
                                startX += (afterRotationXOffset * scale.X);
                                startZ += (afterRotationZOffset * scale.Z);
                                // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5
                                // becomes 4.
                                int translatedStartX = (int)Math.Round(startX / heightMap.xScale);
                                int translatedStartZ = (int)Math.Round(startZ / heightMap.zScale);

                                // write back to terrain
                                for (int pz = 0, mapZ = translatedStartZ;
                                    pz < translatedHMapZ; pz++, mapZ++)
                                {
                                    for (int px = 0, mapX = translatedStartX;
                                        px < translatedHMapX; px++, mapX++)
                                    {
                                        // The stamp can only raise the ground: each covered cell
                                        // keeps the higher of the ground and the prop value, so
                                        // padding below the ground leaves it unchanged. The
                                        // stamped area has to lie inside the terrain grid; a cell
                                        // past an edge makes the array index throw
                                        // IndexOutOfRangeException.
                                        float max = Math.Max(heights[mapX, mapZ], interpolatedHeights[px, pz]);
                                        heights[mapX, mapZ] = max;

                                        // Also written into the HeightMap so the direct lookup in
                                        // GetVerticalDistanceToTerrain sees the prop.
                                        heightMap.heights[(mapZ * heightMap.xLength) + mapX] = max;
                                    }
                                }


                            }
                            // Advanced for every instance, including those with a null heightmap,
                            // so the next instance reads its own entry.
                            hm++;
                        }
                    }

                }


                // have terrain shape
                TerrainShape terrainShape = new TerrainShape(heights, heightMap.xScale, heightMap.zScale);
                // The body is placed at the heightmap's x and z offsets with y at 0, matching the
                // offsets subtracted by the grid lookup in GetVerticalDistanceToTerrain.
                terrain = new RigidBody(terrainShape);

                terrain.AllowDeactivation = true;
                terrain.Position = new JVector(heightMap.xOffset, 0, heightMap.zOffset);
                terrain.IsStatic = true;
                terrain.Tag = terrainTags[0]; // test
                this.world.AddBody(terrain);
            }

            // Applied after the branch so whichever ground body was built gets zero friction and
            // restitution.
            terrain.Friction = 0;
            terrain.Restitution = 0;
        }



        /// <summary>
        /// Bilinear resampler. source is a flat sourceWidth × sourceHeight grid stored row by row,
        /// and destination is returned as [x, y]. Each destination cell maps to source position (x
        /// * xratio, y * yratio) and blends the four surrounding samples by the fractional parts.
        /// For example, 4 columns resampled to 8 gives xratio 0.5, so x=3 reads position 1.5 and
        /// averages columns 1 and 2.
        /// </summary>
        private void ResampleHeightMap(float[] source, int sourceWidth, int sourceHeight,
            out float[,] destination, int destinationWidth, int destinationHeight)
        {
            double xratio = (double)sourceWidth / (double)destinationWidth;
            double yratio = (double)sourceHeight / (double)destinationHeight;
            destination = new float[destinationWidth, destinationHeight];
            double xPtr = 0f;
            double yPtr = 0f;
            for (int y = 0; y < destinationHeight; y++)
            {
                for (int x = 0; x < destinationWidth; x++)
                {
                    // The fractional parts are the weights: 0 takes only the Floor sample, and 0.5
                    // weights both neighbours equally.
                    double xx = xPtr - Math.Floor(xPtr);
                    double yy = yPtr - Math.Floor(yPtr);

                    // At the last column or row the Ceiling neighbour would fall outside the
                    // source, so the Floor sample is used in its place. For example, width 4
                    // resampled to 5 gives ratio 0.8, and x=4 lands at 3.2, whose ceiling 4 is out
                    // of range. When both axes overflow, this branch reduces to the single corner
                    // sample.
                    if (Math.Ceiling(xPtr) >= sourceWidth && Math.Ceiling(yPtr) >= sourceHeight) // edge pixel case
                        destination[x, y] = (float)(
                            (source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Floor(xPtr))] * (1f - yy) +
                            source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Floor(xPtr))] * yy) * (1f - xx) +
                            (source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Floor(xPtr))] * (1f - yy) +
                            source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Floor(xPtr))] * yy) * xx);
                    else if (Math.Ceiling(xPtr) >= sourceWidth)
                        destination[x, y] = (float)(
                            (source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Floor(xPtr))] * (1f - yy) +
                            source[(int)(Math.Ceiling(yPtr) * sourceWidth + Math.Floor(xPtr))] * yy) * (1f - xx) +
                            (source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Floor(xPtr))] * (1f - yy) +
                            source[(int)(Math.Ceiling(yPtr) * sourceWidth + Math.Floor(xPtr))] * yy) * xx);
                    else if (Math.Ceiling(yPtr) >= sourceHeight)
                        destination[x, y] = (float)(
                            (source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Floor(xPtr))] * (1f - yy) +
                            source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Floor(xPtr))] * yy) * (1f - xx) +
                            (source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Ceiling(xPtr))] * (1f - yy) +
                            source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Ceiling(xPtr))] * yy) * xx);

                    else // normal case
                        destination[x, y] = (float)(
                            (source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Floor(xPtr))] * (1f - yy) +
                            source[(int)(Math.Ceiling(yPtr) * sourceWidth + Math.Floor(xPtr))] * yy) * (1f - xx) +
                            (source[(int)(Math.Floor(yPtr) * sourceWidth + Math.Ceiling(xPtr))] * (1f - yy) +
                            source[(int)(Math.Ceiling(yPtr) * sourceWidth + Math.Ceiling(xPtr))] * yy) * xx);

                    // The source position advances by the ratio for each destination cell.
                    xPtr += xratio;
                }
                yPtr += yratio;
                // Resets the x position so each destination row starts again at source column 0.
                xPtr = 0f;
            }
        }


        /// <summary>
        /// Places a grid, centered, inside a larger one that fills with defaultHeight and is big
        /// enough to hold it after rotation by angle. It returns the new dimensions through wnew
        /// and hnew. Below VERY_SMALL_ANGLE it returns a width × height array filled only with
        /// defaultHeight; the caller in this class invokes it only above that threshold.
        /// </summary>
        private float[] EmbedForRotation(float[] pixs, int width, int height, float angle, float defaultHeight,
            out int wnew, out int hnew)
        {
            if (Math.Abs(angle) < VERY_SMALL_ANGLE)
            {
                float[] nopixs = new float[width * height];
                for (int i = 0; i < width * height; i++)
                {
                    nopixs[i] = defaultHeight;
                }
                wnew = width;
                hnew = height;
                return nopixs;
            }

            double cosa = Math.Cos(angle);
            double sina = Math.Sin(angle);
            double wRot = width;
            double hRot = height;

            // calculate endpoint extremes under rotation so can understand why bounding box won't cover
            // entire image:

            //            C                                   D
            //      E                                                    F
            //                      B                      A
            //          o    o                                        o
            //                    o    o
            //                          o    o

            // A is top right, placed origin, our bounding box in the heightmap xz plane (but continuing to call it C#-style image) extends from (0,0) to (width,height) because we've appled the translation
            //translate A to 0,0 --> i.e. we place it on origin, so bounding box (sorta) extends pos x then pos y --> from origin, BBOX is to the right and down

            // B is bottom left, consider after rotation, BBOX extends from rotated B to its mirror in xz plane relative to original B
            // C is topmost
            // D is rightmost
            // E is leftmost
            // F is bottommost

            // we want the endpoints of the intervals on the x and y axes using rotated points B, C, E and F

            // Now, BF = BE = CD = CF = width
            // FC = DA = BA = BE = height

            // BF on x axis, CD on x as well, etc for interval on y

            int wnew0 = (int)Math.Abs(wRot * cosa - hRot * sina);
            // These are the absolute x and y extents of the rotated corner vectors (w, h) and (-w,
            // h). The larger of each pair, truncated to int, is the rotated bounding box.
            int wnew1 = (int)Math.Abs(-wRot * cosa - hRot * sina);
            int hnew0 = (int)Math.Abs(wRot * sina + hRot * cosa);
            int hnew1 = (int)Math.Abs(-wRot * sina + hRot * cosa);

            // For example, a 10 × 10 grid at 45 degrees gives extents 0 and 14.14, so it becomes
            // 14 × 14 after truncation.
            wnew = Math.Max(wnew0, wnew1);
            hnew = Math.Max(hnew0, hnew1);

            float[] rpixs = new float[wnew * hnew];
            for (int i = 0; i < wnew * hnew; i++)
            {
                rpixs[i] = defaultHeight; // initialize the rotated image to the default height
            }

            // copy over our pixels in, that is, embed the original image inside the new image
            // for all non-blank pixels in the rotated image
            int offsetW = (wnew - width) / 2;
            // Half the growth on each side centers the original. In the 14 × 14 example the
            // offsets are 2, so source rows and columns 0..9 land at 2..11. The second loop
            // conditions stop at the source's own size.
            int offsetH = (hnew - height) / 2;

            for (int h = offsetH, hh = 0; h < hnew - offsetH && hh < height; h++, hh++)
            {
                int rowh = h * wnew;
                int rowhh = hh * width;
                for (int w = offsetW, ww = 0; w < wnew - offsetW && ww < width; w++, ww++)
                {
                    // Both arrays are stored row by row, so row starts are h * wnew in the target
                    // and hh * width in the source.
                    rpixs[rowh + w] = pixs[rowhh + ww];
                }
            }
            return rpixs;
        }

        /// <summary>
        /// Rotates a w × h grid about its integer center by angle using nearest-neighbour inverse
        /// mapping. For each destination cell, its offset from the center is rotated to find a
        /// source cell, and the sample is truncated to int. Cells whose source falls outside the
        /// grid keep defaultValue, and the output has the same dimensions as the input. Below
        /// VERY_SMALL_ANGLE the source array itself is returned.
        /// </summary>
        private float[] RotateHeightMap(float[] source, int w, int h, float angle, float defaultValue)
        {

            int xcenter = w / 2;
            int ycenter = h / 2;

            if (Math.Abs(angle) < VERY_SMALL_ANGLE)
                return source;

            // destination
            float[] heights = new float[w * h];
            for (int i = 0; i < w * h; i++)
            {
                heights[i] = defaultValue;
            }

            float s = (float)Math.Sin(angle);
            float c = (float)Math.Cos(angle);

            int xmax = w - 1;
            int ymax = h - 1;

            float heightSample;
            for (int y = 0; y < h; y++)
            {
                int row = y * w;
                // Offsets are measured as center minus position, so at angle 0 the formulas below
                // map back to xs = x and ys = y.
                int ry = ycenter - y;
                for (int x = 0; x < w; x++)
                {
                    int rx = xcenter - x;

                    // For example, with w = h = 14 (center 7) and a quarter turn, destination (7,
                    // 0) has rx 0 and ry 7, giving xs = 0 and ys = 7, so it copies source (0, 7).
                    int xs = xcenter + (int)(-rx * c - ry * s);
                    if (xs < 0 || xs > xmax)
                        continue;

                    int ys = ycenter + (int)(-ry * c + rx * s);
                    if (ys < 0 || ys > ymax)
                        continue;

                    heightSample = source[ys * w + xs];

                    heights[row + x] = heightSample;
                }
            }

            return heights;
        }
        #endregion



        /// <summary>
        /// Builds the ground the same way as the heightmap path, without stamping, then adds a
        /// separate static triangle-mesh body for every prop instance that has a CollisionMesh.
        /// instanceCollisionMeshes is read in the flattened order of props and their instances and
        /// needs one entry per instance, with nulls skipped but still counted.
        /// </summary>
        public void CreateTerrainCollision(Microsoft.Xna.Framework.Graphics.Model model,
            List<InstanceContainer> props, List<CollisionMesh> instanceCollisionMeshes,
            Matrix worldScale, params int[] terrainTags)
        {
            this.terrainTags = terrainTags;

            JOctree octree = null;


            heightMap = (HeightMap)model.Tag; // gets set by heightmap builder
            if (heightMap == null)
            {
                // create a static triangle mesh for the ground
                List<JVector> vertices = new List<JVector>();
                List<JOctree.TriangleVertexIndices> indices = new List<JOctree.TriangleVertexIndices>();
                ExtractVertexAndIndexLists(vertices, indices, model, worldScale);
                octree = new JOctree(vertices, indices);
                TriangleMeshShape triangleShape = new TriangleMeshShape(octree);
                terrain = new RigidBody(triangleShape);
                terrain.AllowDeactivation = true;
                terrain.Position = new JVector(0, 0, 0);
                terrain.IsStatic = true;
                terrain.Tag = terrainTags[0]; // test
                this.world.AddBody(terrain);
            }
            else
            {
                // create a terrain shape
                float[,] heights = new float[heightMap.xLength, heightMap.zLength];
                lowestTerrainHeight = float.MaxValue;
                for (int z = 0; z < heightMap.zLength; z++)
                {
                    for (int x = 0; x < heightMap.xLength; x++)
                    {
                        float h = heightMap.heights[(z * heightMap.xLength) + x];
                        heights[x, z] = h;
                        if (h < lowestTerrainHeight)
                        {
                            lowestTerrainHeight = h;
                        }
                    }
                }

                // have terrain shape
                TerrainShape terrainShape = new TerrainShape(heights, heightMap.xScale, heightMap.zScale);
                terrain = new RigidBody(terrainShape);

                terrain.AllowDeactivation = true;
                terrain.Position = new JVector(heightMap.xOffset, 0, heightMap.zOffset);
                terrain.IsStatic = true;
                terrain.Tag = terrainTags[0]; // test
                this.world.AddBody(terrain);
            }

            // Counts all instances first. With none, the mesh list is never read.
            int instanceCount = 0;
            for (int i = 0; i < props.Count; i++)
            {
                for (int j = 0; j < props[i].InstanceCount; j++)
                {
                    instanceCount++;
                }
            }

            // for each instance, create collision object with mesh from props, or some other default mesh
            if (instanceCount > 0)
            {
                instanceCount = 0;
                for (int i = 0; i < props.Count; i++)
                {
                    for (int j = 0; j < props[i].InstanceCount; j++)
                    {
                        // A running counter across every prop and instance, matching the order in
                        // which instanceCollisionMeshes is read.
                        CollisionMesh instanceMesh = instanceCollisionMeshes[instanceCount];

                        if (instanceMesh != null)
                        {
                            // decompose transform for prop
                            Vector3 pos = Vector3.Zero;
                            Vector3 scale = Vector3.One;
                            Quaternion rot = Quaternion.Identity;
                            props[i].transforms[j].Decompose(out scale, out rot, out pos);


                            // Only scale is baked into the vertices. Rotation and translation go
                            // on the body, so the mesh turns about the prop's local origin.
                            Matrix worldScale2 = Matrix.CreateScale(scale);

                            // extract verts
                            List<JVector> vertices = new List<JVector>(instanceMesh.vertices.Count);
                            for (int vi = 0; vi < instanceMesh.vertices.Count; vi++)
                            {
                                vertices.Add(
                                    Conversion.ToJitterVector(
                                        Vector3.Transform(instanceMesh.vertices[vi], worldScale2)));
                            }

                            List<JOctree.TriangleVertexIndices> indices =
                                    new List<JOctree.TriangleVertexIndices>(instanceMesh.indices.Count);
                            // Indices are taken three at a time in the mesh's own winding order;
                            // ExtractVertexAndIndexLists, by contrast, reverses each triangle. The
                            // count is expected to be a multiple of three, otherwise indi + 2
                            // reads past the end.
                            for (int indi = 0; indi < instanceMesh.indices.Count; indi += 3)
                            {
                                JOctree.TriangleVertexIndices ind =
                                        new JOctree.TriangleVertexIndices();
                                ind.I0 = instanceMesh.indices[indi];
                                ind.I1 = instanceMesh.indices[indi + 1];
                                ind.I2 = instanceMesh.indices[indi + 2];

                                indices.Add(ind);
                            }


                            JOctree tree = new JOctree(vertices, indices);
                            TriangleMeshShape triMesh = new TriangleMeshShape(tree);
                            RigidBody inst = new RigidBody(triMesh);

                            inst.AllowDeactivation = true;
                            inst.Position = Conversion.ToJitterVector(pos);
                            inst.Orientation = Conversion.ToJitterMatrix(
                                Matrix.CreateFromQuaternion(rot));
                            inst.IsStatic = true;
                            inst.Tag = terrainTags[0]; // test
                            inst.Friction = 0;
                            inst.Restitution = 0;
                            // Each prop body gets the same tag, friction and restitution as the
                            // ground, so the terrain-only raycast also hits it.
                            this.world.AddBody(inst);

                        }


                        instanceCount++;
                    }
                }
            }



            terrain.Friction = 0;
            terrain.Restitution = 0;
        }




        /// <summary>
        /// Builds the ground as in the other overloads, then gives every instance of every prop a
        /// static compound of a cone crown over a cylinder trunk. The compound is sized by the
        /// instance scale and placed at its position and rotation; no per-prop shape data is used.
        /// </summary>
        public void CreateTerrainCollision(Microsoft.Xna.Framework.Graphics.Model model, List<InstanceContainer> props, Matrix worldScale, params int[] terrainTags)
        {
            this.terrainTags = terrainTags;

            JOctree octree = null;


            heightMap = (HeightMap)model.Tag; // gets set by heightmap builder
            if (heightMap == null)
            {
                // create a static triangle mesh for the ground
                List<JVector> vertices = new List<JVector>();
                List<JOctree.TriangleVertexIndices> indices = new List<JOctree.TriangleVertexIndices>();
                ExtractVertexAndIndexLists(vertices, indices, model, worldScale);
                octree = new JOctree(vertices, indices);
                TriangleMeshShape triangleShape = new TriangleMeshShape(octree);
                terrain = new RigidBody(triangleShape);
                terrain.AllowDeactivation = true;
                terrain.Position = new JVector(0, 0, 0);
                terrain.IsStatic = true;
                terrain.Tag = terrainTags[0]; // test
                this.world.AddBody(terrain);
            }
            else
            {
                // create a terrain shape
                float[,] heights = new float[heightMap.xLength, heightMap.zLength];
                lowestTerrainHeight = float.MaxValue;
                for (int z = 0; z < heightMap.zLength; z++)
                {
                    for (int x = 0; x < heightMap.xLength; x++)
                    {
                        float h = heightMap.heights[(z * heightMap.xLength) + x];
                        heights[x, z] = h;
                        if (h < lowestTerrainHeight)
                        {
                            lowestTerrainHeight = h;
                        }
                    }
                }

                // have terrain shape
                TerrainShape terrainShape = new TerrainShape(heights, heightMap.xScale, heightMap.zScale);
                terrain = new RigidBody(terrainShape);

                terrain.AllowDeactivation = true;
                terrain.Position = new JVector(heightMap.xOffset, 0, heightMap.zOffset);
                terrain.IsStatic = true;
                terrain.Tag = terrainTags[0]; // test
                this.world.AddBody(terrain);
            }

            // keep props list from Map to correspond to instances still in map
            for (int i = 0; i < props.Count; i++)
            {
                for (int j = 0; j < props[i].InstanceCount; j++)
                {
                    // decompose transform for prop
                    Vector3 pos = Vector3.Zero;
                    Vector3 scale = Vector3.One;
                    Quaternion rot = Quaternion.Identity;
                    props[i].transforms[j].Decompose(out scale, out rot, out pos);

                    // shift the instance up by 0.588 times the scaling factor in the Y direction
                    pos.Y += CONE_TREE_COLLISION_YOFFSET * scale.Y;

                    // Both radii use the larger of the x and z scales, so uneven horizontal
                    // scaling still gives a round footprint sized to the wider axis.
                    ConeShape crown = new ConeShape(
                        CONE_TREE_COLLISION_HEIGHT_MULT * scale.Y,
                        CONE_TREE_COLLISION_RADIUS_MULT * Math.Max(scale.X, scale.Z));


                    CylinderShape trunk = new CylinderShape(CONE_TREE_COLLISION_TRUNK_HEIGHT * scale.Y,
                        CONE_TREE_COLLISION_TRUNK_RADIUS * Math.Max(scale.X, scale.Z));

                    // The crown stays at the body center and the trunk is offset by -0.5 × scale.Y
                    // below it. The body itself was already raised by the y offset above.
                    CompoundShape ti = new CompoundShape(new CompoundShape.TransformedShape[]{
                        new CompoundShape.TransformedShape(crown, JMatrix.Identity,
                            JVector.Zero),
                        new CompoundShape.TransformedShape(trunk, JMatrix.Identity,
                            new JVector(0, CONE_TREE_COLLISION_TRUNK_VERTICAL_OFFSET * scale.Y, 0)),
                        });

                    // have shapes for all children
                    RigidBody inst = new RigidBody(ti);

                    inst.AllowDeactivation = true;
                    inst.Position = Conversion.ToJitterVector(pos);
                    inst.Orientation = Conversion.ToJitterMatrix(
                        Matrix.CreateFromQuaternion(rot));
                    inst.IsStatic = true;
                    inst.Tag = terrainTags[0]; // test
                    inst.Friction = 0;
                    inst.Restitution = 0;
                    this.world.AddBody(inst);

                }
            }


            terrain.Friction = 0;
            terrain.Restitution = 0;
        }




        /// <summary>
        /// Removes the ground and clears its stored tags and heightmap. world.Clear then empties
        /// the whole world, so prop bodies and any proxies, ragdolls or constraints added here are
        /// dropped too and have to be added again.
        /// </summary>
        public void RemoveTerrainCollision()
        {
            world.RemoveBody(terrain);
            terrain = null;
            terrainTags = null;
            heightMap = null;

            world.Clear();
        }
        #endregion



        #region Proxy Collision Objects

        /// <summary>
        /// Each proxy is a dynamic body at the origin (IsStatic is left unset) and is already in
        /// the world when returned. Callers move it and later pass it to RemoveRigidBody.
        /// </summary>
        public RigidBody CreateCubeRigidBody(float size)
        {
            BoxShape proxy = new BoxShape(size, size, size);

            RigidBody inst = new RigidBody(proxy);

            inst.Position = JVector.Zero;

            this.world.AddBody(inst);

            return inst;
        }

        /// <summary>
        /// Both boxes share the same center and orientation, so the shape is the union of two
        /// overlapping boxes. For example, sizes (4, 1, 1) and (1, 1, 4) give a plus-shaped
        /// footprint.
        /// </summary>
        public RigidBody CreateDoubleCubeRigidBody(float length1, float height1, float width1,
            float length2, float height2, float width2)
        {
            BoxShape b1 = new BoxShape(length1, height1, width1);
            BoxShape b2 = new BoxShape(length2, height2, width2);

            CompoundShape ti = new CompoundShape(new CompoundShape.TransformedShape[]{
                new CompoundShape.TransformedShape(b1, JMatrix.Identity,
                    JVector.Zero),
                new CompoundShape.TransformedShape(b2, JMatrix.Identity,
                    JVector.Zero),
                });

            RigidBody inst = new RigidBody(ti);

            inst.Position = JVector.Zero;

            this.world.AddBody(inst);

            return inst;
        }

        public RigidBody CreateCylinderRigidBody(float height, float radius)
        {
            CylinderShape proxy = new CylinderShape(height, radius);

            RigidBody inst = new RigidBody(proxy);

            inst.Position = JVector.Zero;

            this.world.AddBody(inst);

            return inst;
        }

        /// <summary>
        /// The second cylinder is placed at secondPillarOffset from the first, after converting the
        /// vector from XNA to Jitter.
        /// </summary>
        public RigidBody CreateDoubleCylinderRigidBody(float height1, float radius1, float height2, float radius2,
            Vector3 secondPillarOffset)
        {
            CylinderShape p1 = new CylinderShape(height1, radius1);
            CylinderShape p2 = new CylinderShape(height2, radius2);


            CompoundShape ti = new CompoundShape(new CompoundShape.TransformedShape[]{
                new CompoundShape.TransformedShape(p1, JMatrix.Identity,
                    JVector.Zero),
                new CompoundShape.TransformedShape(p2, JMatrix.Identity,
                    Conversion.ToJitterVector(secondPillarOffset)),
                });

            RigidBody inst = new RigidBody(ti);

            inst.Position = JVector.Zero;

            this.world.AddBody(inst);

            return inst;
        }

        /// <summary>
        /// Builds a triangle-mesh body from every renderable mesh of the scene object. Vertices are
        /// transformed by each mesh's World matrix, so the body stays at the origin. A mesh with
        /// 32-bit indices makes the extraction throw.
        /// </summary>
        public RigidBody CreateRigidBody(SceneObject sceneObject)
        {
            List<JVector> vertices = new List<JVector>();
            List<JOctree.TriangleVertexIndices> indices = new List<JOctree.TriangleVertexIndices>();
            ExtractVertexAndIndexLists(vertices, indices, sceneObject);
            JOctree octree = new JOctree(vertices, indices);
            TriangleMeshShape triangleShape = new TriangleMeshShape(octree);

            RigidBody inst = new RigidBody(triangleShape);

            inst.Position = new JVector(0, 0, 0);

            this.world.AddBody(inst);

            return inst;
        }

        public RigidBody CreateSphereRigidBody(float radius)
        {
            SphereShape sphere = new SphereShape(radius);

            RigidBody inst = new RigidBody(sphere);

            inst.Position = new JVector(0, 0, 0);

            this.world.AddBody(inst);

            return inst;
        }

        public void RemoveRigidBody(RigidBody body)
        {
            this.world.RemoveBody(body);
        }

        public void AddRigidBody( RigidBody body )
        {
            this.world.AddBody(body);
        }

        public void AddConstraint( Constraint constraint)
        {
            this.world.AddConstraint(constraint);
        }

        /// <summary>
        /// Bodies are added before constraints, so every constraint joins a world that already
        /// holds its bodies.
        /// </summary>
        public void AddRagdoll(RigidBody[] bodies, PointConstraint[] constraints)
        {
            for (int i = 0; i < bodies.Length; i++)
                this.world.AddBody(bodies[i]);

            for (int i = 0; i < constraints.Length; i++)
                this.world.AddConstraint(constraints[i]);
        }

        /// <summary>
        /// Removal runs in the reverse order, dropping constraints before the bodies they link.
        /// </summary>
        public void RemoveRagdoll(RigidBody[] bodies, PointConstraint[] constraints)
        {
            for (int i = 0; i < constraints.Length; i++)
                this.world.RemoveConstraint(constraints[i]);

            for (int i = 0; i < bodies.Length; i++)
                this.world.RemoveBody(bodies[i]);
        }


        #endregion



        public bool RemoveConstraint(Constraint constraint)
        {
            // Returns whatever the world reports for the removal.
            return this.world.RemoveConstraint(constraint);
        }


        // advance physics over elapsedSeconds
        public void Update(float elapsedSeconds)
        {
            // Disabled collision skips the step entirely.
            if (!doCollisionUpdate)
                return;

            // Negative time steps are ignored; a zero step still reaches the world.
            if (elapsedSeconds < 0)
                return;

            // The second argument asks the library for its multithreaded step.
            this.world.Step(elapsedSeconds, true);
        }

        #region CreatePhysicsMesh

        /// <summary>
        /// Appends every mesh part of the model to shared vertex and triangle lists. Each part's
        /// vertices are transformed by its bone's absolute transform and then worldScale. Each
        /// part's triangle indices are shifted by the number of vertices already in the list, so
        /// later parts point at their own vertices.
        /// </summary>
        private void ExtractVertexAndIndexLists(List<JVector> vertices,
            List<JOctree.TriangleVertexIndices> indices, Microsoft.Xna.Framework.Graphics.Model model, Matrix worldScale)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            // Absolute transforms combine each bone with its parents, so nested meshes land where
            // the model draws them.
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix transform = transforms[mesh.ParentBone.Index];

                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Vertices already collected from earlier parts. This count is added to this
                    // part's indices so they address the merged list.
                    int startIndex = vertices.Count;

                    Vector3[] tempVerts = new Vector3[meshPart.NumVertices];
                    // Reads the first Vector3 of each vertex record, stepping by the vertex
                    // stride. The start byte is the stream offset plus BaseVertex records.
                    mesh.VertexBuffer.GetData(
                        meshPart.StreamOffset + meshPart.BaseVertex * meshPart.VertexStride,
                        tempVerts,
                        0,
                        meshPart.NumVertices,
                        meshPart.VertexStride);

                    for (int i = 0; i != tempVerts.Length; ++i)
                    {
                        Vector3.Transform(ref tempVerts[i], ref transform, out tempVerts[i]);

                        // Bone transform first, then worldScale, so scaling applies to the model
                        // already assembled.
                        Vector3.Transform(ref tempVerts[i], ref worldScale, out tempVerts[i]);
                    }

                    for (int i = 0; i < tempVerts.Length; i++)
                    {
                        vertices.Add(new JVector(tempVerts[i].X, tempVerts[i].Y, tempVerts[i].Z));
                    }

                    ushort[] tempIndices = new ushort[meshPart.PrimitiveCount * 3];
                    // Indices are read as 16-bit values, so StartIndex * 2 is the byte offset of
                    // the part's first index.
                    mesh.IndexBuffer.GetData(meshPart.StartIndex * 2,
                          tempIndices,
                          0,
                          meshPart.PrimitiveCount * 3);


                    JOctree.TriangleVertexIndices[] tempTriangles = new JOctree.TriangleVertexIndices[meshPart.PrimitiveCount];
                    for (int i = 0; i != tempTriangles.Length; ++i)
                    {
                        // Each triangle's winding is reversed and shifted. For example, startIndex
                        // 100 and indices 0, 1, 2 give the triangle 102, 101, 100.
                        tempTriangles[i].I0 = tempIndices[i * 3 + 2] + startIndex;
                        tempTriangles[i].I1 = tempIndices[i * 3 + 1] + startIndex;
                        tempTriangles[i].I2 = tempIndices[i * 3] + startIndex;
                    }
                    indices.AddRange(tempTriangles);
                }
            }
        }

        private void ExtractVertexAndIndexLists(List<JVector> vertices,
            List<JOctree.TriangleVertexIndices> indices, SceneObject sceneObject)
        {
            foreach (RenderableMesh mesh in sceneObject.RenderableMeshes)
            {
                // Each renderable mesh carries its own world matrix, which places its vertices in
                // world space.
                Matrix transform = mesh.World;

                int startIndex = vertices.Count;

                Vector3[] tempVerts = new Vector3[mesh.VertexCount];
                mesh.VertexBuffer.GetData(mesh.VertexStreamOffset,
                    tempVerts, 0, mesh.VertexCount, mesh.VertexStride);

                for (int i = 0; i != tempVerts.Length; ++i)
                {
                    Vector3.Transform(ref tempVerts[i], ref transform, out tempVerts[i]);
                }

                for (int i = 0; i < tempVerts.Length; i++)
                {
                    vertices.Add(new JVector(tempVerts[i].X, tempVerts[i].Y, tempVerts[i].Z));
                }

                // Checked before reading, since the read below assumes two bytes per index.
                if (mesh.IndexBuffer.IndexElementSize != IndexElementSize.SixteenBits)
                    throw new Exception(string.Format("Model uses 32-bit indices, which are not supported."));

                ushort[] tempIndices = new ushort[mesh.PrimitiveCount * 3];
                mesh.IndexBuffer.GetData(mesh.ElementStart * 2,
                      tempIndices,
                      0,
                      mesh.PrimitiveCount * 3);

                JOctree.TriangleVertexIndices[] tempTriangles = new JOctree.TriangleVertexIndices[mesh.PrimitiveCount];
                for (int i = 0; i != tempTriangles.Length; ++i)
                {
                    // Same reversed winding and startIndex shift as the model overload.
                    tempTriangles[i].I0 = tempIndices[i * 3 + 2] + startIndex;
                    tempTriangles[i].I1 = tempIndices[i * 3 + 1] + startIndex;
                    tempTriangles[i].I2 = tempIndices[i * 3] + startIndex;
                }
                indices.AddRange(tempTriangles);
            }
        }

        /// <summary>
        /// Collects the vertices belonging to one instance of an instance container. It reads
        /// positions and one byte per vertex from the container's vertex buffer, keeps only
        /// vertices whose byte equals instanceIndex, and transforms them by that instance's matrix.
        /// It then appends triangles from the whole index buffer with reversed winding.
        /// </summary>
        private void ExtractVertexAndIndexLists(List<JVector> vertices,
            List<JOctree.TriangleVertexIndices> indices, InstanceContainer instances, int instanceIndex)
        {
            // Rejected up front, since the index read below assumes 16-bit values.
            if (instances.IndexBuffer.IndexElementSize != IndexElementSize.SixteenBits)
                throw new Exception(string.Format("Model uses 32-bit indices, which are not supported."));


            // have multiple transforms - this infinite scatter instance

            Matrix[] transform = new Matrix[instances.InstanceCount];
            for (int i = 0; i < instances.InstanceCount; i++)
            {
                transform[i] = instances.transforms[i];
            }

            // create vertices all in one list

            int startIndex = vertices.Count;

            int vertexCount = instances.VertexCount;

            Vector3[] tempVerts = new Vector3[vertexCount];            
            byte[] tempInstanceIndices = new byte[vertexCount];

            instances.VertexBuffer.GetData(0, tempVerts, 0, vertexCount, instances.VertexStride);
            // A second pass over the same buffer with the same stride but a different start
            // offset, taking one byte from each vertex record. Each byte is compared with
            // instanceIndex below.
            instances.VertexBuffer.GetData(79 - 20, tempInstanceIndices, 0, vertexCount, instances.VertexStride);

            for (int i = 0; i < vertexCount; i++)
            {
                // Vertices tagged with another instance are skipped, so the list grows only by
                // this instance's vertices.
                if (tempInstanceIndices[i] == instanceIndex)
                {
                    Matrix matrix = transform[(int)tempInstanceIndices[i]];

                    Vector3.Transform(ref tempVerts[i], ref matrix, out tempVerts[i]);

                    vertices.Add(new JVector(tempVerts[i].X, tempVerts[i].Y, tempVerts[i].Z));
                }
            }

            int indicesCount = instances.PrimitiveCount * 3;
            ushort[] tempIndices = new ushort[indicesCount];
                  
            // Indices are read from the start of the buffer, covering all primitives of the
            // container.
            instances.IndexBuffer.GetData(0, tempIndices, 0, indicesCount);

            JOctree.TriangleVertexIndices[] tempTriangles =
                new JOctree.TriangleVertexIndices[instances.PrimitiveCount];
            for (int i = 0; i != tempTriangles.Length; ++i)
            {
                tempTriangles[i].I0 = tempIndices[i * 3 + 2] + startIndex;
                tempTriangles[i].I1 = tempIndices[i * 3 + 1] + startIndex;
                tempTriangles[i].I2 = tempIndices[i * 3] + startIndex;
            }
            indices.AddRange(tempTriangles);
        }


        #endregion

        /// <summary>
        /// Returns true if this should be the hit body
        /// </summary>
        private bool RaycastOnlyTerrainCallback(RigidBody body, JVector normal, float fraction)
        {
            // Returning true lets the library count the body as a hit. The ground body qualifies,
            // and so does any body whose Tag, cast to int, matches a terrain tag. A non-null Tag
            // that is not a boxed int makes the cast throw InvalidCastException.
            if (body == terrain)
                return true;
            else if (body.Tag != null)
            {
                for (int i = 0; i < terrainTags.Length; i++)
                    if ((int)body.Tag == terrainTags[i])
                        return true;
            }

            return false;
        }

        private bool RaycastIgnoreBodyCallback(RigidBody body, JVector normal, float fraction)
        {
            // Every body except the one stored by the most recent RayCast call counts as a hit.
            if (body == rayCastIgnoreBody)
                return false;
            else
                return true;
        }

        /// <returns>The fraction of the specified length of the ray that we hit</returns>
        public float RayCast(Vector3 fromPosition, Vector3 direction, float length,
            RigidBody ignoreBody)
        {
            // With collision disabled, 0 is returned, the same value as a hit at the ray's start.
            if (!doCollisionUpdate)
                return 0;

            // Stored in a field because the cached callback takes no extra arguments. It stays set
            // after this call returns.
            rayCastIgnoreBody = ignoreBody;

            JVector fromJitter = Conversion.ToJitterVector(fromPosition);
            // The direction is scaled by length, so the fraction is relative to direction ×
            // length. With a unit direction and length 50, a hit 20 units away returns 0.4.
            JVector dirJitter = Conversion.ToJitterVector(direction * length);
            RigidBody body = null;
            JVector normal = JVector.Up;
            float fraction = 1.0f;

            if (collision.Raycast(fromJitter, dirJitter, cachedRayCastIgnoreBodyCallback,
                out body, out normal, out fraction))
            {
                return fraction;
            }
            else
            {
                // A miss returns 1, the same value as a hit at the far end of the ray.
                return 1;
            }
        }

        /// <summary>
        /// Does a 'ray cast' to figure out vertical distance.
        /// </summary>
        public float GetVerticalDistanceToTerrain(Vector3 position)
        {
            // With collision disabled, a fixed distance of 200 is returned.
            if (!doCollisionUpdate)
                return 200;

            if (heightMap == null)
            {
                JVector from = new JVector(position.X, position.Y, position.Z);
                // Casts straight down for MAX_RAYLENGTH units, filtered so only ground and
                // terrain-tagged bodies count.
                JVector dir = JVector.Down * MAX_RAYLENGTH;

                RigidBody body = null;
                JVector normal = JVector.Up;
                float fraction = 0;

                if (collision.Raycast(from, dir, cachedTerrainOnlyCallback,
                    out body, out normal, out fraction))
                {
                    // The fraction of the probe length converted back to world units. For example,
                    // a fraction of 0.01 is 100 units.
                    return MAX_RAYLENGTH * fraction;
                }
                else
                {
                    return MAX_RAYLENGTH;
                }
            }
            else
            {
                // this method uses the above method if there is no heightMap - the other way is way
                // faster, because the grid arrays are organized in row-major mode, rather than in 
                // column major, so the picking algorithm is jumping around in memory with regards to
                // the cache

                // x - position of person in terrain dimensions
                // z - position of person in terrain dimensions

                Vector2 pos = new Vector2(position.X - heightMap.xOffset,
                                          position.Z - heightMap.zOffset);

                // Picks the nearest grid sample. For example, with xOffset -100 and xScale 2, X =
                // -95 gives 5 / 2 = 2.5, which Math.Round turns into column 2.
                int x = (int)Math.Round(pos.X / heightMap.xScale);
                int z = (int)Math.Round(pos.Y / heightMap.zScale);

                // Points outside the grid are measured against the lowest unstamped grid height.
                if (x < 0 || x >= heightMap.xLength || z < 0 || z >= heightMap.zLength)
                    return position.Y - lowestTerrainHeight;

                float height = heightMap.heights[(z * heightMap.xLength) + x];

                // A point at or below the surface returns MAX_RAYLENGTH rather than zero or a
                // negative distance.
                if (position.Y <= height)
                    return MAX_RAYLENGTH;

                return position.Y - height;
            }
        }



        /// <summary>
        /// Position and axis are converted from XNA to Jitter vectors. The joint is created against
        /// this world and returned to the caller.
        /// </summary>
        public HingeJoint AddHingeJoint(RigidBody rigidBody_1, RigidBody rigidBody_2, Vector3 jointConnectionPosition, Vector3 jointHingeAxis)
        {
            return new HingeJoint(this.world,
                rigidBody_1, rigidBody_2, Conversion.ToJitterVector(jointConnectionPosition),
                Conversion.ToJitterVector(jointHingeAxis));
        }


        /// <summary>
        /// Returns true if a constraint connects the two bodies.
        /// </summary>
        public bool AreBodiesConstrained(RigidBody body1, RigidBody body2)
        {
            // Linear scan over all constraints. Body order doesn't matter, so a constraint between
            // A and B matches both (A, B) and (B, A).
            for (int i = 0; i < constraints.Count; i++)
            {
                Constraint constraint = constraints[i];

                if ((constraint.Body1 == body1 && constraint.Body2 == body2)
                    || (constraint.Body2 == body1 && constraint.Body1 == body2))
                {

                    return true;
                }
            }



            return false;
        }

        
    }
}
