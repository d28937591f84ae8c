/*
 * Scales a RawImage every frame so its texture fits inside the parent rect without distortion, and
 * centres it there. The parent size is first rotated by the image's own rotation, so a
 * quarter-turned image is fitted against swapped width and height.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class ImgFitter : MonoBehaviour {
	private void Update () {
		RawImage rawImage = this.GetComponent<RawImage>();
		RectTransform myRect = this.GetComponent<RectTransform>();
		if( myRect == null || rawImage == null || rawImage.texture == null) {
			return;
		}

		RectTransform parentRect = myRect.parent.GetComponent<RectTransform>();
		if ( parentRect == null){
			return;
		}

		Vector2 s = new Vector2(parentRect.rect.width, parentRect.rect.height);
		// Rotating can make components negative, so Abs restores positive lengths before comparing
		// them.
		Vector2 v = myRect.rotation * s;
		v = Abs(v);

		int w = rawImage.texture.width;
		int h = rawImage.texture.height;
		float curRatio = (float)w/(float)h;

		Vector2 ns = new Vector2();

		// The axis with the smaller scale factor limits the fit. Example: parent 400x300, texture
		// 200x100 gives 2 < 3, so the size becomes 400x200.
		if(v.x/w < v.y/h){
			ns.x = v.x;
			ns.y = v.x/curRatio;
		}else{
			ns.x = v.y*curRatio;
			ns.y = v.y;
		}

		myRect.sizeDelta = ns;
		myRect.anchorMin = new Vector2(0.5f, 0.5f);
		myRect.anchorMax = new Vector2(0.5f, 0.5f);
		myRect.pivot = new Vector2(0.5f, 0.5f);

    }
	private Vector2 Abs(Vector2 v){
		v.x = Mathf.Abs(v.x);
		v.y = Mathf.Abs(v.y);
		return v;
	}
}
