// Stand-in for SunBurn's PostProcessManager and HighDynamicRangePostProcessor: processors are kept, nothing drawn.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// Runs post-processors over the frame (keeps them; draws nothing).
    /// </summary>
    public class PostProcessManager
    {
        private List<HighDynamicRangePostProcessor> processors = new List<HighDynamicRangePostProcessor>();

        /// <summary>Makes a post-process manager.</summary>
        public PostProcessManager(GraphicsDeviceManager graphics)
        {
        }

        /// <summary>Adds a post-processor.</summary>
        public void AddPostProcessor(HighDynamicRangePostProcessor processor)
        {
            this.processors.Add(processor);
        }

        /// <summary>Starts post-processing a frame (does nothing).</summary>
        public void BeginFrameRendering(SceneState sceneState)
        {
        }

        /// <summary>Ends post-processing a frame (does nothing).</summary>
        public void EndFrameRendering()
        {
        }
    }

    /// <summary>
    /// The high dynamic range (bloom and tone mapping) post-processor (draws nothing).
    /// </summary>
    public class HighDynamicRangePostProcessor
    {
        /// <summary>Makes the post-processor (the option changes nothing here).</summary>
        public HighDynamicRangePostProcessor(GraphicsDeviceManager graphics, bool option)
        {
        }
    }
}
