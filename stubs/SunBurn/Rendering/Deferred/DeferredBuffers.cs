// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.Deferred.DeferredBuffers: buffers whose textures are blank.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering.Deferred
{
    /// <summary>How the deferred buffers are sized.</summary>
    public enum DeferredBufferSizing
    {
        /// <summary>At the size given.</summary>
        Full,
    }

    /// <summary>A deferred buffer's content.</summary>
    public enum DeferredBufferType
    {
        /// <summary>Scene depth.</summary>
        Depth,
    }

    /// <summary>
    /// The off-screen buffers of a deferred render (nothing is drawn into them).
    /// </summary>
    public class DeferredBuffers
    {
        private GraphicsDeviceManager graphics;
        private int width;
        private int height;
        private Dictionary<DeferredBufferType, DeferredBuffer> buffers = new Dictionary<DeferredBufferType, DeferredBuffer>();

        /// <summary>Makes buffers of the given size and detail.</summary>
        public DeferredBuffers(GraphicsDeviceManager graphics, DeferredBufferSizing sizing, int width, int height,
            DetailPreference firstDetail, DetailPreference secondDetail)
        {
            this.graphics = graphics;
            this.width = width;
            this.height = height;
        }

        /// <summary>Gets one of the buffers.</summary>
        public DeferredBuffer GetDeferredBuffer(DeferredBufferType bufferType)
        {
            DeferredBuffer buffer;
            if (!this.buffers.TryGetValue(bufferType, out buffer))
            {
                buffer = new DeferredBuffer(new Texture2D(this.graphics.GraphicsDevice, this.width, this.height));
                this.buffers.Add(bufferType, buffer);
            }
            return buffer;
        }
    }

    /// <summary>
    /// One deferred buffer; its texture is blank.
    /// </summary>
    public class DeferredBuffer
    {
        private Texture2D texture;

        internal DeferredBuffer(Texture2D texture)
        {
            this.texture = texture;
        }

        /// <summary>Gets the buffer's texture (blank).</summary>
        public Texture2D GetTexture()
        {
            return this.texture;
        }
    }
}
