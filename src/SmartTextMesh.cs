using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class SmartTextMesh : MonoBehaviour {
    private TextMesh TheMesh;
    public string UnwrappedText;
    public float MaxWidth;

    public bool NeedsLayout = true;

    void Start(){
        TheMesh = GetComponent<TextMesh>();
    }

    /// <summary>
    /// Breaks UnwrappedText between words so each line's rendered width stays within MaxWidth; a
    /// word wider than MaxWidth gets a line of its own. Set NeedsLayout after changing the text.
    /// </summary>
    void Update(){
        if (!NeedsLayout)
            return;
        NeedsLayout = false;

        // A MaxWidth of zero turns wrapping off.
        if (MaxWidth == 0f) {
            TheMesh.text = UnwrappedText;
            return;
        }
        string[] words = UnwrappedText.Split(' ');
        string wrapped = string.Empty;
        string line = string.Empty;
        for(int i=0;i<words.Length;i++) {
            TheMesh.text = line == string.Empty ? words[i] : line + " " + words[i];
            if(line != string.Empty && TheMesh.renderer.bounds.size.x>MaxWidth) {
                wrapped += line + "\n";
                line = words[i];
            } else {
                line = TheMesh.text;
            }
        }
        TheMesh.text = wrapped + line;
    }
}
