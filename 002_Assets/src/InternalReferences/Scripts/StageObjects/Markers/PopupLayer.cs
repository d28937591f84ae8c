/*
 * Keeps a single persistent set of popup parent layers and a busy cursor that survives scene
 * loads, and hides a stage watermark in production builds. Awake registers the component as the
 * shared Instance and OnDestroy clears it, so callers must not use Instance before Awake or after
 * destruction. The busy cursor is shown at zero alpha and only turns visible after a delay
 * scheduled through Scene0Controller. An optional cursor ID controls which HideBusyCursor call may
 * hide it.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class PopupLayer : MonoBehaviour
{
    [SerializeField]
    private Transform layer1;
    [SerializeField]
    private Transform layer2;
    [SerializeField]
    private Transform layer3;
    [SerializeField]
    private Transform topPopupLayer;
    [SerializeField]
    private CanvasGroup busyCursorGroup;
    [SerializeField]
    private GameObject stageWatermark;

    private static PopupLayer instance;

    private long busyCursorID = 0;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);

        stageWatermark.SetActive(!GlobalData.Instance.IsProduction);
    }

    public static PopupLayer Instance
    {
        get
        {
            return instance;
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public Transform Layer1
    {
        get
        {
            return layer1;
        }
    }

    public Transform Layer2
    {
        get
        {
            return layer2;
        }
    }

    public Transform Layer3
    {
        get
        {
            return layer3;
        }
    }

    public Transform TopPopupLayer
    {
        get
        {
            return topPopupLayer;
        }
    }

    /// <summary>
    /// A call with cursorID 0 keeps any earlier ID. For example, after ShowBusyCursor(1f, 7) and
    /// then ShowBusyCursor(), only HideBusyCursor(7) or ForceHideBusyCursor hides the cursor. The
    /// delayed callback only raises alpha and does not reactivate the group.
    /// </summary>
    public void ShowBusyCursor(float viewDelay = 1f, long cursorID = 0)
    {
        if (cursorID > 0)
        {
            busyCursorID = cursorID;
        }

        busyCursorGroup.alpha = 0f;
        busyCursorGroup.gameObject.SetActive(true);

        Scene0Controller.Instance.CallAfterDelay(viewDelay, delegate ()
        {
            busyCursorGroup.alpha = 1f;
        });
    }

    public void HideBusyCursor(long cursorID = 0)
    {
        // The call with the default ID 0 hides only when no positive ID is stored.
        if (busyCursorID == cursorID)
        {
            busyCursorGroup.gameObject.SetActive(false);
            busyCursorID = 0;
        }
    }

    public void ForceHideBusyCursor()
    {
        busyCursorGroup.gameObject.SetActive(false);
        busyCursorID = 0;
    }
}
