/*
 * Draws an integer with one sprite per digit: the ones digit sits at the original sprite, and each
 * higher digit sits one spacing further left. Start clones the original into amount digit slots
 * and, when an eleventh digit sprite exists, adds a separator before every third digit. Update
 * eases the shown value toward val and sets which digits and separators are visible.
 */
using UnityEngine;

public class SpriteLabel : BaseClass {

	//==========================================
	//
	//  Public Member Variables
	//
	//==========================================

	public int amount = 7;
	public int val;
	public float displayed;
	public float spacing = 0.5f;
	public BaseClass original;
	public bool fillZeroes;
	public BaseClass[] sprites;
	public BaseClass[] commas;
	public Sprite[] digits;
	public float delay;



	//==========================================
	//
	//  Getters/Setters
	//
	//==========================================

	public Color color {
		get {
			return sprites[0].sc.color;
		} set {
			for(int i = 0; i < sprites.Length; i ++) {
				sprites[i].sc.color = value;
				original.sc.color = value;
			}
		}
	}



	//==========================================
	//
	//  Other Methods
	//
	//==========================================

	void Start () {
		if(sprites.Length == 0) {
			// Clones are built only when no sprites were assigned in the inspector.
			sprites = new BaseClass[amount];
			sprites[0] = original;
			commas = new BaseClass[amount/3];
			float x = spacing;
			for(int i = 1; i < amount; i ++) {
				// digits[10] is the separator sprite. With amount 7, separators go before digits 3
				// and 6, and each one pushes every later digit 0.2 spacing further left (-0.4,
				// then +0.6).
				if(digits.Length > 10 && i % 3 == 0 && i != 0) {
					commas[i/3 - 1] = (BaseClass)Instantiate(original);
					commas[i/3 - 1].sc.sprite = digits[10];
					commas[i/3 - 1].tc.parent = original.tc.parent;
					x -= spacing * 0.4f;
					commas[i/3 - 1].tc.localPosition = original.tc.localPosition - new Vector3(x, 0, 0);
					x += spacing * 0.6f;
					commas[i/3 - 1].tc.localScale = original.tc.localScale;
					commas[i/3 - 1].gc.SetActive(false);
					commas[i/3 - 1].rc.sortingOrder = original.sc.sortingOrder;
				}
				sprites[i] = (BaseClass)Instantiate(original);
				sprites[i].tc.parent = original.tc.parent;
				sprites[i].tc.localPosition = original.tc.localPosition - new Vector3(x, 0, 0);
				x += spacing;
				sprites[i].tc.localScale = original.tc.localScale;
				sprites[i].gc.SetActive(false);
				sprites[i].rc.sortingOrder = original.sc.sortingOrder;
			}
		}
	}

	void Update () {
		if(delay > 0) {
			delay -= MenuManager.deltaTime;
		} else {
			// Each frame displayed closes a deltaTime*20 fraction of its gap to val and snaps to
			// val within 0.01. It stays still while delay counts down.
			displayed = Mathf.Lerp(displayed, val, MenuManager.deltaTime * 20);
			if(Mathf.Abs(displayed - val) < 0.01f) {
				displayed = val;
			}
		}
		int n = (int)Mathf.Ceil(displayed);
		if(digits.Length > 10) {
			for(int i = 0; i < commas.Length; i ++) {
				if(commas[i] != null) {
					// Separator i shows once n reaches 1000^(i+1); for example, 1000 shows the
					// first separator.
					commas[i].gc.SetActive(n >= Mathf.Pow(1000, i + 1));
				}
			}
		}
		for(int i = 0; i < sprites.Length; i ++) {
			int d = n % 10;
			sprites[i].sc.sprite = digits[d];
			// Leading zeros are hidden except the ones digit, so 0 still shows one digit;
			// fillZeroes shows them as zeros instead. Digits beyond the slot count are dropped.
			sprites[i].gc.SetActive(n != 0 || i == 0);
			if(fillZeroes && !sprites[i].gc.activeSelf) {
				sprites[i].gc.SetActive(true);
				sprites[i].sc.sprite = digits[0];
			}
			n /= 10;
		}
	}
}
