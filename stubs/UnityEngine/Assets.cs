// Stand-in for Unity's assets and Resources: every Resources.Load gives a blank asset of the asked type (TextAssets are absent); asset bundles name their prefabs' components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
  public class Texture : Object
  {
    public virtual int width { get; set; }
    public virtual int height { get; set; }
  }

  public sealed class Texture2D : Texture
  {
    public Texture2D(int width, int height)
    {
      this.width = width;
      this.height = height;
    }

    public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
    {
      // Returns all-zero colors in this stub, whatever the texture holds; Unity returns the
      // texture's own pixels for the block.
      return new Color[blockWidth * blockHeight];
    }

    /// <summary>
    /// SetPixels and Apply keep nothing here, so GetPixels still gives zero colors afterwards; in
    /// Unity they change the texture.
    /// </summary>
    public void SetPixels(Color[] colors) {}
    public void Apply() {}

    // Image bytes are not decoded; a PNG's size is read from its header, anything else is 1x1.
    internal static Texture2D FromImage(byte[] bytes)
    {
      if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') return new Texture2D(1, 1);
      return new Texture2D(bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19], bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23]);
    }
  }

  public sealed class Sprite : Object
  {
    public Texture2D texture { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
    {
      return new Sprite { texture = texture, name = texture == null ? "" : texture.name };
    }
  }

  public class TextAsset : Object
  {
    public byte[] bytes { get { return new byte[0]; } }
    public string text { get { return ""; } }
  }

  public sealed class AudioClip : Object
  {
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
    {
      return new AudioClip { name = name };
    }

    public bool SetData(float[] data, int offsetSamples)
    {
      return true;
    }
  }

  public sealed class Shader : Object
  {
    public static Shader Find(string name)
    {
      // Always gives a new shader here; Unity's Shader.Find gives null for a name it cannot find.
      return new Shader { name = name };
    }
  }

  public class Material : Object
  {
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

    public Material(Shader shader)
    {
      this.shader = shader;
    }

    private Material() {}

    public Shader shader { get; set; }
    public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

    private T Get<T>(string name)
    {
      object v;
      return properties.TryGetValue(name, out v) ? (T) v : default(T);
    }

    public void SetFloat(string name, float value) { properties[name] = value; }
    public void SetTexture(string name, Texture value) { properties[name] = value; }
    public Texture GetTexture(string name) { return Get<Texture>(name); }
    public void SetTextureOffset(string name, Vector2 value) { properties[name + "_Offset"] = value; }
    public void SetTextureScale(string name, Vector2 value) { properties[name + "_Scale"] = value; }
  }

  public sealed class AssetBundle : Object
  {
    private string[] components = new string[0];

    // A bundle file holds no art: each line names a component that its prefabs' roots carry (scene data
    // that is not otherwise written); an empty file stands for blank prefabs.
    public static AssetBundle LoadFromFile(string path)
    {
      return File.Exists(path) ? new AssetBundle { components = File.ReadAllLines(path) } : null;
    }

    public AssetBundleRequest LoadAssetAsync<T>(string name)
    {
      var asset = Resources.Blank(typeof(T), name);
      foreach (var line in components)
      {
        var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(line.Trim())).FirstOrDefault(t => t != null);
        var prefab = asset as GameObject;
        if (type != null && prefab != null && !prefab.GetComponents<Component>().Any(type.IsInstanceOfType))
          Engine.AddComponent(prefab, type, Engine.FillDepth);
      }
      return new AssetBundleRequest { asset = asset, isDone = true };
    }
  }

  public static class Resources
  {
    internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

    internal static Object Blank(Type type, string path)
    {
      // Text assets always load as null here; Unity returns the TextAsset stored at the path.
      if (type == typeof(TextAsset)) return null;
      var key = type.FullName + ":" + path;
      Object o;
      if (cache.TryGetValue(key, out o)) return o;
      var name = path.Substring(path.LastIndexOf('/') + 1);
      if (typeof(Component).IsAssignableFrom(type))
      {
        var prefab = Engine.NewPlaceholder(name, null);
        o = type.IsAbstract ? null : typeof(Transform).IsAssignableFrom(type) ? prefab.transform : Engine.AddComponent(prefab, type, Engine.FillDepth);
      }
      else
      {
        o = Engine.BlankAsset(type);
        if (o != null) o.name = name;
      }
      cache[key] = o;
      return o;
    }

    public static Object Load(string path)
    {
      return Load(path, typeof(Object));
    }

    public static Object Load(string path, Type systemTypeInstance)
    {
      // For most other types this gives a blank object even where nothing exists at the path;
      // Unity gives null then.
      return Blank(systemTypeInstance, path);
    }

    public static T Load<T>(string path) where T : Object
    {
      return (T) Load(path, typeof(T));
    }

    public static ResourceRequest LoadAsync(string path)
    {
      return LoadAsync(path, typeof(Object));
    }

    public static ResourceRequest LoadAsync<T>(string path) where T : Object
    {
      return LoadAsync(path, typeof(T));
    }

    public static ResourceRequest LoadAsync(string path, Type type)
    {
      var request = new ResourceRequest();
      EngineLoop.Post(() =>
      {
        request.asset = Blank(type, path);
        request.isDone = true;
      });
      return request;
    }
  }
}
