/*
 * Flashes when a life is lost: Show sets sc white, tints the sprites deathColor and sets a 0.3
 * second delay; afterwards Update fades sc to transparent and the sprites back to white, then
 * calls gc.SetActive(false) once alpha is at most 0.005.
 */
using UnityEngine;

public class LostLife : BaseClass
{
	public static LostLife instance;

	public Color deathColor;

	public SpriteRenderer[] sprites;

    void Start()
    {
        instance = this;
        sc.enabled = true;

        gc.SetActive(false);
    }

	float delay = 0;

	// Update is called once per frame
	void Update ()
	{
		if (delay >= 0)
		{
			delay -= Time.deltaTime;
			return;
		}

		sc.color = 
			Color.Lerp(sc.color, new Color(1, 1, 1, 0), Time.deltaTime * 5);

		for (int a = 0; a < sprites.Length; a ++)
		{
			sprites[a].color = 
				Color.Lerp(sprites[a].color, Color.white, Time.deltaTime * 5);
		}
		
		if (sc.color.a <= 0.005f)
		{
			gc.SetActive(false);

			for (int a = 0; a < sprites.Length; a ++)
			{
				sprites[a].color = Color.white;
			}
		}
	}

	public void Show()
	{
		delay = 0.3f;
		gc.SetActive(true);
		sc.color = Color.white;

		for (int a = 0; a < sprites.Length; a ++)
		{
			sprites[a].color = deathColor;
		}
	}
}
