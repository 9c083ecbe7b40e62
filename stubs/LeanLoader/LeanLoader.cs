// Stand-in for LeanLoader (Dented Pixel image loader): downloads an image through WWW on a hidden object and hands back a Texture2D.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeanLoader : MonoBehaviour
{
    private class CacheEntry
    {
        public Texture2D texture;
        public float expires;
    }

    private static LeanLoader s_runner;
    private static readonly Dictionary<string, CacheEntry> s_cache = new Dictionary<string, CacheEntry>();

    /// <summary>Starts the download; onLoad gets the texture, or onError the WWW error. A cached copy (when allowed and fresh) is handed back at once.</summary>
    public static void load(string url, LLOptions options)
    {
        CacheEntry entry;
        if (options.useCache && s_cache.TryGetValue(url, out entry))
        {
            if (entry.texture != null && Time.realtimeSinceStartup < entry.expires)
            {
                if (options.onLoad != null)
                    options.onLoad(entry.texture);
                return;
            }
            s_cache.Remove(url);
        }

        if (s_runner == null)
        {
            GameObject holder = new GameObject("~LeanLoader");
            DontDestroyOnLoad(holder);
            s_runner = holder.AddComponent<LeanLoader>();
        }
        s_runner.StartCoroutine(Download(url, options));
    }

    private static IEnumerator Download(string url, LLOptions options)
    {
        WWW www = new WWW(url);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("LeanLoader: " + url + " failed: " + www.error);
            if (options.onError != null)
                options.onError(www.error);
            yield break;
        }

        Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        if (!texture.LoadImage(www.bytes))
        {
            if (options.onError != null)
                options.onError("not an image: " + url);
            yield break;
        }

        if (options.useCache)
            s_cache[url] = new CacheEntry { texture = texture, expires = Time.realtimeSinceStartup + options.cacheLife };
        if (options.onLoad != null)
            options.onLoad(texture);
    }
}
