/*
 * On start, and in edit mode too, copies layer and order onto rc's sortingLayerName and
 * sortingOrder.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChangeSortingLayer : BaseClass {
	public string layer;
	public int order;

	// Use this for initialization
	void Start () {
		rc.sortingLayerName = layer;
		rc.sortingOrder = order;
	}
}
