/*
 * Shows the ads purchase entry only while the user's ads are not disabled, rechecked every frame.
 */
using UnityEngine;

public class ShopScreen : MenuScreen {
    public BaseClass ads;
    
    void Update() {
        if(User.adsDisabled) {
            ads.gc.SetActive(false);
        }
        else {
            ads.gc.SetActive(true);
        }
    }
}
