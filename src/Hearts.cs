public class Hearts : BaseClass
{
	public BaseClass[] hearts;

	public UnityEngine.Sprite spriteOn, spriteOff;

	public void SetHearts(int a)
	{
		for (int b = 0; b < hearts.Length; b ++)
		{
			// Heart b is drawn as on when b < a, so a = 0 turns every heart off.
			if (b <= a - 1)
			{
				hearts[b].sc.sprite = spriteOn;
			}
			else
			{
				hearts[b].sc.sprite = spriteOff;
			}
		}
	}
}
