/*
 * Plays a winner celebration: Start scatters copies of the serialized star images at random
 * positions, and once the open animation ends, onOpenComplete animates rays and stars without end.
 * Start clones each serialized star REPEAT_COUNT minus one times and makes 45 copies of bigStar,
 * filling two lists that onOpenComplete then walks. The rays scale in and then spin, small stars
 * spin in place, and big stars fly outward from the centre while fading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// WinnerPopup.cs
/// This class is responsible for win game end popup view.
/// 1. It is used when the board considers me as winner
/// 2. This has the super effect of rotating rays.
/// </summary>
public class WinnerPopup : BaseGameEndPopup {
    /// <summary>
    /// Each serialized star adds REPEAT_COUNT images here, itself plus its clones: two stars give
    /// 30.
    /// </summary>
    private List<Image> starList = new List<Image>();
    private List<Image> bigStarList = new List<Image>();

    [SerializeField]
    private Image winRays;

    [SerializeField]
    private List<Image> stars;

    [SerializeField]
    private Image bigStar;

    private const int REPEAT_COUNT = 15;

    // Start is called before the first frame update
    void Start() {
        // Rays start at zero scale so onOpenComplete can grow them in.
        winRays.transform.localScale = Vector3.zero;
        int starImageCount = stars.Count;
        int minAngle = 0;
        int maxAngle = 360;
        int minDistance = 100;
        int maxDistance = 350;
        for (int i = 0; i < starImageCount; i++) {
            starList.Add(stars[i]);
            setStarPosition(stars[i], minAngle, maxAngle, minDistance, maxDistance);

            for (int j = 1; j < REPEAT_COUNT; j++) {
                Image newStar = Instantiate(stars[i]);
                newStar.transform.SetParent(stars[i].transform.parent, false);
                starList.Add(newStar);
                setStarPosition(newStar, minAngle, maxAngle, minDistance, maxDistance);
            }
        }


        // Only the 45 copies go into bigStarList; the serialized bigStar itself is never animated.
        for (int j = 0; j < 45; j++) {
            Image smallStar = Instantiate(bigStar);
            smallStar.transform.SetParent(bigStar.transform.parent, false);
            bigStarList.Add(smallStar);
            setStarPosition(smallStar, minAngle, maxAngle, minDistance, maxDistance);
        }
    }

    private void setStarPosition(Image star, int minAngle, int maxAngle, int minDistance, int maxDistance) {

        // Integer arguments use the int overload, so angle and distance are whole numbers with an
        // exclusive maximum; Mathf.Sin and Cos read the angle in radians, e.g. distance 200 and
        // angle 0 give (0, 200).
        float angle = Random.Range(minAngle, maxAngle);
        float distance = Random.Range(minDistance, maxDistance);
        Vector2 pos = new Vector2(distance * Mathf.Sin(angle), distance * Mathf.Cos(angle));
        star.transform.localPosition = pos;

    }

    protected override void onOpenComplete() {
        base.onOpenComplete();
        float animTimer = 0.3f;
        float rotateTimer = 10f;
        float starAnimTimer = 1f;

        // After growing to full size in 0.3 s, the rays turn 180 degrees every 10 s, and
        // Incremental loops keep adding turns forever.
        winRays.transform.DOScale(1, animTimer).OnComplete(() => {
            winRays.transform.DORotate(new Vector3(0, 0, 180), rotateTimer, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        });

        int starCount = starList.Count;
        for (int i = 0; i < starCount; i++) {
            // Small stars turn ten times faster than the rays: 180 degrees per second.
            starList[i].transform.DORotate(new Vector3(0, 0, 180), rotateTimer / 10f, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }

        int minAngle = 0;
        int maxAngle = 360;
        int minDistance = 250;
        int maxDistance = 450;
        starCount = bigStarList.Count;
        for (int i = 0; i < starCount; i++) {
            // Each big star gets a random end point at radius 250 to 449, farther out than the
            // Start scatter.
            float angle = Random.Range(minAngle, maxAngle);
            float distance = Random.Range(minDistance, maxDistance);
            Vector2 newPos = new Vector2(distance * Mathf.Sin(angle), distance * Mathf.Cos(angle));
            bigStarList[i].transform.localPosition = Vector3.zero;
            Color toColor = bigStarList[i].color;
            toColor.a = 0;
            var seq = DOTween.Sequence();
            // After a 3 s delay the joined fade and move run together over 1 s, and SetLoops(-1)
            // repeats the sequence without end.
            seq.SetDelay(3);
            seq.Join(bigStarList[i].DOColor(toColor, starAnimTimer).SetEase(Ease.InQuad));
            seq.Join(bigStarList[i].transform.DOLocalMove(newPos, starAnimTimer).SetEase(Ease.OutQuad));
            seq.SetLoops(-1);
        }
    }
}
