/*
 * Builds and auto-scrolls an endless credits roll. Start stacks two logos and the localised title
 * and team labels of three discipline lists downward, records each as a DragItem with its height
 * in stacking order, and then measures the total height. Each frame, Update scrolls the draggable
 * panel; past a fixed threshold it moves items from one end of the list to the other and shifts
 * the panel back by the same amount, so the content loops. UpdateDragItems then offsets every item
 * and activates only those near the clip region.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
class Discipline
{
	public string title = string.Empty;
	public string team = string.Empty;
}

/// <summary>
/// Pairs a credits element with the vertical space it takes, including any spacing added after it.
/// </summary>
class DragItem
{	
	public Transform tf;
	public float height;
	
	public DragItem(Transform t, float h)
	{
		tf = t;
		height = h;
	}
}

public class OptionsCreditsPage : MonoBehaviour
{
	[SerializeField] private Discipline[] m_disciplines;
	[SerializeField] private Discipline[] m_vallaraPunDisciplines;
	[SerializeField] private Discipline[] m_vallaraDisciplines;

	[SerializeField] private GameObject m_titlePrefab;
	[SerializeField] private GameObject m_teamPrefab;
	[SerializeField] private Transform m_labelContainer;
	[SerializeField] private UIDraggablePanel m_draggablePanel;
	[SerializeField] private UIPanel m_uiPanel;
	[SerializeField] private UITexture m_OBROFEN;
	[SerializeField] private UITexture m_Valdemex;
	[SerializeField] private Vector3 m_large = new Vector3(40,40,40);
	[SerializeField] private Vector3 m_normal = new Vector3(34,34,34);
	[SerializeField] private float m_teamSpacing = 20;
	[SerializeField] private float m_movementSpeed = 50;

	private List<DragItem> m_dragItems = new List<DragItem>();
	private Vector3 m_dragMove = Vector3.zero;
	private float m_creditsHeight;
	private bool m_hasStarted;

	void Start()
	{
		// These bounds are taken before any label is created, and each logo's height is set to one
		// and a half times their height.
		Bounds s = NGUIMath.CalculateRelativeWidgetBounds(m_labelContainer.transform);
		Vector3 pos = new Vector3(0,0,-10);
		
		AddLogo(m_OBROFEN.transform, s.size.y*1.5f, ref pos);
		AddCreditsList(m_disciplines, ref pos);
		AddLogo(m_Valdemex.transform, s.size.y*1.5f, ref pos);
		AddCreditsList(m_vallaraPunDisciplines, ref pos);
		AddCreditsList(m_vallaraDisciplines, ref pos);
		
		s = NGUIMath.CalculateRelativeWidgetBounds(m_labelContainer.transform);
		m_creditsHeight = s.size.y;

		// OnEnable resets the panel only after Start has built the items.
		m_hasStarted = true;
	}
	
	void OnEnable()
	{
		if(m_hasStarted){
			m_draggablePanel.ResetPosition();
		}
	}

	/// <summary>
	/// Updates the drag item with the new position
	/// </summary>
	void Update()
	{
		// Speed is in units per second of game time, e.g. 50 at 0.02 s per frame moves the panel 1
		// unit.
		m_dragMove.y = m_movementSpeed * App.Instance.GameTimer.GetDeltaTime();
		m_draggablePanel.MoveRelative(m_dragMove);

		float dy = 0;
		// Moving up, including at zero momentum: while the panel is above 600, the top item is
		// placed below the bottom one and the panel is moved down by its height, while dy moves
		// every item up by the same amount so the screen does not jump; the counter stops after
		// one full pass of the list.
		if(m_draggablePanel.currentMomentum.y >= 0)
		{
			int c = 0;
			// Handle momentum moving up
			while(m_draggablePanel.transform.localPosition.y > 600)
			{
				DragItem first = m_dragItems[0];
				DragItem last = m_dragItems[m_dragItems.Count-1];
				
				Vector3 newPos = first.tf.localPosition;
				newPos.y = last.tf.localPosition.y - last.height;
				first.tf.localPosition = newPos;
				
				m_dragItems.RemoveAt(0);
				m_dragItems.Add(first);
				m_draggablePanel.MoveRelative(new Vector3(0, -first.height, 0));
				dy += first.height;
				
				if(++c == m_dragItems.Count)
					break;
			}
		}
		else if(m_draggablePanel.currentMomentum.y < 0)
		{
			int c = 0;
			// Handle momentum moving down
			while((m_draggablePanel.transform.localPosition.y-m_creditsHeight) < -600)
			{
				DragItem first = m_dragItems[0];
				DragItem last = m_dragItems[m_dragItems.Count-1];
				
				Vector3 newPos = last.tf.localPosition;
				newPos.y = first.tf.localPosition.y + last.height;
				last.tf.localPosition = newPos;
				
				m_dragItems.RemoveAt(m_dragItems.Count-1);
				m_dragItems.Insert(0, last);
				m_draggablePanel.MoveRelative(new Vector3(0, last.height, 0));
				dy -= last.height;
				
				if(++c == m_dragItems.Count)
					break;
			}
		}
		
		UpdateDragItems(0, dy);		
	}
	
	void AddLogo(Transform logoTransform, float height, ref Vector3 pos)
	{
		logoTransform.localPosition = pos;
		var item = new DragItem(logoTransform.transform, height);
		m_dragItems.Add(item);
		pos.y-=height;
	}
	
	void AddCreditsList(Discipline[] list, ref Vector3 pos)
	{
		for(int i=0; i<list.Length; i++)
		{
			Discipline discipline = list[i];
			
			// Titles use the larger scale and team names the normal one; only the team label's
			// item carries the extra spacing.
			CreateLabel(m_titlePrefab, StringLocalisation.Localise(discipline.title), ref pos, ref m_large);
			DragItem item = CreateLabel(m_teamPrefab, StringLocalisation.Localise(discipline.team), ref pos, ref m_normal);
			
			if(i == list.Length-1){
				// The last entry of a list gets sixteen spacings, and an entry followed by one
				// with an empty team gets four, e.g. 320 or 80 at the default spacing of 20; any
				// other entry gets one.
				item.height += m_teamSpacing*16;
			}else{
				var next = list[i+1];
				if(string.IsNullOrEmpty(next.team)){
					item.height += m_teamSpacing*4;
				}else{
					item.height += m_teamSpacing;
				}
			}
			
			pos.y-=m_teamSpacing;
		}
	}
	
	DragItem CreateLabel(GameObject prefab, string text, ref Vector3 pos, ref Vector3 scale)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = m_labelContainer;
		go.transform.localScale = scale;
		
		go.transform.localPosition = pos;
		UILabel label = go.GetComponent<UILabel>();
		label.text = text;
		
		Bounds s = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
		// The bounds are in the label's local units, so they are scaled to give its height in the
		// container's space.
		pos.y-=(s.size.y*scale.y);
		
		DragItem item = new DragItem(go.transform, (s.size.y*scale.y));
		m_dragItems.Add(item);
		
		return item;
	}
	
	void UpdateDragItems(float dx, float dy)
	{	
		// Positions change only when a wrap happened this frame, but visibility is rechecked every
		// frame.
		bool dragging = !Mathf.Approximately(dx, 0) || !Mathf.Approximately(dy, 0);
		
		for(int i=0; i<m_dragItems.Count; i++)
		{
			if(dragging)
			{
				Vector3 pos = m_dragItems[i].tf.localPosition;
				pos.x+=dx;
				pos.y+=dy;
				m_dragItems[i].tf.localPosition = pos;
			}
			
			// The first and last items in the current order always stay active; any other item is
			// active while it overlaps the clip height around the clip centre, with a 20-unit
			// allowance below the bottom edge.
			bool forceVisibilityOnLogo = (i==0) || (i==(m_dragItems.Count-1));
			float actualy = m_dragItems[i].tf.localPosition.y-m_uiPanel.clipRange.y;
						
			m_dragItems[i].tf.gameObject.SetActive( forceVisibilityOnLogo || 
												    ((actualy-m_dragItems[i].height) <= (m_uiPanel.clipRange.w/2) &&
												    (actualy+20) >= (-m_uiPanel.clipRange.w/2)));
		}
	}
}
