/*
 * Collect popup for characters that can set a sprite on its own exSprite by name and records which
 * CollectFxType it stands for. An empty iconName keeps the current sprite.
 */
using UnityEngine;

public class CharacterCollect : Collect
{
  [SerializeField] protected exSprite m_exIcon;

  public CollectFxType Type { get; private set; }

  public void Setup(string iconName, CollectFxType type)
  {
    if (iconName != string.Empty)
    {
      m_exIcon.SetSprite(m_exIcon.atlas, m_exIcon.atlas.GetIndexByName(iconName), false);
    }

    Type = type;
  }
}
