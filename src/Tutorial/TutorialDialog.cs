/*
 * Holds the data for one tutorial dialog line (character id, optional sprite name, text); the
 * subclass adds a top-bar element to highlight, scaler effect types, offset, rotation and an
 * optional image.
 */
using System;
using UnityEngine;

namespace Tutorial
{
    [Serializable]
    public class TutorialDialog
    {
        public string m_charId;
		public string m_spriteName;
        public string m_text;

		/// <summary>
		/// Here the portrait string becomes the character id and the sprite name stays null; the
		/// three-argument form stores it as the sprite name instead.
		/// </summary>
		public TutorialDialog( string portrait, string text )
		{
			m_spriteName = null;
			m_charId = portrait;
			m_text = text;
		}
		public TutorialDialog( string portrait, string charName, string text )
		{
			m_spriteName = portrait;
			m_charId = charName;
			m_text = text;
		}
    }

    public class TutorialDialogTopBarHighlight : TutorialDialog
    {
        public string m_elementName = string.Empty;

        public ETopBarScalerEffectType[] m_scalerTypes;

        public Vector3 m_offset;

        public Vector3 m_rotation;

        /// <summary>
        /// Chains to the two-argument base constructor, so portrait lands in m_charId and
        /// m_spriteName is null.
        /// </summary>
        public TutorialDialogTopBarHighlight(string portrait, string text, ETopBarScalerEffectType[] types, string elementName, Vector3 offset, Vector3 rotation )
            : base(portrait, text)
        {
            m_scalerTypes = types;
            m_elementName = elementName;
            m_offset = offset;
            m_rotation = rotation;
        }

        public bool m_showImage;

        public TutorialImage m_image;

        public TutorialDialogTopBarHighlight(string portrait, string text, ETopBarScalerEffectType[] types, string elementName, Vector3 offset, Vector3 rotation, bool showImage, TutorialImage image)
            : this(portrait, text, types, elementName, offset, rotation)
        {
            m_showImage = showImage;
            m_image = image;
        }

        /// <summary>
        /// Leaves the element name empty, offset and rotation zero, and m_showImage false.
        /// </summary>
        public TutorialDialogTopBarHighlight(string portrait, string text, ETopBarScalerEffectType[] types)
            : this(portrait, text, types, String.Empty, Vector3.zero, Vector3.zero)
        { }
    }
}
