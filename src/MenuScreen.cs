/*
 * Base for menu screens. Init hashes the object's name into clip, Show handles music, activates
 * the object and plays that animator state, and Exit deactivates it and renames the listed
 * objects.
 */
using UnityEngine;
using System;

public class MenuScreen : BaseClass {
  [Serializable]
  public class RenameTo {
    public GameObject gameObject;
    public string name;
  }
  public int clip;
  public MusicType music;
  public bool stopMusic;
  public RenameTo[] renameOnExit;

  public virtual void Init() {
    clip = Animator.StringToHash(name);
  }

  /// <summary>
  /// Relies on Init having set clip. If music and stopMusic are both set, playback starts and is
  /// then stopped.
  /// </summary>
  public virtual void Show() {
    if (music != MusicType.None) {
      MusicManager.Play(music);
    }
    if (stopMusic) {
      MusicManager.Stop();
    }
    gc.SetActive(true);
    if (anim != null) {
      anim.Play(clip);
    }
  }

  public virtual void Exit() {
    gc.SetActive(false);
    for(int i = 0; i < renameOnExit.Length; i++) {
      renameOnExit[i].gameObject.name = renameOnExit[i].name;
    }
  }
}
