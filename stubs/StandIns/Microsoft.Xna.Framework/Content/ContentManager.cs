// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Content.ContentManager and ContentLoadException):
// loads assets from files under RootDirectory (in the game's folder) and keeps them until Unload.
// Texture2D: <asset>.png/.jpg/.jpeg/.bmp/.gif, else a blank (transparent) 32x32 placeholder.
// SpriteFont: <asset>.spritefont (XNA's XML: FontName, Size, Spacing, Style), else the default font.
// SoundEffect: always a silent sound. Texture3D and Model: placeholders. Any other type: the file
// <asset>.xnb read by the ContentTypeReader<T> found in the loaded assemblies, else ContentLoadException.
// An <asset>.xml file is read as the XML payload of such an .xnb (the reader gets the type name, then the XML).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    public class ContentManager : IDisposable
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty) { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        private GraphicsDevice Device => (ServiceProvider?.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService)?.GraphicsDevice;

        public virtual T Load<T>(string assetName)
        {
            if (loaded.TryGetValue(assetName, out object asset) && asset is T)
            {
                return (T)asset;
            }
            T result = (T)Read(typeof(T), TitleContainer.PathOf(Path.Combine(RootDirectory ?? string.Empty, assetName)), assetName);
            loaded[assetName] = result;
            return result;
        }

        private object Read(Type type, string path, string assetName)
        {
            if (type == typeof(Texture2D))
            {
                string file = Find(path, ".png", ".jpg", ".jpeg", ".bmp", ".gif");
                if (file == null)
                {
                    return new Texture2D(Device, 32, 32) { Name = assetName };
                }
                using (Stream stream = File.OpenRead(file))
                {
                    Texture2D texture = Texture2D.FromStream(Device, stream);
                    texture.Name = assetName;
                    return texture;
                }
            }
            if (type == typeof(SpriteFont))
            {
                string file = Find(path, ".spritefont");
                if (file == null)
                {
                    return new SpriteFont();
                }
                XElement font = XDocument.Load(file).Descendants("Asset").First();
                return new SpriteFont((string)font.Element("FontName"), (float)font.Element("Size"), (string)font.Element("Style") ?? "Regular")
                {
                    Spacing = (float?)font.Element("Spacing") ?? 0f,
                };
            }
            if (type == typeof(SoundEffect))
            {
                return new SoundEffect(assetName);
            }
            if (type == typeof(Texture3D))
            {
                return new Texture3D(Device, 1, 1, 1) { Name = assetName };
            }
            if (type == typeof(Model))
            {
                return new Model();
            }
            string data = Find(path, ".xnb", ".xml");
            ContentTypeReader reader = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => !t.IsAbstract && typeof(ContentTypeReader).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (ContentTypeReader)Activator.CreateInstance(t))
                .FirstOrDefault(r => type.IsAssignableFrom(r.TargetType));
            if (data == null || reader == null)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". " + (data == null ? "File not found." : "No reader for " + type.Name + "."));
            }
            using (ContentReader input = new ContentReader(data.EndsWith(".xml") ? XmlAsset(type, data) : File.OpenRead(data), assetName))
            {
                return reader.Read(input, null);
            }
        }

        private static Stream XmlAsset(Type type, string file)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(type.FullName);
            writer.Write(File.ReadAllText(file));
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        private static string Find(string path, params string[] extensions) =>
            extensions.Select(e => path + e).FirstOrDefault(File.Exists);

        public virtual void Unload()
        {
            foreach (IDisposable asset in loaded.Values.OfType<IDisposable>())
            {
                asset.Dispose();
            }
            loaded.Clear();
        }

        public void Dispose()
        {
            Unload();
        }
    }
}
