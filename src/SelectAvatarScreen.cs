/*
 * Rebuilds an avatar picker grid each time it shows. Earlier items beside the template are
 * destroyed, and clones of the template are laid out four per row, 3 units apart. When User.fbId
 * is set, the first slot holds a remote profile picture loaded by LoadAvatar, and the built-in
 * avatars shift one slot along.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectAvatarScreen : MenuScreen {
	
	public BaseClass template;
	
	public override void Show () {
	
		base.Show ();
		
		// childCount is read once, and the template is skipped so it survives as the source for
		// cloning.
		for (int i = template.tc.parent.childCount, j = 0; j < i; j++) {
			if (template.tc.parent.GetChild(j) != template.tc) {
				Destroy(template.tc.parent.GetChild(j).gameObject);
			}
		}
	
		int count = 0;
		
		// The template is active while cloning so the copies start active; it is hidden again at
		// the end.
		template.gc.SetActive(true);
		
		if (!string.IsNullOrEmpty(User.fbId)) {
			
			++count;
			
			BaseClass item = (BaseClass) Instantiate(this.template);
			item.GetComponent<MyButton>().actions[0].parameter = "http://graph.facebook.com/" + User.fbId + "/picture?type=square&width=200&height=200";
			item.sc.sprite = item.GetComponent<MyButton>().normalState = item.GetComponent<MyButton>().overState = null;
			item.tc.parent = this.template.tc.parent;
			
			StartCoroutine(LoadAvatar("http://graph.facebook.com/" + User.fbId + "/picture?type=square&width=200&height=200", item));
			
			item.tc.localPosition = new Vector3(-4.5f, -2.5f);
			
		}
		
		for (int i = 0; i < MenuManager.instance.avatars.Length; i++) {
		
			BaseClass item = (BaseClass) Instantiate(this.template);
			// Built-in avatars carry one-based indices as their button parameter. With count 1,
			// avatar i = 3 lands in slot 4, at x -4.5 and y -5.5.
			item.GetComponent<MyButton>().actions[0].parameter = string.Empty + (i + 1);
			item.sc.sprite = item.GetComponent<MyButton>().normalState = item.GetComponent<MyButton>().overState = MenuManager.instance.avatars[i];
			item.tc.parent = this.template.tc.parent;
			
			float xOffSet = ((i + count) % 4) * 3;
			float yOffSet = ((i + count) / 4) * 3;
			
			item.tc.localPosition = new Vector3(-4.5f + xOffSet, -2.5f - yOffSet);
			
		}
		
		template.gc.SetActive(false);
		
	}
	
	IEnumerator LoadAvatar(string url, BaseClass item) {
		
		WWW www = new WWW(url);
		www.threadPriority = ThreadPriority.BelowNormal;
		
		yield return www;
		
		// When the download fails or yields no texture, the item keeps the blank sprites.
		Texture2D texture = www.texture;
		if (string.IsNullOrEmpty(www.error) && texture != null) {
			
			// Builds the sprite from the whole texture with a centred pivot and uses it for the
			// renderer and both button states.
			item.GetComponent<MyButton>().normalState = item.GetComponent<MyButton>().overState = item.sc.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			
		}
		
		
	}
	
}
