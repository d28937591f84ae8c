/*
 * Shows the splash screen, swapping in an academy logo in Awake by the same rule as
 * Scene0Controller. When the scene loads, it logs a tracking event and then routes by the player's
 * login type after a 0.1-second delay. A logged-out player is sent to the login scene, while email
 * and Facebook logins start their own login flows. When loadHardcode is set, it skips all of this
 * and loads hardcoded data and scene 3 instead.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using PlayerInfo = CommonLib.PlayerInfo;
using SocketMessageParser = Messages.SocketMessageParser;

public class SplashController : BaseController
{
    [SerializeField]
    private GameObject cysafenLogo;

    [SerializeField]
    private Image academyLogo;

    [SerializeField]
    private GameObject academyLogoHolder;

    private bool loadHardcode;

    protected override void Awake()
    {
        base.Awake();

        cysafenLogo.SetActive(true);
        academyLogoHolder.SetActive(false);

        if (LocalStorageUtils.hasEntry("currentInstitution"))
        {
            Institution currentInstitution = SocketMessageParser.GetMessage<Messages.Institution>(LocalStorageUtils.getStringValue("currentInstitution"));

            if (currentInstitution.institutionId != 0 &&
                currentInstitution.institutionId != 1 &&
                currentInstitution.institutionId != 2 &&
                currentInstitution.institutionId != 26 &&
                currentInstitution.institutionId != 35)
            {
                Texture2D tex = Utilities.GetImageFromLocalFile("AcademyLogo/" + currentInstitution.institutionId + ".png");

                if (tex != null)
                {
                    cysafenLogo.SetActive(false);

                    academyLogo.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 00));

                    academyLogo.SetNativeSize();

                    academyLogoHolder.SetActive(true);
                }

            }

        }
    }

    public override void onSceneLoad(System.Collections.Generic.Dictionary<string, object> loadData)
    {
        base.onSceneLoad(loadData);

        // The identifier is the email when one is set, otherwise the mobile number. It stays empty
        // for any login type other than email.
        string identifier = "";

        if (CommonLib.PlayerInfo.Instance.loginType == CommonLib.PlayerInfo.LoginType.EMAIL_LOGIN)
        {
            if (CommonLib.PlayerInfo.Instance.email.Length > 0)
            {
                identifier = CommonLib.PlayerInfo.Instance.email;
            }
            else
            {
                identifier = CommonLib.PlayerInfo.Instance.mobile;
            }
        }

        TrackingUtility.Instance.LogEvent("SplashLanded", "SplashScreen", "", identifier, CommonLib.PlayerInfo.Instance.loginType + "");

        // The delay goes through Scene0Controller, so the callback runs on its persistent object
        // rather than on this scene's controller.
        Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
        {
            if (loadHardcode)
            {
                hardcodeLoad();
                return;
            }

            HardcodedData.CreateAvailableGameTypesResponse();

            // Login types not listed here leave the player on the splash screen.
            switch (CommonLib.PlayerInfo.Instance.loginType)
            {
                case PlayerInfo.LoginType.LOGGED_OUT:
                    {
                        Scene0Controller.SwitchScene((short)GlobalData.Scenes.SCENE_INDEX_LOGIN);
                    }
                    break;
                case PlayerInfo.LoginType.EMAIL_LOGIN:
                    {
                        LoginHandler.Instance.StartLogin(false);
                    }
                    break;
                case PlayerInfo.LoginType.FB_LOGIN:
                    {
                        FBConnect.Instance.LoginWithFB("public_profile,email");
                    }
                    break;
            }

        });
    }

    /// <summary>
    /// Sets up hardcoded player and feature data, switches to scene 3, and sets the message
    /// delimiter to a newline.
    /// </summary>
    private void hardcodeLoad()
    {
        HardcodedData.SetMe();
        HardcodedData.setABFeature();
        Scene0Controller.SwitchScene(3);
        CommonLib.MessageUtils.Delimiter = "\n";
    }
}
