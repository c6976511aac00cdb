/*
 * Sets this object's width so a GridLayoutGroup fits its active children in at most maxRows rows.
 * It counts active children and rounds up to get columns. It runs on each enable, in the editor
 * too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LimitGridLayoutRows : MonoBehaviour
{
	[SerializeField]
	private int maxRows;
	
	void OnEnable() {
		GridLayoutGroup gridLayout = GetComponent<GridLayoutGroup>();
		if (gridLayout == null) {
			Debug.LogError("no grid layout attached");
			return;
		}

		RectTransform rectTransform = GetComponent<RectTransform>();

		int childCount = 0;
		for (int i = 0; i < rectTransform.childCount; i++) {
			// Inactive children take no grid cell, so they are not counted.
			if (rectTransform.GetChild(i).gameObject.activeSelf) {
				childCount++;
			}
		}

		// For example, 7 active children with maxRows 3 give 2 columns plus 1 for the remainder,
		// so 3.
		int cols = childCount / maxRows;

		if (childCount % maxRows > 0) {
			cols ++;
		}

		// Width is cols times (cell width + 1) plus spacing between columns, and the height is
		// kept.
		rectTransform.sizeDelta = new Vector2(cols * (gridLayout.cellSize.x + 1) + gridLayout.spacing.x * (cols - 1), rectTransform.sizeDelta.y);
	}
}
