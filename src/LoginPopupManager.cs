/*
 * Hosts the login, signup and forgotten-password forms in one popup, and each switch leaves
 * exactly one form container visible. Login and signup copy the entered fields into the shared
 * UserProfile and let it send the request. Signup validates locally first and reports either an
 * inappropriate username or the list of missing fields. The password reset request goes directly
 * through NetworkEngine, and its reply is handled here.
 */
using System;
using System.Net.Mail;
using Crosstales.BadWord;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LoginPopupManager : BasicPopupManager
{
    [Header("Login Form")]
    public GameObject Login_Container;
    public InputField Login_Email;
    public InputField Login_Password;

    [Header("Signup Form")]
    public GameObject Signup_Container;
    public InputField Signup_Email;
    public InputField Signup_Username;
    public InputField Signup_Password;

    [Header("Forgotten Password")]
    public GameObject FP_Container;
    public InputField FP_Email;

    public override void Start()
    {
        base.Start();

        Login_Container.SetActive(true);
        Signup_Container.SetActive(false);
        FP_Container.SetActive(false);
    }

    public void SydalorLogin_OnClick()
    {
        Login_Container.SetActive(true);
        Signup_Container.SetActive(false);
        FP_Container.SetActive(false);
    }

    public void SydalorSignup_OnClick()
    {
        Login_Container.SetActive(false);
        Signup_Container.SetActive(true);
        FP_Container.SetActive(false);
    }

    public void LoginCredentials_OnClick()
    {
        // Send request
        SingletonMonoBehaviour<UserProfile>.Instance.Email = Login_Email.text;
        SingletonMonoBehaviour<UserProfile>.Instance.Password = Login_Password.text;
        // Credentials are written to the profile before Login, so Login reads them from there;
        // this path does no local validation.
        SingletonMonoBehaviour<UserProfile>.Instance.Login();
    }

    public void FacebookLogin_OnClick()
    {
        SingletonMonoBehaviour<UserProfile>.Instance.LoginWithFacebook();
    }

    public void Signup_OnClick()
    {
        bool error = false;
        bool badWord = false;
        string errorCodes = string.Empty;

        // Each check runs whatever the earlier checks found, so all missing fields are reported
        // together; fields that pass are already written to the profile even if signup is then
        // refused.
        if (string.IsNullOrEmpty(Signup_Email.text))
        {
            error = true;
            errorCodes += I2.Loc.ScriptLocalization.Get("Login/Login_EmailMissing") + ", ";
        }
        else
        {
            SingletonMonoBehaviour<UserProfile>.Instance.Email = Signup_Email.text;
        }

        if (string.IsNullOrEmpty(Signup_Username.text))
        {
            error = true;
            errorCodes += I2.Loc.ScriptLocalization.Get("Login/Login_UserMissing") + ", ";
        }
        else if (BadWordManager.Contains(Signup_Username.text))
        {
            // A flagged username adds nothing to errorCodes, and this case takes priority over the
            // missing-fields message below.
            badWord = true;
            error = true;
        }
        else
        {
            SingletonMonoBehaviour<UserProfile>.Instance.Username = Signup_Username.text;
        }

        if (string.IsNullOrEmpty(Signup_Password.text))
        {
            error = true;
            errorCodes += I2.Loc.ScriptLocalization.Get("Login/Login_PassMissing") + ", ";
        }
        else
        {
            SingletonMonoBehaviour<UserProfile>.Instance.Password = Signup_Password.text;
        }

        if (!error)
        {
            SingletonMonoBehaviour<UserProfile>.Instance.Signup();
        }
        else if (badWord)
        {
            MenuManager.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Empty, I2.Loc.ScriptLocalization.Get("General/OK"), null, I2.Loc.ScriptLocalization.Get("Login/Login_Inappropriate"));
        }
        else
        {
            // Strips the trailing separator; for example, 'A, B, ' first loses its space and
            // becomes 'A, B,', then loses its comma and becomes 'A, B'.
            errorCodes = errorCodes.Trim(' ');
            errorCodes = errorCodes.Trim(',');
            MenuManager.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), errorCodes, I2.Loc.ScriptLocalization.Get("General/OK"), null, I2.Loc.ScriptLocalization.Get("Login/Login_MissingFields"));
        }
    }

    public void ForgottenPassword_OnClick()
    {
        Login_Container.SetActive(false);
        Signup_Container.SetActive(false);
        FP_Container.SetActive(true);
    }

    public void SendPassword_OnClick()
    { 
        // Sends whatever is in the email field, empty or not; the reply arrives in
        // PasswordResetResponseHandler.
        StartCoroutine(NetworkEngine.Instance.PasswordReset(FP_Email.text, PasswordResetResponseHandler));
    }

    private void PasswordResetResponseHandler(Response response)
    {
        bool error = false;
        string errorMsg = string.Empty, errorCode = string.Empty;

        MenuManager.Instance.HideDataLoading();

        if (response.Error)
        {
            error = true;
            errorMsg = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
            // A network failure uses a localized code string in place of a numeric server code.
            errorCode = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
        }
        else
        {
            // Only the error code and the error message of the parsed reply are used.
            QuitForfeitSocialGameResponse gameResponse = JsonConvert.DeserializeObject<QuitForfeitSocialGameResponse>(response.Body);
            int status = gameResponse.error.code;
            switch(status)
            {
                // Code 0 shows the reset confirmation; any other code is shown as an error with
                // the server's message and code.
                case 0:
                    {
                        MenuManager.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("Login/Login_PopupPasswordResetHeader"), I2.Loc.ScriptLocalization.Get("Login/Login_PopupPasswordResetHeader"), I2.Loc.ScriptLocalization.Get("General/OK"));
                    }
                    break;
                default:
                    error = true;
                    errorMsg = gameResponse.error.message;
                    errorCode = gameResponse.error.code.ToString();
                    break;
            }
        }

        if (error)
        {
            MenuManager.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), errorCode), I2.Loc.ScriptLocalization.Get("General/OK"), null, errorMsg);
        }
    }
}
