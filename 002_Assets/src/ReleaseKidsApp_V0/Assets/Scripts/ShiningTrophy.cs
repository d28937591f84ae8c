/*
 * Each star starts at zero scale. After a delay of 1.5 s per index, it loops forever, rotating to
 * 180 degrees and growing to 0.75 plus 0.25 per index, so the third star reaches 1.25.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

public class ShiningTrophy : MonoBehaviour
{
	[SerializeField] private List<Image> stars;

	void Start ()
	{
		for(int i = 0; i < stars.Count; i++)
		{
			// Gives each delayed callback its own index rather than the shared loop variable.
			int index = i;
			stars [i].transform.localScale = new Vector3 (0, 0, 1);
			Scene0Controller.Instance.CallAfterDelay(i  * 1.5f, stars [i].transform, (data) =>
			{
				var starImage = (Transform)data;
				var sequence = DOTween.Sequence();
				sequence.Join(starImage.DORotate(new Vector3(0, 0, 180), 1));
				sequence.Join(starImage.transform.DOScale(0.75f + (index * 0.25f), 1));
				sequence.SetLoops(-1, LoopType.Yoyo);
			});
		}
	}
}
