// Stand-in for LeanLoader's LLOptions (Dented Pixel image loader): what to call and how long to cache, set fluently.
using System;
using UnityEngine;

public class LLOptions
{
    internal Action<Texture2D> onLoad;
    internal Action<string> onError;
    internal bool useCache = true;
    internal int cacheLife = 60 * 60 * 24;

    public LLOptions setOnLoad(Action<Texture2D> onLoad)
    {
        this.onLoad = onLoad;
        return this;
    }

    public LLOptions setOnError(Action<string> onError)
    {
        this.onError = onError;
        return this;
    }

    public LLOptions setUseCache(bool useCache)
    {
        this.useCache = useCache;
        return this;
    }

    /// <summary>Seconds a cached image stays valid.</summary>
    public LLOptions setCacheLife(int cacheLife)
    {
        this.cacheLife = cacheLife;
        return this;
    }
}
