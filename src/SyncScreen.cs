/*
 * Calibrates the audio and display offsets. Two sliders map knob values 0 to 1 onto offsets of
 * -0.25 to 0.25 s, and Update writes them into Settings every frame. StartSync plays the
 * Synchronization song and alternately flashes two lights in the first quarter of each beat. Taps
 * are stored as offsets from a 0.48 s grid, and on Confirm their negated mean becomes the display
 * offset. OnDisable restores the offsets saved by Show or Confirm, so leaving without Confirm
 * drops slider changes.
 */
using UnityEngine;

using System.Collections.Generic;

public class SyncScreen : MenuScreen {
  public static SyncScreen instance;
  public Slider slider;
  public Slider inputSlider;
  private bool started;
  public BaseClass light1,light2;
  public Sprite lightOn,lightOff;
  public MyButton tap;

  public Sequencer sequencer;
  public float audioOffset;
  public float displayOffset;
  public List<float> offsets = new List<float>();
  public TextMesh audioDisplay;
  public TextMesh displayDisplay;
  public TextMesh device;
  
  Song song;
  
  public int lastBeat = 0;
  int cnt;
  bool on;
  
  float lastAudio;
  float lastDisplay;

  void Awake() {
    instance = this;
  }
  
  public override void Show() {
    base.Show();
    // The knob value is (offset+0.25)/0.5, so an offset of 0.05 puts the knob at 0.6; Update
    // applies the inverse.
    slider.knob.val = (Settings.audioOffset+0.25f)/0.5f;
    if(inputSlider != null) {
      inputSlider.knob.val = (Settings.displayOffset+0.25f)/0.5f;
    }
    audioOffset = Settings.audioOffset;
    displayOffset = Settings.displayOffset;
    Debug.Log(displayOffset);
    displayDisplay.text = (Mathf.Round(displayOffset*1000f)/1000f)+"";
    if(device != null) {
      string deviceName = SystemInfo.deviceModel;
      AndroidJavaClass clazz = new AndroidJavaClass ("android.os.Build");
      deviceName = clazz.GetStatic<string> ("MANUFACTURER") + " " + clazz.GetStatic<string> ("MODEL");
      this.device.text = deviceName;
    }
  }

  /// <summary>
  /// Falls back to index 1 when no song is named Synchronization. A zero-length clip closes the
  /// screen and goes back instead of starting.
  /// </summary>
  public void StartSync() {
    int n = 1;
    for(int i=0;i<DataManager.instance.songs.Count;i++) {
      if(DataManager.instance.songs[i].internalName == "Synchronization") {
        n = i;
        break;
      }
    }
    song = DataManager.instance.songs[n];
    song.GetAudioClip(clip => {
      on = false;
      cnt = 0;
      if(clip.length == 0f) {
        gameObject.SetActive(false);
        MenuManager.instance.Back();
      } else {
        ac.clip = clip;
        ac.volume = Settings.music;
        ac.Play();
        started = true;
      }
    });
    sequencer = new Sequencer(song,new Sequencer.HandleEvent(HandleEvent));
  }

  public void HandleEvent(TimedEvent e) {
  
  }

  /// <summary>
  /// Playback time with the audio calibration and the song's own offset removed; both the sequencer
  /// and Tap use it.
  /// </summary>
  public float time {
  get {
    return ac.time-Settings.audioOffset-song.offset;
  }
  }
  
  void Update() {
    if(lastAudio != Settings.audioOffset) {
      audioDisplay.text = (Mathf.Round(Settings.audioOffset*1000f)/1000f)+"";
      lastAudio = Settings.audioOffset;
    }
    
    if(inputSlider != null && lastDisplay != Settings.displayOffset) {
      displayDisplay.text = (Mathf.Round(Settings.displayOffset*1000f)/1000f)+"";
      lastDisplay = Settings.displayOffset;
    }
    
    if(started) {
      if(Input.GetKeyDown(KeyCode.UpArrow)) {
        Tap();
      }
      sequencer.Run(time);
      
      // currentBeat*100 mod 100 is the beat fraction as a percentage: beat 3.1 gives 10 and lights
      // a lamp, 3.4 gives 40 and clears both. The on flag limits each beat to one lamp, chosen by
      // cnt.
      if(sequencer.currentBeat*100f%100f < 25f) {
        if(!on) {
          if(cnt%2 == 0)
            light1.sc.sprite = lightOn;
          else
            light2.sc.sprite = lightOn;
          cnt++;
        }
        on = true;
      } else {
        light1.sc.sprite = lightOff;
        light2.sc.sprite = lightOff;
        on = false;
      }
    }
    
    // This runs even before StartSync, so moving a slider changes Settings at once.
    Settings.audioOffset = slider.knob.val*0.5f-0.25f;
    if(inputSlider != null) {
    Settings.displayOffset = inputSlider.knob.val*0.5f-0.25f;
    }
  }
  
  public void Tap() {
    if(started) {
      float offset = 0f;
      float t = time;
      // Signed distance to the nearest tick of a 0.48 s grid; a tap at 1.00 s gives 0.04, a tap at
      // 0.90 s is past half the period, so it is recorded as -0.06.
      float diff = t%0.48f;
      if((diff/0.48f)>=0.5f) {
        offset = diff-0.48f;
      } else {
        offset = diff;
      }
      
      offsets.Add(offset);
      
      // The label shows the negated mean, the same value Confirm stores; taps of 0.04 and -0.02
      // show -0.01.
      float avg = 0f;
      for(int i=0;i<offsets.Count;i++) {
        avg+=offsets[i];
      }
      if(offsets.Count > 0)
        displayDisplay.text = (Mathf.Round(-avg/offsets.Count*1000f)/1000f)+"";
    }
  }

  /// <summary>
  /// Puts back the offsets saved at Show or at the last Confirm and drops recorded taps.
  /// </summary>
  void OnDisable() {
    started = false;
    ac.Stop();
    Settings.audioOffset = audioOffset;
    if(inputSlider != null) {
      Settings.displayOffset = displayOffset;
      Debug.Log(Settings.displayOffset);
    }
    offsets.Clear();
  }
  
  /// <summary>
  /// Writes the defaults both to Settings and to the saved copies, so OnDisable keeps them, then
  /// stops playback.
  /// </summary>
  public void ResetSync() {
    Settings.audioOffset = audioOffset = Settings.audioOffsetDefault;
    Settings.displayOffset = displayOffset = Settings.displayOffsetDefault;
    displayDisplay.text = (Mathf.Round(displayOffset*1000f)/1000f)+"";
    offsets.Clear();
    slider.knob.val = (Settings.audioOffset+0.25f)/0.5f;
    if(inputSlider != null) {
      inputSlider.knob.val = (Settings.displayOffset+0.25f)/0.5f;
    }
    started = false;
    ac.Stop();
  }
  
  /// <summary>
  /// Case-insensitive; any text other than true counts as false.
  /// </summary>
  public void Confirm(string back) {
    Confirm(back.ToLower() == "true");
  }
  
  /// <summary>
  /// Saves the current slider values as the kept offsets. If taps were recorded, their negated mean
  /// replaces the display offset. With back set, it reports achievement progress and opens
  /// Settings.
  /// </summary>
  public void Confirm(bool back) {
    Debug.LogWarning(back);
    audioOffset = Settings.audioOffset;
    if(inputSlider != null) {
      displayOffset = Settings.displayOffset;
    }
    if(offsets.Count > 0) {
      float avg = 0f;
      for(int i=0;i<offsets.Count;i++) {
        avg+=offsets[i];
      }
      Settings.displayOffset = displayOffset = -avg/offsets.Count;
    } else {
      Settings.displayOffset = displayOffset;
    }
    if(back) {
      GameServicesWrapper.ReportAchievement("ACHIEVEMENT_ID_PLACEHOLDER",0.1f);
      MenuManager.instance.ShowScreen("Settings");
    }
  }
}
