/*
 * Draws an IMGUI text field over this object's sprite bounds each frame, edits val up to maxLength
 * characters, and sets focussed while that field has keyboard focus.
 */
using UnityEngine;


public class TextField : BaseClass {
  public GUISkin skin;
  public GUIStyle style;
  public Camera cam;
  public string val = string.Empty;
  public bool focussed;
  public int maxLength = 12;

  float prevSize;

  void OnGUI() {
    // The style is rebuilt only when the camera size changes; the font size is screen height over
    // 40, so 1080 px gives 27.
    if(cam.orthographicSize != prevSize) {
      style = new GUIStyle(skin.textField);
      style.fontSize = (int)Mathf.Round(Screen.height/40f);
      prevSize = cam.orthographicSize;
    }
    // These are the top-left and bottom-right corners in screen space; y is flipped because GUI
    // coordinates grow downward.
    Vector3 a = cam.WorldToScreenPoint(sc.bounds.center-new Vector3(sc.bounds.size.x,-sc.bounds.size.y)/2f);
    a.y = Screen.height-a.y;
    Vector3 b = cam.WorldToScreenPoint(sc.bounds.center+new Vector3(sc.bounds.size.x,-sc.bounds.size.y)/2f);
    b.y = Screen.height-b.y;
    Vector3 size = b-a;
    // The instance ID names the control so its focus can be checked below.
    GUI.SetNextControlName(GetInstanceID().ToString());
    val = GUI.TextField(new Rect(a.x,a.y,size.x,size.y),val,maxLength,style);
    focussed = GUI.GetNameOfFocusedControl() == GetInstanceID().ToString();
  }
}
