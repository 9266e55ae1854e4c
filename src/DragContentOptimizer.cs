/*
 * Each frame, shows objectForHiding only while spriteForVisibleTest is visible in the nearest
 * parent UIPanel, changing the active state only when it differs.
 */
using UnityEngine;

public class DragContentOptimizer : MonoBehaviour {

	public GameObject objectForHiding;
	public UISprite spriteForVisibleTest;

	UIPanel panel;	// ScrollView panel

	void Start () {
		panel = NGUITools.FindInParents<UIPanel>(gameObject);
	}
	
	void Update () {
		if ( panel.IsVisible(spriteForVisibleTest) ) {
			if( !objectForHiding.activeSelf ) {
				objectForHiding.SetActive(true);
			}
		}
		else {
			if( objectForHiding.activeSelf ) {
				objectForHiding.SetActive(false);
			}
		}
	}
}
