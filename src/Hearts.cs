public class Hearts : BaseClass
{
	public BaseClass[] hearts;

	public UnityEngine.Sprite spriteOn, spriteOff;

	public void SetHearts(int count)
	{
		for (int i = 0; i < hearts.Length; i ++)
		{
			// Heart i is drawn as on when i < count, so a count of 0 turns every heart off.
			if (i <= count - 1)
			{
				hearts[i].sc.sprite = spriteOn;
			}
			else
			{
				hearts[i].sc.sprite = spriteOff;
			}
		}
	}
}
