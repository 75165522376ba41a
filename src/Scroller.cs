/*
 * Drags a transform vertically with the mouse inside a hit rectangle and eases it toward a target
 * y. Awake leaves a fixed origin object at the start position as the reference for the hit area
 * and the scroll limits. Update clamps the target between that origin and origin plus height minus
 * the area's height, but only while no drag is active.
 */
using UnityEngine;

public class Scroller : BaseClass {
	
	public Rect hitArea;
	
	public Camera cam;
	
	public Transform origin;
	
	public bool areaBottom;
	
	bool down;
	public float sY;
	
	public float yTo;
	public float height;
	
	void Awake() {
		
		cam = Camera.main;
		
		yTo = tc.localPosition.y;
		
		origin = new GameObject("SCROLLER-ORIGIN").transform;
		origin.parent = tc.parent;
		origin.position = this.tc.position;
		
	}
	
	void OnEnable() {
		
		// Each enable puts it at y = -10, so Update eases it back to yTo.
		this.tc.localPosition = new Vector3(tc.localPosition.x, -10, 0);
	
	}
	
	void Update() {
		
		if (AwardPopup.instance.gc.activeInHierarchy) return;
		
		if (areaBottom) {
			Vector3 offSet = cam.ScreenToWorldPoint(new Vector3(0, 0));
			// With areaBottom set, the area reaches down to the bottom edge of the screen.
			hitArea.height = Mathf.Abs(offSet.y - origin.position.y) - hitArea.y;
		}
		
		Vector3 min = origin.TransformPoint(hitArea.min);
		// The hit area extends downward from origin, so the press test needs y between max.y and
		// min.y.
		Vector3 max = origin.TransformPoint(new Vector3(hitArea.max.x, -hitArea.max.y));
		
		Vector3 mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
		
		if (MenuManager.handling != null) {
			down = false;
			return;
		}
		
		if (!down) {
		
			if (Input.GetMouseButton(0) && mousePos.x >= min.x && mousePos.x <= max.x && mousePos.y <= min.y && mousePos.y >= max.y) {
				
				down = true;
				sY = mousePos.y;
			
			}
			
			// If height is less than the area's height, the lower clamp wins and yTo settles at
			// the origin.
			if (yTo > origin.localPosition.y + height - hitArea.size.y) {
				yTo = origin.localPosition.y + height - hitArea.size.y;
			}
			
			if (yTo < origin.localPosition.y) {
				yTo = origin.localPosition.y;
			}
			
		} else {
			
			
			if (Input.GetMouseButton(0)) {
			
				float deltaY = mousePos.y - sY;
				yTo += deltaY;
				sY = mousePos.y;
			
			} else down = false;
			
		}
		
		tc.localPosition = Vector3.Lerp(tc.localPosition, new Vector3(tc.localPosition.x, yTo, 0), Time.deltaTime * 10);
		
		
	}
	
	void OnDrawGizmos() {
		
		Transform parent = (origin == null) ? tc : origin;
		
		Vector3 min = parent.TransformPoint(hitArea.min);
		Vector3 max = parent.TransformPoint(new Vector3(hitArea.max.x, -hitArea.max.y));
		
		Gizmos.DrawLine(min, max);		
		
	}
	
}
