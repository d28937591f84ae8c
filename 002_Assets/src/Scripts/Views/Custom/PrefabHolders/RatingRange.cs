/*
 * Adding clones this row into its parent and swaps this row's add button for remove; delete
 * destroys the row.
 */
using UnityEngine;

public class RatingRange : MonoBehaviour 
{
	[SerializeField] GameObject addButton;
	[SerializeField] GameObject removeButton;

	public void onClickAdd()
	{
		RatingRange rating = Instantiate(this, transform.parent, false);

		addButton.SetActive(false);
		removeButton.SetActive(true);
	}

	public void onClickDelete()
	{
		Destroy(gameObject);

	}
}
