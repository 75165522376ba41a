/*
 * Fills a country list once, on the first Show. Each DataManager country gets one template clone,
 * which carries its code as the button parameter plus its name and flag. The clones are stacked
 * 2.5 units apart, and the template is then hidden.
 */
using UnityEngine;

public class SelectCountryScreen : MenuScreen {
	
	public BaseClass template;
	
	bool initialized;
	
	public override void Show () {
		
		base.Show ();
		
		if (!initialized) {
			
			for (int i = 0; i < DataManager.instance.countries.Length; i++) {
			
				BaseClass item = (BaseClass) Instantiate(this.template);
				item.GetComponent<MyButton>().actions[0].parameter = DataManager.instance.countries[i].code;
				item.GetComponent<MyButton>().label.txt.text = DataManager.instance.countries[i].name;
				item.GetComponent<MyButton>().icon.sc.sprite = DataManager.instance.countries[i].flag;
				item.tc.parent = this.template.tc.parent;
				
				float yOffSet = i * 2.5f;
				
				item.tc.localPosition = new Vector3(0, -2.5f - yOffSet);
				
			}
			
			template.gc.SetActive(false);
			
			initialized = true;
			
		}
		
	}
	
}
