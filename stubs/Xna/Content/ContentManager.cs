// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Content.ContentManager: loads shipped XML data, else blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads assets: "RootDirectory/name.xml" under the program's folder if it exists, otherwise a
    /// blank placeholder (a 64x64 Texture2D, a fixed-size SpriteFont, a Model with only a root bone,
    /// any other type from its parameterless constructor). Assets are cached per name.
    /// </summary>
    public class ContentManager
    {
        /// <summary>The size of a placeholder texture.</summary>
        private const int PlaceholderTextureSize = 64;

        private string rootDirectory;
        private Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

        /// <summary>Makes a content manager with an empty root directory.</summary>
        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, string.Empty)
        {
        }

        /// <summary>Makes a content manager for a root directory.</summary>
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            this.rootDirectory = rootDirectory;
        }

        /// <summary>Gets or sets the folder, relative to the program's folder, that asset names start from.</summary>
        public string RootDirectory
        {
            get { return this.rootDirectory; }
            set { this.rootDirectory = value; }
        }

        /// <summary>
        /// Loads an asset, or returns the one already loaded under that name.
        /// </summary>
        public T Load<T>(string assetName)
        {
            object asset;
            if (!this.loadedAssets.TryGetValue(assetName, out asset))
            {
                // Asset paths end in ".xml" and are read as XML in this stub, unlike XNA, which
                // loads compiled ".xnb" files from the root directory.
                string path = Path.Combine(AppContext.BaseDirectory, this.rootDirectory, assetName.Replace('\\', '/') + ".xml");
                if (File.Exists(path))
                {
                    asset = ReadAsset(typeof(T), path);
                }
                else
                {
                    // A missing asset file gives a blank placeholder in this stub, unlike XNA,
                    // which throws ContentLoadException when the asset cannot be found.
                    asset = MakePlaceholder(typeof(T));
                }
                this.loadedAssets.Add(assetName, asset);
            }
            return (T)asset;
        }

        /// <summary>
        /// Forgets every loaded asset.
        /// </summary>
        public void Unload()
        {
            // This stub only drops its cached references, unlike XNA, whose Unload also disposes
            // every loaded asset that implements IDisposable.
            this.loadedAssets.Clear();
        }

        private static object MakePlaceholder(Type type)
        {
            if (type == typeof(Texture2D))
            {
                return new Texture2D(null, PlaceholderTextureSize, PlaceholderTextureSize);
            }
            if (type == typeof(SpriteFont))
            {
                return new SpriteFont();
            }
            if (type == typeof(Model))
            {
                return new Model(new ModelBone[] { new ModelBone(0, null, Matrix.Identity) }, new ModelMesh[0]);
            }
            return Activator.CreateInstance(type, true);
        }

        private static object ReadAsset(Type type, string path)
        {
            if (type == typeof(Model))
            {
                return ReadModel(XElement.Load(path));
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        /// <summary>
        /// Reads &lt;Model&gt;: one bone under the root and one part per &lt;Mesh&gt;, and an optional
        /// &lt;Tag Type=".."&gt; holding the XmlSerializer form of the Tag.
        /// </summary>
        private static Model ReadModel(XElement root)
        {
            List<ModelBone> bones = new List<ModelBone>();
            List<ModelMesh> meshes = new List<ModelMesh>();
            ModelBone rootBone = new ModelBone(0, null, Matrix.Identity);
            bones.Add(rootBone);
            foreach (XElement element in root.Elements("Mesh"))
            {
                Vector3 scale = ReadVector(element, "Scale", Vector3.One);
                Vector3 angles = ReadVector(element, "YawPitchRoll", Vector3.Zero);
                Vector3 translation = ReadVector(element, "Translation", Vector3.Zero);
                Matrix transform = Matrix.CreateScale(scale)
                    * Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(angles.X), MathHelper.ToRadians(angles.Y), MathHelper.ToRadians(angles.Z))
                    * Matrix.CreateTranslation(translation);
                ModelBone bone = new ModelBone(bones.Count, rootBone, transform);
                bones.Add(bone);

                BoundingSphere sphere = new BoundingSphere(Vector3.Zero, ReadFloat(element, "Radius", 0f));
                Effect effect = null;
                XAttribute effectType = element.Attribute("Effect");
                if (effectType != null)
                {
                    Type type = FindType(effectType.Value);
                    if (type != null)
                    {
                        effect = (Effect)Activator.CreateInstance(type);
                    }
                }
                if (effect == null)
                {
                    effect = new Effect();
                }
                XAttribute name = element.Attribute("Name");
                meshes.Add(new ModelMesh(name == null ? string.Empty : name.Value, bone, sphere, effect));
            }

            Model model = new Model(bones, meshes);
            XElement tag = root.Element("Tag");
            if (tag != null)
            {
                Type type = FindType(tag.Attribute("Type").Value);
                XElement data = null;
                foreach (XElement child in tag.Elements())
                {
                    data = child;
                    break;
                }
                if (type == null || data == null)
                {
                    throw new InvalidDataException("Model tag type not found or empty: " + tag.Attribute("Type").Value);
                }
                model.Tag = new XmlSerializer(type).Deserialize(data.CreateReader());
            }
            return model;
        }

        private static Type FindType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private static float ReadFloat(XElement element, string name, float defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
            {
                return defaultValue;
            }
            return float.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        private static Vector3 ReadVector(XElement element, string name, Vector3 defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
            {
                return defaultValue;
            }
            string[] parts = attribute.Value.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(
                float.Parse(parts[0], CultureInfo.InvariantCulture),
                float.Parse(parts[1], CultureInfo.InvariantCulture),
                float.Parse(parts[2], CultureInfo.InvariantCulture));
        }
    }
}
