/*
 * Builds the scrolling song list and plays previews through the screen's audio source. Show
 * destroys every sibling of the hidden template, then clones the template once per song. Rows are
 * stacked 3.5 units apart, and the scroller is sized to match. Rows call PreviewSong and StopSong
 * via instance, and these call Stopped on rows to reset their buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class SongSelectScreen : MenuScreen {
  public static SongSelectScreen instance;
  public SongSelectItem template;
  public Scroller scroller;
  public List<SongSelectItem> items;
  
  void Start() {
    instance = this;
  }
  
  public override void Show() {
    base.Show();
    int c = template.tc.parent.childCount;
    for(int i=0;i<c;i++) {
      if(template.tc.parent.GetChild(i) != template.tc) {
        Destroy(template.tc.parent.GetChild(i).gameObject);
      }
    }
    items.Clear();
    template.gameObject.SetActive(false);
    c = 0;
    SongSelectItem item;
    List<Song> copySongs = new List<Song>();
    for(int i=0;i<DataManager.instance.songs.Count;i++) {
      copySongs.Add(DataManager.instance.songs[i]);
    }
    // Comparing y to x puts true before false, so downloaded songs sort first; ties fall back to
    // display-name order.
    copySongs.Sort((x,y) => {
      int c2 = y.downloaded.CompareTo(x.downloaded);
      if (c2 == 0)
        c2 = x.displayName.CompareTo(y.displayName);
      return c2;
    });
    for(int i=0;i<copySongs.Count;i++) {
      // Outside the editor, Synchronization and Tutorial get no row. c counts only created rows,
      // so the positions leave no gaps.
      if(!Application.isEditor && (copySongs[i].internalName == "Synchronization" || copySongs[i].internalName == "Tutorial"))
        continue;
      item = (SongSelectItem)Instantiate(template);
      item.gameObject.SetActive(true);
      item.tc.parent = template.tc.parent;
      item.tc.localPosition = new Vector3(0f,-3.5f*c,0f);
      item.Init(copySongs[i]);
      items.Add(item);
      c++;
    }
    
    // With 4 rows the scroll height is 10.5, the offset of the last row; with no rows it becomes
    // -3.5.
    scroller.height = 3.5f*(c-1);
  }
  
  /// <summary>
  /// Other rows are reset before the clip arrives; playback itself starts in the GetAudioClip
  /// callback.
  /// </summary>
  public void PreviewSong(Song song) {
    MusicManager.Stop();
    for(int i=0;i<items.Count;i++) {
      if(items[i].song != song)
        items[i].Stopped();
    }
    song.GetAudioClip(c => {
      ac.clip = c;
      ac.Play();
    });
  }
  
  public void StopSong() {
    ac.Stop();
    for(int i=0;i<items.Count;i++) {
      items[i].Stopped();
    }
    MusicManager.Play(MusicType.SELECT_MUSIC);
  }
  
  void OnDisable() {
    ac.Stop();
    for(int i=0;i<items.Count;i++) {
      items[i].Stopped();
    }
  }
}
