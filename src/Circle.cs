/*
 * Grows this transform's scale by a tenth per second while animations are enabled, subtracting 2
 * once x reaches 2 so the growth repeats.
 */
using UnityEngine;

public class Circle : BaseClass {
    void Start() {
	
	}
	
	void Update() {
        if (Settings.anims) {
            tc.localScale += Vector3.one * Time.deltaTime / 10;
            if (tc.localScale.x >= 2) tc.localScale -= Vector3.one * 2;
        }
	}
}
