/*
 * Builds one selectable view per NAG entry by cloning a template view under a shared parent, and
 * tracks the chosen symbol. SetSelected marks the matching view from outside. Tapping a view
 * selects only that view, stores its symbol and hides the popup after a quarter second.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

public class AnnotationPopup : BasePopup {
	[SerializeField] private NAGView nagView;

	string selectedSymbol = "";
	public string SelectedSymbol { get { return selectedSymbol; } }

	protected override void Awake () {
		base.Awake ();
		// The template itself becomes entry 0, so cloning starts at index 1, and each view is
		// given selectedNagView as its callback.
		nagView.SetData (NameConstants.NAG[0], selectedNagView);
		for (int i = 1, max = NameConstants.NAG.Length; i < max; i++) {
			NAGView nv = Instantiate (nagView);
			nv.transform.SetParent (nagView.transform.parent, false);
			nv.SetData (NameConstants.NAG[i], selectedNagView);
		}
	}

	public void SetSelected (string symbol) {
		int childCount;
		Transform parent;

		// Null and "-" are both treated as no symbol.
		if ("-".Equals(symbol) || symbol == null) { //Added for called where symbol is '-'
			symbol = "";
		}

		parent = nagView.transform.parent;
		childCount = parent.childCount;

		for (int i = 0; i < childCount; i++) {
			NAGView nv = parent.GetChild (i).GetComponent<NAGView> ();
			nv.Selected = symbol.Equals (nv.Symbol);
		}

		selectedSymbol = symbol;
	}

	private void selectedNagView (object selected) {
		Transform parent = nagView.transform.parent;
		int childCount = parent.childCount;
		for (int i = 0; i < childCount; i++) {
			NAGView nv = parent.GetChild(i).GetComponent<NAGView> ();
			nv.Selected = false;
		}
		(selected as NAGView).Selected = true;

		selectedSymbol = (selected as NAGView).Symbol;
		Scene0Controller.Instance.CallAfterDelay (0.25f, ()=> {
			hidePopup ();
		});
	}
}
