/*
 * UpdateProgression picks the course description for the topic and writes Completed as its local
 * status on the AuthenticationManager. It also updates the matching entry in the APICalls status
 * list when one exists, then starts SendCompletion. That coroutine signs in again with the stored
 * credentials, reads the enrolments, finds the first one whose description matches and posts
 * Completed to its status endpoint. Any failed step is logged and ends the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using WelmeLin.Utils;
using UnityEngine;

/// <summary>
/// Records the finished topic as Completed for the signed-in trainee, on the learning-record service
/// and in the local status.
/// </summary>
public class UpdatingOfTopics : MonoBehaviour
{
    [SerializeField] private string _baseUrl;

    /// <summary>
    /// fa_drsabcd, fa_cpr or fa_defib.
    /// </summary>
    [SerializeField] private string _topicId;

    public void UpdateProgression()
    {
        // Needs an object tagged APICalls carrying both APICalls and AuthenticationManager;
        // without one, GetComponent is called on null and throws.
        var apiObject = GameObject.FindGameObjectWithTag("APICalls");
        var apiCalls = apiObject.GetComponent<APICalls>();
        var authManager = apiObject.GetComponent<AuthenticationManager>();

        string description;

        // Any other id, including an empty one, is treated as DRSABCD.
        if (_topicId == "fa_cpr")
        {
            description = apiCalls.CPR_Description;
            authManager.WriteCPRStatus(authManager.skillStatus_Completed);
        }
        else if (_topicId == "fa_defib")
        {
            description = apiCalls.Defib_Description;
            authManager.WriteDefibStatus(authManager.skillStatus_Completed);
        }
        else
        {
            description = apiCalls.DRSABCD_Description;
            authManager.WriteDRSABCDStatus(authManager.skillStatus_Completed);
        }

        // The three lists share indexes, so the name's index finds its status entry; IndexOf gives
        // -1 when the description is absent, and the list is then left as it is.
        var index = apiCalls.enrolmentIDNamesToUpdate.IndexOf(description);

        if (index >= 0)
            apiCalls.enrolmentIDStatusToUpdate[index] = "Completed";

        // The local status is already written, so it stays Completed even if sending fails.
        StartCoroutine(SendCompletion(description));
    }

    /// <summary>
    /// Looks the enrolment up on the service, since a topic scene's own APICalls holds none.
    /// </summary>
    private IEnumerator SendCompletion(string description)
    {
        // Uses the credentials that APICalls saved through AuthenticationManager at sign-in.
        var credentials = AuthenticationManager.Read();
        var form = new WWWForm();
        form.AddField("grant_type", "password");
        form.AddField("username", credentials.user);
        form.AddField("password", credentials.pass);
        var tokenRequest = new WWW(_baseUrl + "/token", form.data, new Dictionary<string, string>());
        yield return tokenRequest;

        if (!string.IsNullOrEmpty(tokenRequest.error))
        {
            Debug.Log("Progress not sent: " + tokenRequest.error);
            yield break;
        }

        var headers = new Dictionary<string, string> { { "Authorization", "Bearer " + JsonParser.ParseValue(tokenRequest.text, "access_token") } };
        var enrolmentsRequest = new WWW(_baseUrl + "/enrolments", null, headers);
        yield return enrolmentsRequest;

        if (!string.IsNullOrEmpty(enrolmentsRequest.error))
        {
            Debug.Log("Progress not sent: " + enrolmentsRequest.error);
            yield break;
        }

        var enrolment = JArray.Parse(enrolmentsRequest.text).FirstOrDefault(e => (string)e["courseDescription"] == description);

        if (enrolment == null)
        {
            Debug.Log("Progress not sent: no enrolment in " + description);
            yield break;
        }

        var status = new WWWForm();
        status.AddField("status", "Completed");
        // Reuses the bearer headers from the enrolments request, with the id taken from the
        // matched enrolment.
        var statusRequest = new WWW(_baseUrl + "/enrolments/" + (string)enrolment["id"] + "/status", status.data, headers);
        yield return statusRequest;

        Debug.Log(string.IsNullOrEmpty(statusRequest.error) ? "Progress recorded" : "Progress not sent: " + statusRequest.error);
    }
}
