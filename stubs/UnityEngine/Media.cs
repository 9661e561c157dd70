// Stand-in for the Unity engine: assets (sprites, audio, video, text), audio and video players, and
// asset bundles, which here are zip archives whose entries become assets by their extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Keeps only the name and the length. No sample data is stored, and channels and
            // stream are ignored, whereas Unity allocates a clip of that many samples.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }

        /// <summary>The length of a PCM WAV file, from its fmt and data chunks.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int byteRate = 0, dataSize = 0;
            for (int pos = 12; pos + 8 <= wav.Length;)
            {
                string id = Encoding.ASCII.GetString(wav, pos, 4);
                int size = BitConverter.ToInt32(wav, pos + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, pos + 16);
                if (id == "data") dataSize = size;
                pos += 8 + size + (size & 1);
            }
            return new AudioClip { name = name, length = byteRate > 0 ? (float)dataSize / byteRate : 0f };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            if (!Runtime.playing.Contains(this)) Runtime.playing.Add(this);
        }

        public void Pause()
        {
            isPlaying = false;
        }

        /// <summary>Time runs while the object is active and stops at the clip's end.</summary>
        internal void Advance(float dt)
        {
            if (IsDestroyed || !isPlaying)
            {
                Runtime.playing.Remove(this);
                return;
            }
            if (!gameObject.activeInHierarchy) return;
            time += dt;
            if (time >= clip.length)
            {
                time = clip.length;
                isPlaying = false;
            }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        /// <summary>Reads the bundle at once; a missing or unreadable file gives a null bundle.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // The zip is read in full before this returns, and the request comes back already
            // done. Unity reads its own bundle format, not zip archives, and finishes loading over
            // later frames.
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            if (File.Exists(path))
            {
                try
                {
                    AssetBundle bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path) };
                    using (ZipArchive zip = ZipFile.OpenRead(path))
                    {
                        foreach (ZipArchiveEntry entry in zip.Entries)
                        {
                            Object asset = Read(entry);
                            if (asset != null) bundle.assets.Add(asset);
                        }
                    }
                    request.assetBundle = bundle;
                }
                catch (InvalidDataException e)
                {
                    Debug.LogError("Failed to read data for the AssetBundle " + path + ": " + e.Message);
                }
            }
            request.progress = 1f;
            request.isDone = true;
            return request;
        }

        static Object Read(ZipArchiveEntry entry)
        {
            string name = Path.GetFileNameWithoutExtension(entry.Name);
            byte[] data;
            using (Stream s = entry.Open())
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                data = m.ToArray();
            }
            switch (Path.GetExtension(entry.Name).ToLowerInvariant())
            {
                case ".png": return new Sprite { name = name };
                case ".wav": return AudioClip.FromWav(name, data);
                case ".mp4": return new Video.VideoClip { name = name };
                case ".txt":
                case ".json":
                    using (StreamReader reader = new StreamReader(new MemoryStream(data), Encoding.UTF8))
                        return new TextAsset { name = name, text = reader.ReadToEnd() };
                default: return null;
            }
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return assets.OfType<T>().ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // unloadAllLoadedObjects is ignored and the assets are only dropped from the list. In
            // Unity, true also destroys every asset loaded from the bundle.
            assets.Clear();
            destroyed = true;
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    /// <summary>Keeps what it plays; no decoding.</summary>
    public class VideoPlayer : Behaviour
    {
        public string url;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
