/*
 * Loads models and places many copies of them into instance containers that the renderer can draw
 * in batches. Each Add method loads the model or models, clones the first mesh's first effect
 * once, and fills containers one after another. When the current container has no room, it is
 * built and appended to a shared list, and a new container is started that uses the same cloned
 * effect. The locator variants read positions from the meshes of a second model whose names match
 * given substrings. The list keeps growing across calls until UnloadInstanceList empties it.
 * SubmitToRender, ClearFromRender and UnloadInstanceList all walk that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Effects.Deferred;
using SynapseGaming.LightingSystem.Effects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Rendering;

namespace Haiku.Engine
{
    public class InstanceManager
    {
        private static InstanceManager instance = new InstanceManager();

        /// <summary>
        /// Collects the containers from every Add call in the order they were built. Only
        /// UnloadInstanceList removes entries, so repeated Add calls stack their containers here.
        /// </summary>
        private List<InstanceContainer> containerList = new List<InstanceContainer>();

        public static InstanceManager Instance
        {
            get
            {
                return InstanceManager.instance;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so any change a caller makes here changes what
        /// is submitted, removed and disposed.
        /// </summary>
        public List<InstanceContainer> ContainerList
        {
            get { return containerList; }
        }
        
        
        private InstanceManager()
        {
        }

        // add model instances to list.
        public void AddModelInstancesToList( ContentManager content,
            string modelFilename, int instancesToAdd, Matrix transform)
        {
            // load model and instance source data.
            Model model = content.Load<Model>(modelFilename);
            // One source object is built for the model and passed to every instance, so every
            // instance in this call uses the same geometry.
            IInstanceSourceData source = new InstanceModelSourceData(model);

            // load and clone the model effect we're supposed to use.
            DeferredObjectEffect baseEffect = (DeferredObjectEffect)model.Meshes[0].Effects[0].
                Clone(RenderManager.Instance.Graphics.GraphicsDevice);
            // The change is made on the clone, so the effect inside the loaded model is left as it
            // was. Every container created below shares this one effect object.
            baseEffect.Skinned = true;

            // build the Instance Container.
            InstanceContainer currentInstanceContainer = null;
            // If instancesToAdd is zero or negative, the loop never runs, no container is created
            // and the list is unchanged.
            for (int i = 0; i < instancesToAdd; i++)
            {
                // A new container is started on the first pass and whenever the current one
                // reports that it cannot take another instance of this source. For example, if a
                // container could hold 100 instances and 250 are asked for, this code yields three
                // containers holding 100, 100 and 50.
                if (currentInstanceContainer == null ||
                    !currentInstanceContainer.HasSpaceForInstance(source))
                {
                    // build and submit the current instance container.
                    if (currentInstanceContainer != null)
                    {
                        // A full container is built before it goes into the list, so every
                        // container in the list has already been built.
                        currentInstanceContainer.Build();
                        containerList.Add(currentInstanceContainer);
                    }

                    // next container reusing same baseEffect.
                    currentInstanceContainer = new InstanceContainer( 
                        RenderManager.Instance.Graphics.GraphicsDevice, baseEffect);
                }

                // Every instance in this call gets the same transform, so all copies sit at one
                // place.
                currentInstanceContainer.AddInstance(source, transform);
            }
            //last build
            if (currentInstanceContainer != null)
            {
                // Builds and stores the last container, which may be only partly full. Without
                // this step, the instances added since the last rollover would never be stored.
                currentInstanceContainer.Build();
                containerList.Add(currentInstanceContainer);
                currentInstanceContainer=null;
            }
        }

        // add all models on the locator with the given name - return the number of new instances.
        public int AddModelInstancesToListFromLocators(ContentManager content,
            string modelFilename, string locatorFileName, string locatorName,
            string[] excludeLocators, Matrix rotate)
        {
            // load model and instance source data.
            Model model = content.Load<Model>(modelFilename);
            IInstanceSourceData source = new InstanceModelSourceData(model);

            // load and clone the model effect we're supposed to use.
            DeferredObjectEffect baseEffect = (DeferredObjectEffect)model.Meshes[0].Effects[0].
                Clone(RenderManager.Instance.Graphics.GraphicsDevice);
            baseEffect.Skinned = true;

            // build the Instance Container.
            InstanceContainer currentInstanceContainer = null;

            // get the locator
            Model locatorModel = content.Load<Model>(locatorFileName);
            // The locator model's root transform is applied to every locator position found below.
            Matrix transform = locatorModel.Root.Transform;
            int newInstanceCount = 0;

            for (int j = 0; j < locatorModel.Meshes.Count; j++)
                {
                    ModelMesh mesh = locatorModel.Meshes[j];
                    // Matching is an ordinal, case-sensitive substring test. For example, the
                    // locator name "ship" matches the meshes "ship_01" and "bigship".
                    if (mesh.Name.Contains(locatorName))
                    {
                        // check for excludes
                        if (excludeLocators != null)
                        {
                            bool excluded = false;
                            foreach (string exclude in excludeLocators)
                            {
                                // An exclusion is also a substring test, and the first exclude
                                // string that matches is enough to drop the mesh.
                                if (mesh.Name.Contains(exclude))
                                {
                                    excluded = true;
                                    break;
                                }
                            }
                            if (excluded)
                            {
                                // An excluded mesh is skipped before any container work, so it
                                // neither starts a new container nor adds to the count.
                                continue;
                            }
                        }
                        if (currentInstanceContainer == null ||
                            !currentInstanceContainer.HasSpaceForInstance(source))
                        {
                            // build and submit the current instance container.
                            if (currentInstanceContainer != null)
                            {
                                currentInstanceContainer.Build();
                                containerList.Add(currentInstanceContainer);
                            }

                            // next container reusing same baseEffect.
                            currentInstanceContainer = new InstanceContainer(
                                RenderManager.Instance.Graphics.GraphicsDevice, baseEffect);
                        }
                        // The bone transform is applied first and then the root transform; XNA
                        // multiplies row vectors, so the left matrix acts first.
                        Matrix pos = Matrix.Multiply(mesh.ParentBone.Transform, transform);
                        // The rotation is placed on the left, so it turns the model in its own
                        // space before the locator's placement is applied.
                        pos = Matrix.Multiply(rotate, pos);
                        currentInstanceContainer.AddInstance(source, pos);
                        // Counts only the instances added by this call, not the total held in
                        // containerList.
                        newInstanceCount++;
                    }
                }

            //last build
            if (currentInstanceContainer != null)
            {
                currentInstanceContainer.Build();
                containerList.Add(currentInstanceContainer);
                currentInstanceContainer = null;
            }
            // Returns zero when no mesh matches or every matching mesh is excluded; in that case
            // no container is created.
            return newInstanceCount;
        }

        // add all ship model instances to the list
        public int AddMultipleModelInstancesToListFromMultipleLocators(ContentManager content,
            string[] modelFilenames, string locatorFileName, string[] locatorNames,
            string[] excludeLocators, Matrix rotate)

        {
            // modelFilenames must hold at least one name, because the effect is taken from
            // models[0] below.
            Model[] models = new Model[modelFilenames.Length];
            IInstanceSourceData[] sources = new IInstanceSourceData[modelFilenames.Length];
            for (int i = 0; i < modelFilenames.Length; i++)
            {
                models[i] = content.Load<Model>(modelFilenames[i]);
                sources[i] = new InstanceModelSourceData(models[i]);
            }

            // load and clone the model effect we're supposed to use.
            DeferredObjectEffect baseEffect = (DeferredObjectEffect)models[0].Meshes[0].Effects[0].
                Clone(RenderManager.Instance.Graphics.GraphicsDevice);
            // Only the first model's effect is cloned, and the containers use it for every model
            // in this call.
            baseEffect.Skinned = true;

            // build the Instance Container.
            InstanceContainer currentInstanceContainer = null;

            // get the locator
            Model locatorModel = content.Load<Model>(locatorFileName);
            Matrix transform = locatorModel.Root.Transform;
            int newInstanceCount = 0;

            for (int j = 0; j < locatorModel.Meshes.Count; j++)
            {
                ModelMesh mesh = locatorModel.Meshes[j];
                IInstanceSourceData source = null;
                // check for locators within the type of locator.
                for (int i = 0; i < locatorNames.Length; i++)
                {
                    // The locator names are tried in order, and the first one that matches picks
                    // sources[i]. So locatorNames must not be longer than modelFilenames, or this
                    // index goes out of range.
                    if (mesh.Name.Contains(locatorNames[i]))
                    {
                        if (excludeLocators != null)
                        {
                            bool excluded = false;
                            foreach (string exclude in excludeLocators)
                            {
                                if (mesh.Name.Contains(exclude))
                                {
                                    excluded = true;
                                    break;
                                }
                            }
                            if (excluded)
                            {
                                // This continue moves on to the next locator name, not to the next
                                // mesh. Any later matching name runs the same exclude test and
                                // fails it too, so source stays null and the mesh is skipped.
                                continue;
                            }
                        }
                        source = sources[i];
                        break;
                    }
                }

                // A mesh that matches no locator name, or that was excluded, leaves source null
                // and adds nothing.
                if (source != null)
                {
                    if (currentInstanceContainer == null ||
                        !currentInstanceContainer.HasSpaceForInstance(source))
                    {
                        // build and submit the current instance container.
                        if (currentInstanceContainer != null)
                        {
                            currentInstanceContainer.Build();
                            containerList.Add(currentInstanceContainer);
                        }

                        // next container reusing same baseEffect.
                        currentInstanceContainer = new InstanceContainer(
                            RenderManager.Instance.Graphics.GraphicsDevice, baseEffect);
                    }
                    Matrix pos = Matrix.Multiply(mesh.ParentBone.Transform, transform);
                    pos = Matrix.Multiply(rotate, pos);
                    currentInstanceContainer.AddInstance(source, pos);
                    newInstanceCount++;
                }
            }

            //last build
            if (currentInstanceContainer != null)
            {
                currentInstanceContainer.Build();
                containerList.Add(currentInstanceContainer);
                currentInstanceContainer = null;
            }
            return newInstanceCount;
        }

        // add all ship model instances to the list
        public int AddMultipleModelInstancesToListFromLocators(ContentManager content,
            string[] modelFilenames, string locatorFileName, string locatorName,
            string[] excludeLocators, Matrix rotate)

        {
            Model[] models = new Model[modelFilenames.Length];
            IInstanceSourceData[] sources = new IInstanceSourceData[modelFilenames.Length];
            for (int i = 0; i < modelFilenames.Length; i++)
            {
                models[i] = content.Load<Model>(modelFilenames[i]);
                sources[i] = new InstanceModelSourceData(models[i]);
            }

            // load and clone the model effect we're supposed to use.
            DeferredObjectEffect baseEffect = (DeferredObjectEffect)models[0].Meshes[0].Effects[0].
                Clone(RenderManager.Instance.Graphics.GraphicsDevice);
            baseEffect.Skinned = true;

            // build the Instance Container.
            InstanceContainer currentInstanceContainer = null;

            // get the locator
            Model locatorModel = content.Load<Model>(locatorFileName);
            Matrix transform = locatorModel.Root.Transform;
            int newInstanceCount = 0;

            for (int j = 0; j < locatorModel.Meshes.Count; j++)
            {
                ModelMesh mesh = locatorModel.Meshes[j];
                if (mesh.Name.Contains(locatorName))
                {
                    if (excludeLocators != null)
                    {
                        bool excluded = false;
                        foreach (string exclude in excludeLocators)
                        {
                            if (mesh.Name.Contains(exclude))
                            {
                                excluded = true;
                                break;
                            }
                        }
                        if (excluded)
                        {
                            continue;
                        }
                    }
                    // At each matching locator, one instance of every model is added at the same
                    // position. For example, 3 models and 2 matching locators give 6 instances and
                    // a return value of 6.
                    for (int i = 0; i < sources.Length; i++)
                    {
                        IInstanceSourceData source = sources[i];

                        if (currentInstanceContainer == null ||
                            !currentInstanceContainer.HasSpaceForInstance(source))
                        {
                            // build and submit the current instance container.
                            if (currentInstanceContainer != null)
                            {
                                currentInstanceContainer.Build();
                                containerList.Add(currentInstanceContainer);
                            }

                            // next container reusing same baseEffect.
                            currentInstanceContainer = new InstanceContainer(
                                RenderManager.Instance.Graphics.GraphicsDevice, baseEffect);
                        }
                        Matrix pos = Matrix.Multiply(mesh.ParentBone.Transform, transform);
                        pos = Matrix.Multiply(rotate, pos);
                        currentInstanceContainer.AddInstance(source, pos);
                        newInstanceCount++;
                    }
                }
            }

            //last build
            if (currentInstanceContainer != null)
            {
                currentInstanceContainer.Build();
                containerList.Add(currentInstanceContainer);
                currentInstanceContainer = null;
            }
            return newInstanceCount;
        }
        // submit all instance container contents
        public void SubmitToRender()
        {
            foreach (InstanceContainer container in containerList)
            {
                // Hands each container's scene object to the render manager; this runs over every
                // container added by any earlier call.
                RenderManager.Instance.Submit(container.sceneObject);
            }

        }

        // clear from rendering.  Do this before calling 'unload'
        public void ClearFromRender()
        {
            foreach (InstanceContainer container in containerList)
            {
                // Takes the same scene objects back out of the render manager, but the containers
                // stay in the list.
                RenderManager.Instance.Remove(container.sceneObject);
            }
        }

        // remove all instanced models
        public void UnloadInstanceList()
        {
            foreach (InstanceContainer container in containerList)
            {
                // Disposing does not remove anything from rendering, so ClearFromRender has to run
                // first.
                container.Dispose();
            }

            containerList.Clear();
        }
    }
}
