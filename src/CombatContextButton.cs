/*
 * Manages scene buttons looked up by object name, of which Activate shows at most one at a time
 * with a short scale pop. Initialise must run first to find the buttons, hide them and point their
 * messages at the CombatController.
 */
using System;
using UnityEngine;

public class CombatContextButton
{
	public Vector3 buttonOffset = Vector3.zero;
	private string[] tagNames;
	private GameObject[] objects;
	
	public CombatContextButton(string[] tags)
	{
		// The copy keeps later changes to the caller's array from reaching this object.
		this.tagNames = (string[])tags.Clone();
		this.objects = new GameObject[this.tagNames.Length];
	}
	
	public void Initialise()
	{
		for (int i = 0; i < this.tagNames.Length; i++)
		{
			this.objects[i] = GameObject.Find(this.tagNames[i]);
			NGUITools.SetActive(this.objects[i], false);
			// The offset is added on each call, so a second Initialise shifts the buttons again.
			this.objects[i].transform.localPosition += this.buttonOffset;
			UIButtonMessage component = this.objects[i].GetComponent<UIButtonMessage>();
			component.target = CombatController.GetInstance().gameObject;
		}
	}
	
	public void Activate(string activate)
	{
		for (int i = 0; i < this.tagNames.Length; i++)
		{
			if (activate.CompareTo(this.tagNames[i]) == 0)
			{
				// An already visible button gets no pop, and a name that matches no entry hides
				// every button.
				if (!this.objects[i].activeSelf)
				{
					NGUITools.SetActive(this.objects[i], true);
					this.objects[i].transform.localScale = new Vector3(2f, 2f, 2f);
					TweenScale.Begin(this.objects[i], 0.1f, new Vector3(1f, 1f, 1f));
				}
			}
			else
			{
				NGUITools.SetActive(this.objects[i], false);
			}
		}
	}
}
