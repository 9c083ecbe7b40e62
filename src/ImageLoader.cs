using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 219, 414

/// <summary>
/// Shows a profile picture from a URL, from a base64 image in PlayerPrefs, or from a named sprite.
/// Downloaded textures go on a stretched RawImage child drawn over the Image.
/// </summary>
public class ImageLoader : MonoBehaviour
{
    public delegate void ImageLoaderDelegate();
    
    private ImageLoaderDelegate imageReady;

    private Image _image;
    private RawImage _remoteImage;

    private bool _destroyed = false;

    [SerializeField]
    private string _imageURL;

    public bool cachingEnabled = true;
    public float scale = 1f;

    void Awake()
    {
        _image = GetComponent<Image>();
    }

    void OnDestroy()
    {
        _destroyed = true;
    }

    //	this is the primary function you will repeadly call to load and set the image.
    public void LoadImage(string imageUrl, ImageLoaderDelegate callback = null)
    {
        // The callback is stored before the URL is set, because the setter may invoke it straight
        // away.
        imageReady = callback;
        ImageURL = imageUrl;
    }
    /**
	 * This is a hack that allows the draggable listItems to set their image within the Unity editor.
	 * Set the _imageURL within the editor and then drag it in the hiearchy.  Since the chain before this 
	 * didn't use the property itself (it just set it within the class based on the instantiated prefab,
	 * it never activated or load the texture.  Thus why we need to manually trigger that change here.
	 */
    public string ImageURL
	{
		get
		{
			return _imageURL;
		}
		set
		{
			// Setting the same non-empty URL again does not reload. It only fires the ready
			// callback.
			if (!string.IsNullOrEmpty (value) && _imageURL == value)
			{
				if (imageReady != null)
				{
					imageReady();
				}

				return;
			}

			_imageURL = value;

			if (!string.IsNullOrEmpty (_imageURL) || PlayerPrefs.HasKey("LocalUserProfile"))
			{
				System.Uri validUrl = null;

				if (System.Uri.TryCreate(_imageURL, System.UriKind.Absolute, out validUrl))
				{
					// Cache life is 60*60*24*2 = 172800.
					LLOptions options = new LLOptions().setOnLoad(SetImage).setUseCache(cachingEnabled).setOnError(ImageError).setCacheLife(60 * 60 * 24 * 2);
					LeanLoader.load(_imageURL, options);
					// The base Image goes black while the download is pending. The RawImage covers
					// it once SetImage runs.
					_image.color = Color.black;
				}
				else if(_imageURL.Equals("LocalUserProfile"))
				{
					if(_remoteImage)
						_remoteImage.gameObject.SetActive(false);

					// The stored string must be valid base64, or FromBase64String throws. The
					// texture is resized to the image's real size when LoadImage decodes it.
					byte[] texturebytes = System.Convert.FromBase64String(PlayerPrefs.GetString("LocalUserProfile"));
					Texture2D tex = new Texture2D(64, 64, TextureFormat.RGB24, false);
					tex.LoadImage(texturebytes);
					SetImage(tex);
				}
				else
				{
					if(_remoteImage)
						_remoteImage.gameObject.SetActive(false);

					// Any other value is treated as a sprite name under "Profiles".
					_image.sprite = Utils.FindSprite ("Profiles", _imageURL);
					_image.color = Color.white;
				}
			}
			else
			{
                if(_remoteImage != null)
                {
                    _remoteImage.gameObject.SetActive(false);
                }

				_image.sprite = Utils.FindSprite ("Profiles", "default");
				_image.color = Color.white;
			}

		}
	}

    /// <summary>
    /// Hiding the RawImage leaves the underlying Image showing.
    /// </summary>
    void ImageError(string error)
    {
        if(_remoteImage)
            _remoteImage.gameObject.SetActive(false);
    }

    public void SetImage(Texture2D tex)
	{
        // A download can finish after this object is destroyed. In that case the texture is
        // dropped.
        if (_destroyed)
        {
            return;
        }

		CreateImage();
        _remoteImage.texture = tex;

        if (imageReady != null)
        {
            imageReady();
        }
	}

	/// <summary>
	/// Built once, then only reactivated. Anchors and offsets stretch it over the parent, and it
	/// takes no raycasts, so taps reach the parent.
	/// </summary>
	void CreateImage()
	{
        if (_remoteImage == null)
        {
            GameObject obj = new GameObject();
            _remoteImage = obj.AddComponent<RawImage>();
            _remoteImage.raycastTarget = false;
            _remoteImage.gameObject.name = "RawImage";
            _remoteImage.gameObject.layer = gameObject.layer;
            _remoteImage.transform.SetParent(gameObject.transform, false);
            _remoteImage.transform.position = Vector3.zero;
            _remoteImage.transform.localPosition = Vector3.zero;
            _remoteImage.transform.localScale = Vector3.one;
            _remoteImage.transform.localRotation = Quaternion.identity;
            _remoteImage.rectTransform.anchorMin = new Vector2(0, 0);
            _remoteImage.rectTransform.anchorMax = new Vector2(1, 1);
            _remoteImage.rectTransform.anchoredPosition = Vector2.zero;
            _remoteImage.rectTransform.offsetMax = Vector2.zero;
            _remoteImage.rectTransform.offsetMin = Vector2.zero;
        }
        else
        {
            _remoteImage.gameObject.SetActive(true);
        }
	}
}
