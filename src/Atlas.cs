/*
 * Indexes the inspector-assigned sprites by name on Awake and publishes itself through a static
 * field, so static calls can set or clear sprites on UI images from anywhere. Every image it
 * assigns and every texture it sees are recorded, so DestroyAtlas can blank those images, unload
 * the textures and destroy the object. Static calls made before Awake or after DestroyAtlas find a
 * null instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Atlas : MonoBehaviour
{

	protected static Atlas s_atlas;
	private List<Image> m_atlasReferences;
	private List<Texture> m_assets = new List<Texture>();
	public List<Sprite> m_spritesList;
	private Dictionary<string, Sprite> m_atlasSprites;

	private void Awake()
	{
		s_atlas = this;
		m_atlasReferences = new List<Image>();
		m_atlasSprites = new Dictionary<string, Sprite>();

		foreach (Sprite sprite in m_spritesList)
		{
			// Dictionary.Add throws if two sprites share a name, which stops the rest of the
			// sprites from being indexed.
			m_atlasSprites.Add(sprite.name, sprite);
		}
	}

	private Sprite GetSprite(string zSpriteName)
	{
		// An unknown name yields null, so SetSprite then clears the image's sprite.
		Sprite lSprite = null;
		if (m_atlasSprites.ContainsKey(zSpriteName))
		{
			lSprite = m_atlasSprites[zSpriteName];
		}
		return lSprite;
	}

	public static void AssignSprite(Image zImage, string zSpriteName)
	{
		s_atlas.SetSprite(zImage, zSpriteName);
	}

	protected void SetSprite(Image zImage, string zSpriteName)
	{
		if (!m_atlasReferences.Contains(zImage))
		{
			m_atlasReferences.Add(zImage);
		}
		
		Sprite lSprite = s_atlas.GetSprite(zSpriteName);
		zImage.sprite = lSprite;
		
		// mainTexture is read after the new sprite is set, so the recorded texture is the one that
		// belongs to that sprite.
		if (!m_assets.Contains(zImage.mainTexture))
		{
			m_assets.Add(zImage.mainTexture);
		}
	}

	public static void RemoveSprite(Image zImage)
	{
		s_atlas.DeleteSprite(zImage);
	}
	
	protected void DeleteSprite(Image zImage)
	{
		if (m_atlasReferences.Contains(zImage))
		{
			m_atlasReferences.Remove(zImage);
			zImage.sprite = null;
		}
	}

	private void CleanUp()
	{
		foreach (Image lImage in m_atlasReferences)
		{
			lImage.sprite = null;
		}
		m_atlasReferences.Clear();
		m_spritesList.Clear();
		m_atlasSprites.Clear();
            
		for (int i = 0; i < m_assets.Count; i++)
		{
			Resources.UnloadAsset(m_assets[i]);
			m_assets[i] = null;
		}
		m_assets.Clear();
	}

	public static void DestroyAtlas()
	{
		GameObject gameObject = s_atlas.gameObject;
		s_atlas.CleanUp();
		s_atlas = null;
		Destroy(gameObject);
	}
}
