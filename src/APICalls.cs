/*
 * Sign-in posts a password grant to the token endpoint and stores the credentials and a
 * HasLoggedInBefore flag. It then reads the trainee's enrolments with the returned bearer token,
 * refilling the three parallel lists and writing each known course status to the
 * AuthenticationManager on the same object. Sign-up takes two calls in order:
 * RequestAuthenticationClient fetches a client-credentials token into accessToken and then calls
 * SignUp, and PostCustomer sends the new account with that token. Results go to the SignInManager
 * singleton, with an error text set before each failure call.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using WelmeLin.UserProfile;
using WelmeLin.Utils;
using UnityEngine;

/// <summary>
/// Talks to the learning-record service: signs trainees in, registers new ones and reads their
/// enrolments. Lives on the object tagged APICalls, beside the AuthenticationManager.
/// </summary>
public class APICalls : MonoBehaviour
{
    /// <summary>
    /// Each request appends its path to this: /token, /enrolments or /customers.
    /// </summary>
    [SerializeField] private string _baseUrl;

    public string AUTH_userNameInput;
    public string AUTH_passwordInput;

    /// <summary>
    /// The client token that sign-up needs; empty until one is granted.
    /// </summary>
    public string accessToken = string.Empty;

    public string DRSABCD_Description = "DRSABCD";
    public string CPR_Description = "CPR";
    public string Defib_Description = "Defib";

    /// <summary>
    /// One entry per enrolment, kept aligned by index: course description, enrolment id, status.
    /// </summary>
    public List<string> enrolmentIDNamesToUpdate = new List<string>();
    public List<string> enrolmentIDsToUpdate = new List<string>();
    public List<string> enrolmentIDStatusToUpdate = new List<string>();

    public void RequestAuthenticationPassword()
    {
        // Uses whatever the two AUTH_ fields hold when called.
        StartCoroutine(RequestAuthPassword(AUTH_userNameInput, AUTH_passwordInput));
    }

    public IEnumerator RequestAuthPassword(string user, string pass)
    {
        var signIn = Singleton<SignInManager>.Instance;
        var form = new WWWForm();
        form.AddField("grant_type", "password");
        form.AddField("username", user);
        form.AddField("password", pass);
        var tokenRequest = new WWW(_baseUrl + "/token", form.data, new Dictionary<string, string>());
        yield return tokenRequest;

        if (!string.IsNullOrEmpty(tokenRequest.error))
        {
            // An error whose text starts with a 4xx status is shown as a wrong username or
            // password; any other error is shown as no connection.
            signIn.ErrorReason.text = IsRefusal(tokenRequest) ? signIn.usernameOrPassword_Error : signIn.noConnection_Error;
            signIn.SignInUnsuccessfull();
            yield break;
        }

        var authManager = GetComponent<AuthenticationManager>();
        // Credentials and the flag are saved as soon as the token succeeds, before enrolments are
        // read, so they stay saved even if the enrolments request then fails.
        authManager.Write(user, pass);
        PlayerPrefs.SetInt("HasLoggedInBefore", 1);

        var headers = new Dictionary<string, string> { { "Authorization", "Bearer " + JsonParser.ParseValue(tokenRequest.text, "access_token") } };
        // A null body makes this a GET request carrying the Authorization header.
        var enrolmentsRequest = new WWW(_baseUrl + "/enrolments", null, headers);
        yield return enrolmentsRequest;

        if (!string.IsNullOrEmpty(enrolmentsRequest.error))
        {
            signIn.ErrorReason.text = signIn.noConnection_Error;
            signIn.SignInUnsuccessfull();
            yield break;
        }

        // Cleared only after enrolments arrive, so a failed request keeps the previous lists, and
        // repeated sign-ins do not stack duplicates.
        enrolmentIDNamesToUpdate.Clear();
        enrolmentIDsToUpdate.Clear();
        enrolmentIDStatusToUpdate.Clear();

        // A locked course the service does not return has no status for this trainee; DRSABCD never
        // locks and keeps the status stored on this device.
        authManager.WriteCPRStatus(string.Empty);
        authManager.WriteDefibStatus(string.Empty);

        // The response must be a JSON array, and each element adds one entry to all three lists at
        // the same index. For example, an element with courseDescription CPR and status Completed
        // adds "CPR", its id and "Completed", and writes Completed as the CPR status.
        foreach (var enrolment in JArray.Parse(enrolmentsRequest.text))
        {
            var description = (string)enrolment["courseDescription"];
            var status = (string)enrolment["status"];
            enrolmentIDNamesToUpdate.Add(description);
            enrolmentIDsToUpdate.Add((string)enrolment["id"]);
            enrolmentIDStatusToUpdate.Add(status);

            if (description == DRSABCD_Description)
                authManager.WriteDRSABCDStatus(status);
            else if (description == CPR_Description)
                authManager.WriteCPRStatus(status);
            else if (description == Defib_Description)
                authManager.WriteDefibStatus(status);
        }

        // Success is reported only after every enrolment has been stored.
        signIn.SignInSuccessfull();
    }

    public void RequestAuthenticationClient()
    {
        StartCoroutine(RequestClientToken());
    }

    private IEnumerator RequestClientToken()
    {
        var form = new WWWForm();
        form.AddField("grant_type", "client_credentials");
        var tokenRequest = new WWW(_baseUrl + "/token", form.data, new Dictionary<string, string>());
        yield return tokenRequest;

        var signIn = Singleton<SignInManager>.Instance;

        if (!string.IsNullOrEmpty(tokenRequest.error))
        {
            signIn.ErrorReason.text = signIn.noConnection_Error;
            signIn.SignUpUnsuccessfull();
            yield break;
        }

        // Stored before SignUp is called, so the PostCustomer that follows sends this token.
        accessToken = JsonParser.ParseValue(tokenRequest.text, "access_token");
        signIn.SignUp();
    }

    public void PostCustomer(string first, string last, string email, string password)
    {
        StartCoroutine(PostCustomerRequest(first, last, email, password));
    }

    private IEnumerator PostCustomerRequest(string first, string last, string email, string password)
    {
        var form = new WWWForm();
        form.AddField("firstName", first);
        form.AddField("lastName", last);
        form.AddField("email", email);
        form.AddField("password", password);
        // accessToken is empty unless RequestAuthenticationClient has succeeded first.
        var headers = new Dictionary<string, string> { { "Authorization", "Bearer " + accessToken } };
        var customerRequest = new WWW(_baseUrl + "/customers", form.data, headers);
        yield return customerRequest;

        var signIn = Singleton<SignInManager>.Instance;

        if (string.IsNullOrEmpty(customerRequest.error))
        {
            signIn.SignUpSuccessfull();
        }
        else
        {
            // A 4xx answer here is shown as an account that already exists.
            signIn.ErrorReason.text = IsRefusal(customerRequest) ? signIn.accountAlreadyExists_Error : signIn.noConnection_Error;
            signIn.SignUpUnsuccessfull();
        }
    }

    /// <summary>
    /// The service answered and refused, as opposed to not being reached.
    /// </summary>
    private static bool IsRefusal(WWW request)
    {
        // True when the error text starts with 4, as a 4xx status does; it is called only when
        // error is non-empty.
        return request.error.StartsWith("4");
    }
}
