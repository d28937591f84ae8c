/*
 * Keeps three toggles (academy, global, both) working as a single-choice selector and centres them
 * horizontally. Awake hides all three toggles. Start applies the "both" choice only when all three
 * start switched on, then lays them out. Each public selection handler acts only on a toggle that
 * is on and still interactable. It makes that toggle the only one on through buttonSelected, then
 * reports the choice to the SwitchChanged receiver given to SetCallback. HideSelectionOfBoth
 * removes the "both" option and re-centres the other two.
 */
using UnityEngine;
using UnityEngine.UI;

public class AcademyGlobalSwitch : MonoBehaviour
{
    /// <summary>
    /// Receiver for selection changes; each accepted selection calls exactly one of these methods.
    /// </summary>
    public interface SwitchChanged
    {
        void AcademySelected();
        void GlobalSelected();
        void BothSelected();
    }

    [SerializeField]
    private Toggle bothSwitch;
    [SerializeField]
    private Toggle globalSwitch;
    [SerializeField]
    private Toggle acadmeySwitch;

    /// <summary>
    /// Set through SetCallback and may stay null, so every handler checks it before notifying.
    /// </summary>
    SwitchChanged switchChanged;

    /// <summary>
    /// positionButtons reads bothSwitch's activeSelf to choose its layout, so this hidden state
    /// affects later positioning.
    /// </summary>
    void Awake()
    {
        bothSwitch.gameObject.SetActive(false);
        globalSwitch.gameObject.SetActive(false);
        acadmeySwitch.gameObject.SetActive(false);
    }

    void Start()
    {
        if (bothSwitch.isOn && acadmeySwitch.isOn && globalSwitch.isOn)
        {
            buttonSelected(bothSwitch);
        }
        positionButtons(); 
    }

    public void HideSelectionOfBoth()
    {
        bothSwitch.gameObject.SetActive(false);
        positionButtons();
    }

    /// <summary>
    /// Places the toggles centred on x = 0 with a 10-unit gap. For example, with widths 100, 100
    /// and 100 and "both" active, finalWidth = 50+10+100+10+50 = 220 and start = -110, giving
    /// academy -110, global 0 and both 110. Without "both", finalWidth = 50+10+100-50 = 110, giving
    /// academy -55 and global 55.
    /// </summary>
    void positionButtons()
    {
        float switchWidth = acadmeySwitch.transform.GetComponent<RectTransform>().sizeDelta.x;
        float globalWidth = globalSwitch.transform.GetComponent<RectTransform>().sizeDelta.x;
        float bothWidth = bothSwitch.transform.GetComponent<RectTransform>().sizeDelta.x;
        float interval = 10;

        //Get Total width including all switch
        float finalWidth = (switchWidth / 2 + interval + globalWidth) + (bothSwitch.gameObject.activeSelf ? (interval + bothWidth / 2) : (-globalWidth / 2));

        //Get Start Position
        float startPosition = -(finalWidth / 2);
        
        ViewUtils.SetXPos(acadmeySwitch.transform, startPosition);

        startPosition += interval + switchWidth;

        ViewUtils.SetXPos(globalSwitch.transform, startPosition);

        if(bothSwitch.gameObject.activeSelf)
            ViewUtils.SetXPos(bothSwitch.transform, finalWidth / 2);
    }

    public void SetCallback(SwitchChanged changed)
    {
        switchChanged = changed;
    }

    /// <summary>
    /// A selected toggle is left non-interactable, so a repeated on-event for that toggle fails
    /// this check and does not notify again.
    /// </summary>
    public void BothSelected()
    {
        if (bothSwitch.isOn && bothSwitch.interactable)//To avoid multiple trigger
        {
            buttonSelected(bothSwitch);
            if(switchChanged != null)
            {
                switchChanged.BothSelected();
            }
        }
    }
    
    public void GlobalSelected()
    {
        if (globalSwitch.isOn && globalSwitch.interactable)//To avoid multiple trigger
        {
            buttonSelected(globalSwitch);
            if(switchChanged != null)
            {
                switchChanged.GlobalSelected();
            }
        }
    }

    public void AcademySelected()
    {
        if (acadmeySwitch.isOn && acadmeySwitch.interactable)//To avoid multiple trigger
        {
            buttonSelected(acadmeySwitch);
            if(switchChanged != null)
            {
                switchChanged.AcademySelected();
            }
            
        }
    }

    /// <summary>
    /// Resets all three toggles to off and interactable, then locks the chosen one. It is made
    /// non-interactable before being switched on, so a handler reacting to that change sees
    /// interactable false and returns.
    /// </summary>
    void buttonSelected(Toggle selected)
    {
        bothSwitch.isOn = false;
        globalSwitch.isOn = false;
        acadmeySwitch.isOn = false;

        bothSwitch.interactable = true;
        globalSwitch.interactable = true;
        acadmeySwitch.interactable = true;

        selected.interactable = false;
        selected.isOn = true;
    }
}
