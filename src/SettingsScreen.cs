/*
 * Shows and edits the player's profile and options. Show loads the sliders, avatar, country flag
 * and ads panel from User and Settings, and Display refreshes the nickname, the social connect
 * buttons and the language. Update re-runs Display whenever User.updateCount differs from the
 * stored snapshot, copies both slider values back into Settings every frame, and submits a
 * nickname edit once the field loses focus. OnDisable sends any edit still pending, then calls
 * ImmersiveMode.AddCurrentActivity, which pairs with the ImmersiveMode.Clear call in Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingsScreen : MenuScreen {
    public static SettingsScreen instance;
    
    public MyButton connectFb;
    public MyButton disconnectFb;
    
    public MyButton connectTwitter;
    public MyButton disconnectTwitter;
    
    public UnityEngine.UI.InputField txtNickname;
    
    /// <summary>
    /// Snapshot of User.updateCount taken by Display; any difference seen in Update means user data
    /// changed and the screen is redrawn.
    /// </summary>
    public int updateCount = 0;
    
    public SliderKnob sliderSound;
    public SliderKnob sliderMusic;
    
    public TextMesh lang;
    public TextMesh country;
    public BaseClass flag;
    
    public AvatarLoader avatar;
    
    public BaseClass adsiOS;
    public BaseClass adsAndroid;
    public BaseClass adsRemoved;
    public BaseClass adsRemovedLabel;
    
    public TextMesh device;
	
    /// <summary>
    /// Set while the nickname field has focus; the first frame without focus consumes it, so each
    /// editing session submits at most once.
    /// </summary>
    private bool submitName = false;
    
	void Awake() {
        instance = this;
        
        string model = SystemInfo.deviceModel;
        
        // The SystemInfo model is overwritten by the Android Build manufacturer and model, joined
        // with a space.
        AndroidJavaClass build = new AndroidJavaClass("android.os.Build");
        model = build.GetStatic<string>("MANUFACTURER") + " " + build.GetStatic<string>("MODEL");
        
        device.text = model;
	}
    
    public override void Show() {
        base.Show();
        
        Display();
        
        ImmersiveMode.Clear();
        
        sliderSound.val = Settings.sound;
        sliderMusic.val = Settings.music;
        
        avatar.Load(User.avatar, true, false);
        
        DataManager.Country c = User.countryObject;
        
        country.text = c.name;
        flag.sc.sprite = c.flag;
        
        if(User.adsDisabled) {
            adsiOS.gc.SetActive(false);
            adsAndroid.gc.SetActive(false);
            adsRemoved.gc.SetActive(true);
            
            // TimeSpan.Days truncates toward zero and is then clamped to 1, so 0.6 days left or an
            // already passed date both show "Days left: 1".
            int days = (User.adsDisabledDate - System.DateTime.Now).Days;
            if(days < 1) days = 1;
            adsRemovedLabel.txt.text = "Days left: " + days;
        }
        else {
            adsiOS.gc.SetActive(false);
            adsAndroid.gc.SetActive(true);
            adsRemoved.gc.SetActive(false);
        }
    }
    
    private void Display() {
        updateCount = User.updateCount;
        
        txtNickname.text = User.name;
		connectFb.CheckConnect();
		disconnectFb.CheckConnect();
        
        connectTwitter.CheckConnect();
        disconnectTwitter.CheckConnect();
        
        lang.text = Settings.lang;
    }
    
    void Update() {
        if(updateCount != User.updateCount) {
            Display();
        }
        
        if(txtNickname.isFocused) {
            submitName = true;
        }
        else {
            if(submitName) {
                // A name under 3 characters is rejected by restoring the current name; an
                // unchanged name sends nothing.
                if(txtNickname.text.Length < 3) {
                    txtNickname.text = User.name;
                }
                else if(User.name != txtNickname.text) {
                    // Kept so the error callback can put the old name back and redraw the field.
                    string prevName = User.name;
                    
                    User.SetName(txtNickname.text, delegate(Dictionary<string, object> Results, string[] errors) { 
                        if(errors != null && errors.Length > 0) {
                            DialogWrapper.Alert("Error", Settings.Translate(errors[0]));
                            User.name = prevName;
                            Display();
                        }
                    });
                }
                
                submitName = false;
            }
        }
        
        Settings.sound = sliderSound.val;
        Settings.music = sliderMusic.val;
    }
    
    void OnDisable() {
        if(submitName) {
            // Same rule as Update, except that a too-short name is left as typed and the callback
            // does not redraw, since the screen is going away.
            if(txtNickname.text.Length >= 3 && User.name != txtNickname.text) {
                string prevName = User.name;
                
                User.SetName(txtNickname.text, delegate(Dictionary<string, object> Results, string[] errors) { 
                    if(errors != null && errors.Length > 0) {
                        DialogWrapper.Alert("Error", Settings.Translate(errors[0]));
                        User.name = prevName;
                    }
                });
            }
            
            submitName = false;
        }
        
        ImmersiveMode.AddCurrentActivity();
    }
}
