/*
 * Cuts a TextMesh's text to fit MaxWidth. When NeedsLayout is set, Update rebuilds the text one
 * character at a time and stops before the first character that pushes the rendered half-width
 * past MaxWidth.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class TruncateText : MonoBehaviour {
    private TextMesh TheMesh;
    public float MaxWidth;
       
    public bool NeedsLayout = true;
     
    void Start(){
        TheMesh = GetComponent<TextMesh>();
    }
     
    void Update(){
        if (!NeedsLayout)
            return;
        NeedsLayout = false;

        // A MaxWidth of zero leaves the text as is. extents.x is half the bounds width, so
        // MaxWidth is compared with half the text width.
        if (MaxWidth == 0f)
            return;
        string completetext = TheMesh.text;
        TheMesh.text = string.Empty;
        for(int i=0;i<completetext.Length;i++) {
            char c = completetext[i];
            string lasttext = TheMesh.text;
            TheMesh.text += c;
            if(TheMesh.renderer.bounds.extents.x>MaxWidth) {
                TheMesh.text = lasttext;
                return;
            }
        }
    }
}
