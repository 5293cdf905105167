// Stand-in for the XNA Framework 3.1 graphics: draws nothing. Textures and render targets only
// know their size; SpriteBatch records the strings drawn each frame, fonts measure from their size.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color }
    public enum MultiSampleType { None }
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Deferred }
    public enum SaveStateMode { None }
    public enum SpriteEffects { None }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public Rectangle TitleSafeArea { get { return new Rectangle(X, Y, Width, Height); } }
    }

    public class DisplayMode { internal DisplayMode() { } public SurfaceFormat Format { get { return SurfaceFormat.Color; } } }
    public class PresentationParameters { internal PresentationParameters() { } public MultiSampleType MultiSampleType { get { return MultiSampleType.None; } } }

    public class GraphicsDevice
    {
        Viewport viewport;
        DisplayMode displayMode = new DisplayMode();
        PresentationParameters presentation = new PresentationParameters();
        internal RenderTarget2D renderTarget;
        internal GraphicsDevice(int width, int height) { viewport.Width = width; viewport.Height = height; }

        public Viewport Viewport { get { return viewport; } }
        public DisplayMode DisplayMode { get { return displayMode; } }
        public PresentationParameters PresentationParameters { get { return presentation; } }
        public void Clear(Color color) { }
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) { this.renderTarget = renderTarget; }
    }

    public class Texture2D
    {
        int width, height;
        /// <summary>
        /// Any device, even null, is accepted and nothing is allocated, whereas XNA's constructor
        /// throws ArgumentNullException for a null device.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) { this.width = width; this.height = height; }
        public int Width { get { return width; } }
        public int Height { get { return height; } }

        // A PNG's size is in its IHDR chunk: big-endian ints at byte offsets 16 and 20.
        internal static Texture2D FromPng(byte[] png)
        {
            if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') throw new FormatException("not a PNG file");
            return new Texture2D(null, BigEndian(png, 16), BigEndian(png, 20));
        }
        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
    }

    public class RenderTarget2D
    {
        GraphicsDevice device;
        int width, height;
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality) { device = graphicsDevice; this.width = width; this.height = height; }
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0) { }

        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public Texture2D GetTexture() { return new Texture2D(device, width, height); }
        public void Dispose() { }
    }

    public class SpriteFont
    {
        float size, spacing;
        internal SpriteFont(float size, float spacing) { this.size = size; this.spacing = spacing; }
        public int LineSpacing { get { return (int)Math.Ceiling(size * 1.25); } }

        /// <summary>
        /// XNA adds up each glyph's width and kerning. Here every character, including one the font
        /// lacks, counts as 0.6 of Size plus Spacing, and each line as LineSpacing. For example,
        /// Size 14, Spacing 0 and "ab\ncde" give a width of 3 × 8.4 = 25.2 and a height of 2 × 18 =
        /// 36.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            if (text == null) throw new ArgumentNullException("text");
            string[] lines = text.Split('\n');
            int widest = 0;
            foreach (string line in lines) widest = Math.Max(widest, line.Length);
            return new Vector2(widest * (size * 0.6f + spacing), lines.Length * LineSpacing);
        }

        // Reads Size and Spacing from a FontDescription (.spritefont) XML file.
        internal static SpriteFont FromXml(string path)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(path);
            return new SpriteFont(Number(doc, "Size"), Number(doc, "Spacing"));
        }
        static float Number(System.Xml.XmlDocument doc, string name)
        {
            System.Xml.XmlNodeList nodes = doc.GetElementsByTagName(name);
            if (nodes.Count == 0) throw new FormatException("no <" + name + "> in the font description");
            return float.Parse(nodes[0].InnerText.Trim(), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class SpriteBatch : IDisposable
    {
        bool begun;
        /// <summary>
        /// The device is ignored, so a null one is accepted, whereas XNA throws
        /// ArgumentNullException for it.
        /// </summary>
        public SpriteBatch(GraphicsDevice graphicsDevice) { }
        public void Begin() { Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None); }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (begun) throw new InvalidOperationException("Begin cannot be called again until End has been called.");
            begun = true;
        }

        public void End() { CheckBegun("End"); begun = false; }
        void CheckBegun(string what) { if (!begun) throw new InvalidOperationException("Begin must be called before " + what + "."); }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { CheckBegun("Draw"); }
        public void Draw(Texture2D texture, Vector2 position, Color color) { CheckBegun("Draw"); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color) { CheckBegun("Draw"); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { CheckBegun("Draw"); }
        /// <summary>
        /// Null or blank text is skipped here without throwing, and the font is never checked. XNA
        /// throws ArgumentNullException for a null font or text.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) { CheckBegun("DrawString"); Host.RecordString(text); }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { DrawString(spriteFont, text, position, color); }
        public void Dispose() { }
    }

    public class EffectParameter
    {
        string name;
        object value;
        internal EffectParameter(string name) { this.name = name; }
        public string Name { get { return name; } }
        /// <summary>
        /// Any value is kept whatever the declared type, whereas XNA throws InvalidCastException
        /// when it does not match the parameter's type.
        /// </summary>
        public void SetValue(float value) { this.value = value; }
        public void SetValue(bool value) { this.value = value; }
        internal object Value { get { return value; } }
    }

    public class EffectParameterCollection
    {
        internal List<EffectParameter> list = new List<EffectParameter>();
        public EffectParameter this[string name] { get { return list.Find(p => p.Name == name); } }
    }

    public class EffectPass
    {
        internal string Name;
        internal EffectPass(string name) { Name = name; }
        public void Begin() { }
        public void End() { }
    }

    public class EffectPassCollection
    {
        internal List<EffectPass> list = new List<EffectPass>();
        public EffectPass this[int index] { get { return list[index]; } }
    }

    public class EffectTechnique
    {
        string name;
        EffectPassCollection passes = new EffectPassCollection();
        internal EffectTechnique(string name) { this.name = name; }
        public string Name { get { return name; } }
        public EffectPassCollection Passes { get { return passes; } }
    }

    public class EffectTechniqueCollection
    {
        internal List<EffectTechnique> list = new List<EffectTechnique>();
        public EffectTechnique this[string name] { get { return list.Find(t => t.Name == name); } }
    }

    // Built from the HLSL source: its top-level parameter declarations and its techniques and passes.
    public class Effect
    {
        EffectParameterCollection parameters = new EffectParameterCollection();
        EffectTechniqueCollection techniques = new EffectTechniqueCollection();
        string src;
        int pos;

        /// <summary>
        /// Rather than compiling, this strips comments and preprocessor lines, then scans. For
        /// example, "float4x4 World; texture Tex; technique T { pass P0 { ... } }" yields
        /// parameters World and Tex and technique T with pass P0, while function bodies are skipped
        /// whole.
        /// </summary>
        internal Effect(string source)
        {
            src = Regex.Replace(source, @"/\*.*?\*/|//[^\n]*|^\s*#[^\n]*", " ", RegexOptions.Singleline | RegexOptions.Multiline);
            Scan(null);
            if (techniques.list.Count > 0) CurrentTechnique = techniques.list[0];
        }

        public EffectParameterCollection Parameters { get { return parameters; } }
        public EffectTechniqueCollection Techniques { get { return techniques; } }
        public EffectTechnique CurrentTechnique { get; set; }
        public void Begin() { }
        public void End() { }

        // Reads statements up to the closing brace of the current block (technique == null: top level).
        void Scan(EffectTechnique technique)
        {
            StringBuilder head = new StringBuilder();
            while (pos < src.Length)
            {
                char c = src[pos++];
                if (c == '}') return;
                if (c == ';') { if (technique == null) Declare(head.ToString()); head.Length = 0; }
                else if (c != '{') head.Append(c);
                else
                {
                    string h = head.ToString();
                    string[] words = h.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    head.Length = 0;
                    if (technique == null && words.Length > 0 && words[0] == "technique")
                    {
                        techniques.list.Add(new EffectTechnique(words.Length > 1 ? words[1] : ""));
                        Scan(techniques.list[techniques.list.Count - 1]);
                        continue;
                    }
                    if (technique != null && words.Length > 0 && words[0] == "pass")
                        technique.Passes.list.Add(new EffectPass(words.Length > 1 ? words[1] : ""));
                    else if (technique == null && h.Contains("=")) Declare(h);
                    Skip();
                }
            }
        }

        void Skip()
        {
            for (int depth = 1; pos < src.Length && depth > 0; pos++)
                depth += src[pos] == '{' ? 1 : src[pos] == '}' ? -1 : 0;
        }

        // "type name", possibly with modifiers before it, followed by ';', '=' or ':'; never a function.
        void Declare(string statement)
        {
            string decl = statement.Split('=', ':')[0];
            if (decl.Contains("(")) return;
            string[] words = decl.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2 || words[0] == "struct" || words[0] == "typedef") return;
            string name = words[words.Length - 1].Split('[')[0];
            if (Regex.IsMatch(name, @"^[A-Za-z_]\w*$") && parameters[name] == null)
                parameters.list.Add(new EffectParameter(name));
        }
    }
}
