/*
 * Runs the login scene. On load it clears player data and creates the login, registration and
 * forgot-password views on layer1. It registers them in panelList so ViewUtils.SlidePanels can
 * switch between them, starting on the login view. A "MultipleLogin" entry in the load data adds
 * an information popup. Each load also clears the image cache and closes the SQLConnection.
 */
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class LoginController : BaseController
{
    [SerializeField]
    private GameObject texture;
    public static LoginController Instance
    {
        get { return (LoginController)instance; }
    }

    LoginView loginView;
    RegistrationView registrationView;
    ForgotPasswordView forgotPasswordView;

    public override void onSceneLoad(Dictionary<string, object> loadData)
    {
        base.onSceneLoad(loadData);

        // The texture is hidden in landscape.
        if (GlobalData.Instance.IsLandscape)
        {
            texture.SetActive(false);
        }

        CommonLib.PlayerInfo.Instance.ClearData();
        loginView = PrefabHandler.Instance.getNewPrefab<LoginView>(layer1.transform, true);
        registrationView = PrefabHandler.Instance.getNewPrefab<RegistrationView>(layer1.transform, true);
        forgotPasswordView = PrefabHandler.Instance.getNewPrefab<ForgotPasswordView>(layer1.transform, true);

        // All three views must be in panelList before any Show method slides to one of them.
        panelList.Add(forgotPasswordView.transform);
        panelList.Add(loginView.transform);
        panelList.Add(registrationView.transform);

        ViewUtils.SlidePanels(panelList, loginView.transform, false);

        // Reads the sceneLoadData field rather than the loadData parameter, and handles it being
        // null.
        if (sceneLoadData != null)
        {
            if (sceneLoadData.ContainsKey("MultipleLogin"))
            {
                MultipleLogin loginPopup = (MultipleLogin)sceneLoadData["MultipleLogin"];
                InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1, true);
                informationPopup.SetMessage(loginPopup.header, loginPopup.message, "Okay");
                // Pressing the popup's button just hides it.
                informationPopup.SetCallback(informationPopup.hidePopup, null);
                informationPopup.showPopup();
            }
        }
        ImageHandler.Instance.ClearCache();
        SQLConnection.Instance.CloseConnection();
        TrackingUtility.Instance.LogEvent("LoginLanded", "LoginView","", "", "");
    }

    List<Transform> panelList = new List<Transform>();


    public void InitiateUpdateProcess()
    {
    }

    public void ShowLoginView()
    {
        ViewUtils.SlidePanels(panelList, loginView.transform);
    }

    public void ShowRegistrationView()
    {
        ViewUtils.SlidePanels(panelList, registrationView.transform);
    }

    public void ShowForgotPasswordView()
    {
        ViewUtils.SlidePanels(panelList, forgotPasswordView.transform);
    }

    public void OnForgotPasswordResponse(ForgotPasswordResponse response)
    {
        forgotPasswordView.OnForgotPasswordResponse(response);
    }
    /// <summary>
    /// From registration or forgot-password, back returns to the login view. Only from the login
    /// view does back fall through to the base handling.
    /// </summary>
    public override void OnBackButtonClicked()
    {
        if (registrationView.gameObject.activeSelf || forgotPasswordView.gameObject.activeSelf)
        {
            ShowLoginView();
        }
        else
        {
            base.OnBackButtonClicked();
        }
    }
}
