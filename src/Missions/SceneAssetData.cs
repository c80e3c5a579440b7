using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Textures the panels load by name (portraits, icons, frames), loaded once from Resources and
/// kept until a panel lets go of them.
/// </summary>
public class SceneAssetData
{
	private static SceneAssetData s_instance;

	private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

	public static SceneAssetData Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new SceneAssetData();
			}
			return s_instance;
		}
	}

	public Texture GetTexture(string textureName)
	{
		Texture texture;
		if (!m_textures.TryGetValue(textureName, out texture) || texture == null)
		{
			texture = Resources.Load(textureName, typeof(Texture)) as Texture;
			m_textures[textureName] = texture;
		}
		return texture;
	}

	public void RemoveTexture(string textureName)
	{
		m_textures.Remove(textureName);
	}
}
