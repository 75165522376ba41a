/*
 * SliderKnob maps its local x on a track from -3.5 to 3.5 to a value from 0 to 1 and back. It
 * claims MenuManager.handling while dragged and releases it on mouse up, on disable, or once the
 * button is no longer held.
 */
using UnityEngine;

public class Slider : BaseClass {
    public SliderKnob knob;
}

public class SliderKnob : BaseClass {
    private float _val;
    
    public BaseClass cam;
    
    /// <summary>
    /// The setter places the knob at x = val * 7 - 3.5 (0.5 gives 0) without clamping; a drag
    /// clamps before it sets the value.
    /// </summary>
    public float val {
        get {
            return _val;
        }
        set {
            _val = value;
            Vector3 pos = tc.localPosition;
            
            pos.x = val * 7f - 3.5f;
            
            tc.localPosition = pos;
        }
    }
    
    private float sx = 0f;
    
    void OnMouseDown() {
        // Grab offset between pointer and knob, so the knob keeps its position relative to the
        // pointer instead of jumping under it.
        sx = cam.camera.ScreenToWorldPoint(Input.mousePosition).x - tc.localPosition.x;
        
        MenuManager.handling = this;
    }
    
    void OnMouseDrag() {
        float x = cam.camera.ScreenToWorldPoint(Input.mousePosition).x;
        
        Vector3 pos = tc.localPosition;
        
        pos.x = x - sx;

        if(pos.x < -3.5f) pos.x = -3.5f;
        if(pos.x > 3.5f) pos.x = 3.5f;
        
        tc.localPosition = pos;
        
        val = (pos.x + 3.5f) / 7f;
    }
    
    void OnDisable() {
        if(MenuManager.handling == this) {
            MenuManager.handling = null;
        }
    }
    
    void OnMouseUpAsButton() {
        if(MenuManager.handling == this) {
            MenuManager.handling = null;
        }
    }
    
    void Update() {
        // Fallback release, since OnMouseUpAsButton only fires when the button is released over
        // the same collider.
        if(!Input.GetMouseButton(0)) {
            if(MenuManager.handling == this) {
                MenuManager.handling = null;
            }
        }
    }
}
