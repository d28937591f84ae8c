/*
 * Draws a radar-style polygon chart whose vertex labels and distances come from SetData, either as
 * current divided by maximum or as raw values. Start resizes the outer rect once after a short
 * delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using CommonLib;
using TMPro;

public class Polygon : MonoBehaviour {

    [SerializeField]
    RectTransform outerPolygon;

    [SerializeField]
    UIPolygon polygon;
    [SerializeField]
    List<Text> vertexTextList;

    void Start() {
        // The width is shrunk by 0.5 and restored, so the RectTransform reports a size change and
        // its layout is recalculated without any net change in size.
        Scene0Controller.Instance.CallAfterDelay(0.01f, () => {

            Vector2 sizeDelta = outerPolygon.sizeDelta;
            sizeDelta.x -= 0.5f; outerPolygon.sizeDelta = sizeDelta;
            sizeDelta.x += 0.5f; outerPolygon.sizeDelta = sizeDelta;
        });
    }

    public void SetData(List<string> vertexNames, List<float> vertexMaxValue, List<float> vertexCurrValue) {
        int listSize = vertexTextList.Count;
        // The loop runs over vertexTextList, so each input list needs at least that many entries.
        // For example, current 6 with maximum 8 gives a distance of 0.75.
        for (int i = 0; i < listSize; i++) {
            vertexTextList[i].text = vertexNames[i];
            polygon.VerticesDistances[i] = vertexCurrValue[i] / vertexMaxValue[i];
        }
    }

    public void SetData(List<string> vertexNames, List<float> vertexValues) {
        int listSize = vertexTextList.Count;
        for (int i = 0; i < listSize; i++) {
            vertexTextList[i].text = vertexNames[i];
            polygon.VerticesDistances[i] = vertexValues[i];
        }
    }

    public int GetDisplayCount {
        get {
            return polygon.VerticesDistances.Length - 1;
        }
    }
}
