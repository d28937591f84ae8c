/*
 * Shows one prize category as a list of PrizeInfoRow items. Rows from earlier calls are reused,
 * and the template row is cloned for any extra entries.
 */
using System.Collections.Generic;

using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PrizeCategoryView : MonoBehaviour
{
	[SerializeField] Text categoryName;
	[SerializeField] PrizeInfoRow prizeInfoRow;

	List<PrizeInfoRow> availablePrizeRows = new List<PrizeInfoRow>();

	private const int BASE_HEIGHT = 90;
	private const int INCREMENT_HEIGHT = 90;

	private void Awake()
	{
		// The serialized template row becomes the first pooled row.
		availablePrizeRows.Add(prizeInfoRow);
	}

	public void SetPrizeCategory(PrizeCategory prizeCategory)
	{
		clearAll();
		gameObject.SetActive(true);
		categoryName.text = prizeCategory.prizeListName;

		int dataCount = prizeCategory.prizeList.Count;
		int rowCount = availablePrizeRows.Count;
		int shownCount = dataCount < rowCount ? dataCount : rowCount;

		// The height covers every entry, so 3 prizes give 90 + 270 = 360.
		ViewUtils.SetHeight(transform, BASE_HEIGHT + dataCount * INCREMENT_HEIGHT);
		for(int i = 0; i < shownCount; i++)
		{
			availablePrizeRows[i].gameObject.SetActive(true);
			availablePrizeRows[i].SetData(prizeCategory.prizeList[i]);
		}

		// New clones stack 90 apart below the last pooled row. A template at -50 with one pooled
		// row puts the first clone at -140 and the next at -230. Reused rows keep their existing
		// positions.
		float yPos = prizeInfoRow.transform.localPosition.y - (rowCount * INCREMENT_HEIGHT);
		for(int i = rowCount; i < dataCount; i++)
		{
			PrizeInfoRow row = Instantiate(prizeInfoRow);
			row.transform.SetParent(prizeInfoRow.transform.parent, false);
			row.gameObject.SetActive(true);
			row.SetData(prizeCategory.prizeList[i]);
			availablePrizeRows.Add(row);

			ViewUtils.SetYPos(row.transform, yPos);
			yPos -= INCREMENT_HEIGHT;
		}
	}

	private void clearAll()
	{
		gameObject.SetActive(false);
		for(int i = 0, count = availablePrizeRows.Count; i < count; i++)
		{
			availablePrizeRows[i].gameObject.SetActive(false);
		}
	}
}
