/*
 * Turns touches whose ray hits this collider, or a held key, into press and release edges for its
 * ControllerButton. It skips frames while timeScale is not 1 and the one frame after disabled is
 * set.
 */
using UnityEngine;

public class ControllerCollider : BaseClass
{
	public ControllerButton button;
	public Camera cam;
	
	private bool wasDown;
	
	public KeyCode keyCode;

    public static bool disabled;
	
	void Update()
	{
		if(Time.timeScale != 1)
		{
			return;
		}

        if (disabled)
        {
            disabled = false;
            return;
        }

		bool down = false;
		for(int i = 0; i < Input.touchCount; i++)
		{
			Ray ray = cam.ScreenPointToRay(Input.touches[i].position);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, 100) && hit.collider == cc)
			{
				down = true;
			}
		}
        if (Input.GetKey(keyCode))
        {
            down = true;
        }
		
		if(down && !wasDown)
		{
			button.Down();
		}
		if(!down && wasDown)
		{
			button.Up();
		}
		
		// Skipped frames leave this unchanged.
		wasDown = down;
	}
}
