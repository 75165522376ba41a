/*
 * Keeps this object pinned to an edge or corner of the camera's view, every frame after movement
 * has run. The screen point comes from position, plus an eased pixel offset, and is turned into a
 * world point; the object's z is kept, and with horizontalOnly its y is kept too.
 */
using UnityEngine;

public class Anchor : BaseClass {
	public Position position;
	public Vector3 offset;
	public Vector3 offsetTo;
	public Camera cam;

	public bool horizontalOnly;

	// Use this for initialization
	void Start () {
		if (cam == null)
			cam = Camera.main;
	}

	void OnEnable() {
		if (cam == null)
			cam = Camera.main;
		// Places the object as soon as it is enabled instead of waiting for the first LateUpdate,
		// so it never shows a frame at its old place.
		LateUpdate();
	}
	
	// Update is called once per frame
	public void LateUpdate () {
		float y = 0;
		if (horizontalOnly)
			y = tc.position.y;
		// Eases offset toward offsetTo by deltaTime*10 of the remaining gap each frame; at 60 fps
		// that is about a sixth per frame.
		offset = Vector3.Lerp(offset,offsetTo,Time.deltaTime*10);
		Vector2 anchorScreen = Vector2.zero;
		if (position == Position.TOP || position == Position.TOP_LEFT || position == Position.TOP_RIGHT)
			anchorScreen.y = Screen.height;
		if (position == Position.LEFT || position == Position.RIGHT)
			anchorScreen.y = Screen.height/2f;
		if (position == Position.BOTTOM || position == Position.BOTTOM_LEFT || position == Position.BOTTOM_RIGHT)
			anchorScreen.y = 0;
		if (position == Position.LEFT || position == Position.TOP_LEFT || position == Position.BOTTOM_LEFT)
			anchorScreen.x =  0;
		if (position == Position.RIGHT || position == Position.TOP_RIGHT || position == Position.BOTTOM_RIGHT)
			anchorScreen.x = Screen.width;
		if (position == Position.TOP || position == Position.BOTTOM)
			anchorScreen.x = Screen.width/2f;
		
		// offset is in screen pixels, since only its x and y are added to the anchor before
		// conversion; for example TOP_RIGHT with offset (-20,-20) targets (Screen.width-20,
		// Screen.height-20).
		Vector3 posTo = cam.ScreenToWorldPoint(anchorScreen+(Vector2)offset);
		posTo.z = tc.position.z;
		if (horizontalOnly)
			posTo.y = y;
		tc.position = posTo;
	}

	public enum Position {
		TOP,
		LEFT,
		BOTTOM,
		RIGHT,
		TOP_LEFT,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT
	}
}
