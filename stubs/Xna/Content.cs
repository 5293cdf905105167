// Stand-in for the XNA Framework 3.1 content pipeline: loads the source asset files themselves
// (.spritefont, .png, .fx, .wmv) from <program folder>/<RootDirectory>, instead of compiled .xnb.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ContentManager : IDisposable
    {
        string rootDirectory = "";
        Dictionary<string, object> loaded = new Dictionary<string, object>();
        /// <summary>
        /// The service provider is never stored or used here, whereas XNA's ContentManager throws
        /// ArgumentNullException when it is null.
        /// </summary>
        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory) { RootDirectory = rootDirectory; }
        public string RootDirectory { get { return rootDirectory; } set { rootDirectory = value ?? ""; } }

        public T Load<T>(string assetName)
        {
            if (assetName == null) throw new ArgumentNullException("assetName");
            object asset;
            if (!loaded.TryGetValue(assetName, out asset)) loaded[assetName] = asset = Read(typeof(T), assetName);
            if (!(asset is T))
                throw new ContentLoadException("asset " + assetName + " is a " + asset.GetType().Name + ", not a " + typeof(T).Name);
            return (T)asset;
        }

        object Read(Type type, string assetName)
        {
            string ext = type == typeof(SpriteFont) ? ".spritefont" : type == typeof(Texture2D) ? ".png"
                : type == typeof(Effect) ? ".fx" : type == typeof(Video) ? ".wmv" : null;
            if (ext == null) throw new ContentLoadException("the stand-in cannot load a " + type.Name + ": " + assetName);
            string name = assetName.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            string file = Path.Combine(AppContext.BaseDirectory, rootDirectory, name + ext);
            if (!File.Exists(file)) throw new ContentLoadException("file not found: " + file);
            try
            {
                if (type == typeof(SpriteFont)) return SpriteFont.FromXml(file);
                if (type == typeof(Texture2D)) return Texture2D.FromPng(File.ReadAllBytes(file));
                if (type == typeof(Effect)) return new Effect(File.ReadAllText(file));
                return new Video();
            }
            catch (Exception e) { throw new ContentLoadException("cannot load " + file + ": " + e.Message, e); }
        }

        /// <summary>
        /// Here Unload only forgets the cached assets, so a later Load reads the file again. XNA's
        /// Unload also disposes every loaded asset that is IDisposable.
        /// </summary>
        public void Unload() { loaded.Clear(); }
        public void Dispose() { Unload(); }
    }
}
