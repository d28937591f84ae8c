/*
 * Fills one prize row and centres its chip icon, cash text and optional trophy as one group within
 * half the row's width.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PrizeInfoRow : MonoBehaviour
{
	[SerializeField] Text prizePosition;
	[SerializeField] Text cashPrize;
	[SerializeField] Image trophy;
	[SerializeField] Image chipIcon;

	public void SetData(PrizeItem prizeItem)
	{
		prizePosition.text = "" + prizeItem.position;
		if(prizeItem.cashPrize > 0)
		{
			cashPrize.text = Utilities.GetRupeeDisplay(prizeItem.cashPrize, false) + (prizeItem.trophy ? " + " : "");
		}
		else
		{
			cashPrize.text = "";
		}

		float trophyWidth = 0;
		if(prizeItem.trophy)
		{
			trophyWidth = trophy.rectTransform.rect.width;
			trophy.gameObject.SetActive(true);
		}
		else
		{
			trophy.gameObject.SetActive(false);
		}

		int gap = 10;
		float parentWidth = ((RectTransform)transform).sizeDelta.x * 0.5f;
		float chipIconWidth = chipIcon.rectTransform.rect.width;
		// Example: half-width 200, chip 30, gap 10, text 100 and trophy 40 leave 20 spare, so
		// refPoint is 10 and the centres land at 25, 100 and 170. Without a trophy its width
		// counts as 0.
		float refPoint = (parentWidth - (chipIconWidth + gap + cashPrize.preferredWidth + trophyWidth)) * 0.5f;

		ViewUtils.SetXPos(chipIcon.transform, refPoint + chipIconWidth * 0.5f);
		refPoint += chipIconWidth + gap;

		ViewUtils.SetXPos(cashPrize.transform, refPoint + cashPrize.preferredWidth * 0.5f);
		refPoint += cashPrize.preferredWidth;

		ViewUtils.SetXPos(trophy.transform, refPoint + trophyWidth * 0.5f);
	}
}
