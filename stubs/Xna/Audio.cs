// Stand-in for the XNA Framework 3.1 audio (XACT): plays nothing; checks that the project files
// exist and prints "sound NAME" for every cue played.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored, Immediate }

    public class AudioEngine : IDisposable
    {
        Dictionary<string, float> variables = new Dictionary<string, float>();
        public AudioEngine(string settingsFile) { CheckFile(settingsFile); }

        // Paths are relative to the program's folder, as XNA's title location.
        internal static void CheckFile(string path)
        {
            if (path == null) throw new ArgumentNullException("path");
            string file = Path.Combine(AppContext.BaseDirectory, path);
            if (!File.Exists(file)) throw new FileNotFoundException("file not found: " + file, file);
        }

        public void Update() { }
        public void SetGlobalVariable(string name, float value) { variables[name] = value; }
        // A variable never set reads 0 (the stand-in does not read the project's defaults).
        public float GetGlobalVariable(string name) { float value; return variables.TryGetValue(name, out value) ? value : 0f; }
        public void Dispose() { }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { AudioEngine.CheckFile(nonStreamingWaveBankFilename); }
        public void Dispose() { }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename) { AudioEngine.CheckFile(filename); }
        public Cue GetCue(string name) { return new Cue(name); }
        public void PlayCue(string name) { Host.Print("sound " + name); }
        public void Dispose() { }
    }

    // A played cue keeps playing until stopped: the stand-in knows no lengths.
    public class Cue : IDisposable
    {
        string name;
        bool playing, stopped;
        internal Cue(string name) { this.name = name; }
        public string Name { get { return name; } }
        public bool IsPlaying { get { return playing; } }
        public bool IsStopped { get { return stopped; } }
        public void Play() { playing = true; stopped = false; Host.Print("sound " + name); }
        public void Stop(AudioStopOptions options) { playing = false; stopped = true; }
        public void Dispose() { }
    }
}
