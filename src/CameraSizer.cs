using UnityEngine;

/// <summary>
/// Sizes all orthographic cameras so the visible area matches the screen's aspect ratio within
/// configured minimum and maximum sizes, with separate limits for portrait and landscape. Awake
/// computes a base half-height, and Update recomputes it when the screen size changes. Zoom then
/// multiplies that base for every camera. In edit mode, testSize stands in for the screen, and
/// gizmos show the limits and the chosen size.
/// </summary>
public class CameraSizer : BaseClass {
	public static CameraSizer instance;
	public Camera[] cameras;
	public Vector2 minSizeLandscape;
	public Vector2 maxSizeLandscape;
	public Vector2 minSizePortrait;
	public Vector2 maxSizePortrait;

	/// <summary>
	/// Used as the screen size whenever the application is not playing, so the gizmos preview
	/// sizing in the editor.
	/// </summary>
	public Vector2 testSize = new Vector2(640, 960);
	/// <summary>
	/// Converts sizes into world units for both the camera half-height and the gizmo rectangles.
	/// </summary>
	public float scale = 1f;

	private int prevScreenHeight;
	private int prevScreenWidth;
	private float orthoSize;

	private float _zoom = 1f;
	public float zoom {
		get {
			return _zoom;
		}

		// Multiplies the orthoSize last computed by SizeCameras, so it must run after Awake.
		set {
			_zoom = value;
			for(int i=0; i < cameras.Length; i++)
			{
				cameras[i].orthographicSize = orthoSize * zoom;
			}
		}
	}

	void OnDrawGizmos()
	{
		DrawRect(minSizePortrait, new Color(0,8,0));
		DrawRect(maxSizePortrait, new Color(0,1,0));
		DrawRect(FindSize(), Color.red);
	}

	/// <summary>
	/// Draws the rectangle centred on this transform in its local space, with sides scaled by
	/// scale.
	/// </summary>
	void DrawRect(Vector2 size, Color c)
	{
		Gizmos.color = c;
		size /= 2;
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(-size.x, size.y) * scale), transform.TransformPoint(new Vector3(size.x, size.y) * scale));
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(-size.x, -size.y) * scale), transform.TransformPoint(new Vector3(size.x, -size.y) * scale));
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(-size.x, size.y) * scale), transform.TransformPoint(new Vector3(-size.x, -size.y) * scale));
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(size.x, size.y) * scale), transform.TransformPoint(new Vector3(size.x, -size.y) * scale));
	}

	/// <summary>
	/// A screen taller than wide uses the portrait limits; a square or wide screen uses the
	/// landscape limits.
	/// </summary>
	Vector2 FindSize()
	{
		Vector2 screenSize = Application.isPlaying? new Vector2(Screen.width, Screen.height) : testSize;

		if(screenSize.x < screenSize.y)
		{
			return FindSize(minSizePortrait, maxSizePortrait);
		}
		
		return FindSize(minSizeLandscape, maxSizeLandscape);
	}

	/// <summary>
	/// Starts from smallSize, the screen's aspect fitted to the minimum height, or to the minimum
	/// width when that is too narrow. It then tries the screen size at scales 1, 1/2, 1/4 and so
	/// on, or 1, 2, 4 and so on, until one fits between the limits, and falls back to smallSize
	/// when the search crosses a limit. For example, with min (320,480), max (640,1136) and a
	/// 640x960 screen, smallSize is (320,480) and scale 1 gives (640,960).
	/// </summary>
	Vector2 FindSize(Vector2 min, Vector2 max)
	{
		Vector2 screenSize = Application.isPlaying? new Vector2(Screen.width, Screen.height) : testSize;

		Vector2 smallSize = new Vector2(screenSize.x * (min.y / screenSize.y), min.y);
		if(smallSize.x < min.x)
		{
			smallSize = new Vector2(min.x, screenSize.y * (min.x / screenSize.x));
		}

		Vector2 size = smallSize;

		if(size.y < screenSize.y)
		{
			float scale = 1;
			while(true)
			{
				size.x = screenSize.x * scale;
				size.y = screenSize.y * scale;
				
				if(size.x > max.x || size.y > max.y)
				{
					scale /= 2f;
				}
				else if(size.x < min.x || size.y < min.y)
				{
					size = smallSize;
					break;
				}
				else
				{
					break;
				}
			}
		}
		else if(size.y > screenSize.y)
		{
			float scale = 1;
			while(true)
			{
				size.x = screenSize.x * scale;
				size.y = screenSize.y * scale;
				
				if(size.x < min.x || size.y < min.y)
				{
					scale *= 2f;
				}
				else if(size.x > max.x || size.y > max.y)
				{
					size = smallSize;
					break;
				}
				else
				{
					break;
				}
			}
		}

		return size;
	}

	void Awake()
	{
		instance = this;
		SizeCameras();
		prevScreenWidth = Screen.width;
		prevScreenHeight = Screen.height;
	}

	void SizeCameras ()
	{
		Vector2 size = FindSize();

		// The orthographic size is half the visible height, so a height of 960 with scale 1 gives
		// 480.
		orthoSize = (size.y/2) * scale;
		for(int i=0; i < cameras.Length; i++)
		{
			cameras[i].orthographicSize = orthoSize * zoom;
		}
	}

	void Update ()
	{
		// A size or orientation change re-runs the sizing, and the stored dimensions are updated
		// so it runs once per change.
		if(prevScreenWidth != Screen.width || prevScreenHeight != Screen.height)
		{

			SizeCameras();

			prevScreenWidth = Screen.width;
			prevScreenHeight = Screen.height;
			
		}
	}
}
