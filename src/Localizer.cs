/*
 * Localises UI label text when the object starts. The object's own label and every label beneath
 * it are passed through StringLocalisation.Localise. The one exception is an own label reading
 * exactly the loading placeholder, which instead gets a built-in phrase chosen by the system
 * language.
 */
using UnityEngine;

public class Localizer : MonoBehaviour
{
	private void Start()
	{
		UILabel component = base.GetComponent<UILabel>();
		if (component != null)
		{
			if (component.text == "STRING_LOADING ...")
			{
				this.LoadingTextLocalization(component);
			}
			else
			{
				component.text = StringLocalisation.Localise(component.text);
			}
		}
		// Unity's GetComponentsInChildren also returns a label on this object itself, so that
		// label's new text goes through Localise a second time.
		UILabel[] componentsInChildren = base.GetComponentsInChildren<UILabel>();
		foreach (UILabel uilabel in componentsInChildren)
		{
			uilabel.text = StringLocalisation.Localise(uilabel.text);
		}
	}

	private void LoadingTextLocalization(UILabel thislbl)
	{
		if (Application.systemLanguage == SystemLanguage.French)
		{
			thislbl.text = "Chargement ...";
		}
		else if (Application.systemLanguage == SystemLanguage.Spanish)
		{
			thislbl.text = "Cargando ...";
		}
		else if (Application.systemLanguage == SystemLanguage.Italian)
		{
			thislbl.text = "Carico ...";
		}
		else if (Application.systemLanguage == SystemLanguage.German)
		{
			thislbl.text = "Lade ...";
		}
		else if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			thislbl.text = "ロード中 ...";
		}
		else if (Application.systemLanguage == SystemLanguage.Russian)
		{
			thislbl.text = "Загрузка ...";
		}
		else if (Application.systemLanguage == SystemLanguage.Korean)
		{
			thislbl.text = "로딩 ...";
		}
		else if (Application.systemLanguage == SystemLanguage.Portuguese)
		{
			thislbl.text = "Carregando ...";
		}
		else
		{
			thislbl.text = "Loading ...";
		}
	}
}
