/*
 * White flash overlay: Show turns the object on at opaque white, then Update eases alpha toward
 * zero and turns it off once alpha drops to 0.1 or below.
 */
using UnityEngine;

public class Flash : BaseClass
{
  public static Flash instance;
  void Start() {
    instance = this;
    sc.enabled = true;
  }

  void Update() {
    sc.color = Color.Lerp(sc.color, new Color(1, 1, 1, 0), Time.deltaTime * 20);
    if(sc.color.a <= 0.1f) {
      gc.SetActive(false);
    }
  }

  public void Show() {
    gc.SetActive(true);
    sc.color = Color.white;
  }
}
