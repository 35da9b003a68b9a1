/*
 * Shows the "saved_money" stat from SavegameManager in a label and an optional pending amount,
 * colored by its sign, with an Animator "Show" bool sliding the panel in and out. AnimateMoney
 * counts the label toward the stat, which must already hold the new total. While it runs,
 * inAnimation makes Hide only record the request, and the coroutine calls Hide when it ends.
 * EnoughMoney checks the balance and, if it is short, flashes the label red and plays an error
 * sound.
 */
using System.Collections;
using CyvoDex.Audio;
using CyvoDex.Systems;
using TMPro;
using UnityEngine;

public class BankAccount : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI text;
	[SerializeField] private GameObject textToPayBackground;
	[SerializeField] private TextMeshProUGUI textToPay;
	[SerializeField] private bool autoShow;
	[SerializeField] private AudioSource coinsDrop;
	[SerializeField] protected Animator animator;
	[SerializeField] private Color positiveColor;
	[SerializeField] private Color negativeColor;
	[SerializeField] private Color idleColor;
	protected bool hide = true;
	protected bool inAnimation;

	private void Awake()
	{
		// Replaces any Animator assigned in the inspector with the one on this object.
		animator = GetComponent<Animator>();
	}

	public void OnSavegameLoaded()
	{
		text.text = $"{SavegameManager.Instance.GetStat("saved_money")} Ð";
		if (autoShow)
		{
			Show();
		}
	}

	private void Start()
	{
		// Covers a savegame that finished loading before Start ran.
		if (SavegameManager.Instance.isSavegameLoaded)
		{
			OnSavegameLoaded();
		}
	}

	public void Show(int amount = 0)
	{
		var symbolString = "";
		textToPay.gameObject.SetActive(true);
		textToPayBackground.SetActive(true);
		// Zero hides the pending label; a negative amount needs no "-" because formatting the
		// number adds it.
		if (amount > 0)
		{
			symbolString = "+";
			textToPay.color = positiveColor;
		}
		else if (amount < 0)
		{
			textToPay.color = negativeColor;
		}
		else
		{
			textToPayBackground.SetActive(false);
			textToPay.gameObject.SetActive(false);
		}

		animator.SetBool("Show", true);
		hide = false;

		text.text = $"{SavegameManager.Instance.GetStat("saved_money")} Ð";
		textToPay.text = $"{symbolString}{amount} Ð";
	}

	public void Hide()
	{
		hide = true;
		textToPayBackground.SetActive(false);
		textToPay.gameObject.SetActive(false);
		// Mid-count, the panel stays up until AnimateMoneyCoroutine ends and calls Hide.
		if (!inAnimation)
		{
			animator.SetBool("Show", false);
		}
	}

	public void AnimateMoney(int amount)
	{
		textToPay.gameObject.SetActive(false);
		textToPayBackground.gameObject.SetActive(false);
		inAnimation = true;
		StartCoroutine(AnimateMoneyCoroutine(amount));
	}

	public bool EnoughMoney(int amount)
	{
		if (SavegameManager.Instance.GetStat("saved_money") >= amount)
		{
			return true;
		}

		OnNotEnoughMoney();
		AudioManager.Instance.UpdateSound(SoundEvent.IncorrectUI);
		return false;
	}

	public void OnNotEnoughMoney()
	{
		StartCoroutine(NotEnoughMoneyCoroutine());
	}

	protected IEnumerator NotEnoughMoneyCoroutine()
	{
		var t = 0f;
		// t rises 3 per real second, so the fade to red and back takes about two thirds of a
		// second; t % 1 maps 1..2 back to 0..1.
		while (t <= 2f)
		{
			if (t <= 1f)
			{
				text.color = Color.Lerp(idleColor, Color.red, t);
			}
			else
			{
				text.color = Color.Lerp(Color.red, idleColor, t % 1f);
			}

			t += Time.unscaledDeltaTime * 3;
			yield return new WaitForEndOfFrame();
		}
	}

	protected IEnumerator AnimateMoneyCoroutine(int amountToAnimate)
	{
		var finalMoney = SavegameManager.Instance.GetStat("saved_money");
		// Example: total 1000 after a +600 gain starts the count at 400.
		var currentMoney = finalMoney - amountToAnimate;
		float elapsedTime = 0;
		var decrementValue = 5;
		coinsDrop.enabled = true;
		if (Mathf.Abs(amountToAnimate) >= 500)
		{
			// From 500 up the step is a hundredth of the amount (600 gives 6), so the count takes
			// about 100 ticks of 0.02 s.
			decrementValue = Mathf.Abs(amountToAnimate) / 100;
		}

		if (amountToAnimate > 0)
		{
			while (currentMoney < finalMoney)
			{
				currentMoney += decrementValue;
				// Stops the last step from passing the final total.
				currentMoney = Mathf.Clamp(currentMoney, currentMoney, finalMoney);
				text.text = $"{currentMoney} Ð";
				yield return new WaitForSecondsRealtime(0.02f);
				elapsedTime += Time.unscaledDeltaTime;
			}
		}
		else
		{
			while (currentMoney > finalMoney)
			{
				currentMoney -= decrementValue;
				currentMoney = Mathf.Clamp(currentMoney, finalMoney, currentMoney);
				text.text = $"{currentMoney} Ð";
				yield return new WaitForSecondsRealtime(0.02f);
				elapsedTime += Time.unscaledDeltaTime;
			}
		}

		// Holds the final value until the summed unscaled frame times pass one second.
		while (elapsedTime <= 1)
		{
			elapsedTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}

		text.text = $"{finalMoney} Ð";
		coinsDrop.enabled = false;
		inAnimation = false;
		// Applies a Hide requested during the count.
		if (hide)
		{
			Hide();
		}
	}
}
