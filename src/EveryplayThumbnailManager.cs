using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Captures a full-screen snapshot shortly after an Everyplay recording starts and turns it into a
/// sprite once recording stops. Both steps are driven by Everyplay events hooked in Awake.
/// </summary>
public class EveryplayThumbnailManager : SingletonMonoBehaviour<EveryplayThumbnailManager> {

	public Sprite ThumbSprite { get; private set; }
	public Texture2D myThumbnailTexture;
	private Sprite myThumbnailSprite;
	public bool SpriteAvailable = false;
	public bool PortraitThumb = false;

	/// <summary>
	/// Field initializers read the screen size when the object is created; Awake then recomputes
	/// the height from the aspect ratio.
	/// </summary>
	private int thumbnailWidth = Screen.width; // you can set to whatever width you like
	private int thumbnailHeight = Screen.height;

	protected override void Awake(){
		float ratio = (float)Screen.height/(float)Screen.width;
		thumbnailHeight = Mathf.RoundToInt(thumbnailWidth * ratio);
		Everyplay.ThumbnailTextureReady += ThumbnailTextureReadyDelegate;
		Everyplay.RecordingStarted += RecordingStarted;
		Everyplay.RecordingStopped += RecordingStopped;
	}

	/// <summary>
	/// Clears the old sprite and stops any capture still waiting, so only one snapshot coroutine
	/// runs per recording.
	/// </summary>
	public void RecordingStarted(){
		ThumbSprite = null;
		SpriteAvailable = false;
		StopAllCoroutines();
		StartCoroutine(TakeThumbnail());
	}

	/// <summary>
	/// Only records the orientation flag reported with the thumbnail.
	/// </summary>
	private void ThumbnailTextureReadyDelegate(Texture2D texture, bool portrait){
		PortraitThumb = portrait;
	}

	public void RecordingStopped(){
		UpdateSprite();
	}

	/// <summary>
	/// Waits one second into the recording, then waits for the end of the frame. ReadPixels needs
	/// the frame fully rendered, or it would copy an incomplete image.
	/// </summary>
	IEnumerator TakeThumbnail()
	{
		yield return new WaitForSeconds(1);

		myThumbnailTexture = new Texture2D (Screen.width, Screen.height, TextureFormat.ARGB32, false);
		myThumbnailTexture.wrapMode = TextureWrapMode.Clamp;

		// Wait for screen rendering to complete
		yield return new WaitForEndOfFrame();

		// Update the Texture2D with readed Pixels
		myThumbnailTexture.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
		myThumbnailTexture.Apply ();
	}
		

	/// <summary>
	/// Builds the sprite from myThumbnailTexture, which TakeThumbnail fills. The rectangle uses the
	/// size set in Awake, so it must fit inside a texture made at the current screen size.
	/// </summary>
	public void UpdateSprite(){
		ThumbSprite = Sprite.Create(myThumbnailTexture, new Rect(0,0,thumbnailWidth,thumbnailHeight), Vector2.zero);

		SpriteAvailable = true;
	}
}
