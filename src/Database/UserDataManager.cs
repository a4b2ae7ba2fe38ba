using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using WelmeLin.Http;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace WelmeLin.Database
{
    /// <summary>
    /// Element type used when deserialising the app settings JSON array; each entry needs Key and
    /// Value fields.
    /// </summary>
    [Serializable]
    public class KeyValuePair
    {
        public string Key;
        public string Value;
    }

    /// <summary>
    /// Manages communication with the end point (ping, application settings and user login).
    /// </summary>
    public class UserDataManager : Singleton<UserDataManager>
    {
        [SerializeField] private string _baseUrl;

        // This URL is used to determine user's internet connectivity and end point availability. 
        // It should return 200 response when visited by an unauthenticated user.
        // You may request a ping url by calling RequestPing();
        [SerializeField] private string _pingUrl;

        // This Url is used to login a user
        // You may request a login by calling RequestLogin();
        [SerializeField] private string _userAuthUrl;

        // Retrieves application level settings from server
        // You may request application settings by calling RequestAllAppSettings();
        [SerializeField] private string _appSettingsUrl;
        /// <summary>
        /// Sent as the Accept header on every request.
        /// </summary>
        [SerializeField] private string _responseType;

        // Headers
        private Dictionary<string, string> _headers = new Dictionary<string, string>();

        // This is passed to subsequent api requests to maintain a user session
        public string AuthenticationToken { get; set; }

        // Store expiry of token
        public DateTime AuthenticationExpiry { get; set; }

        // Start is called before the first frame update
        private void Start()
        {
            // Headers must be built before the first request, since every request passes _headers.
            SetInitialData();
            RequestPing();
            RequestAllAppSettings();
        }

        private void SetInitialData()
        {
            // Clear first so a second call does not throw on a duplicate "Accept" key.
            _headers.Clear();
            _headers.Add("Accept", _responseType);
        }

        /// <summary>
        /// Returns true only when the parsed "status" value equals "Ok" exactly, compared
        /// case-sensitively.
        /// </summary>
        public bool RequestPing()
        {
            var data = HttpRequester.Instance.GetRequest(_baseUrl, _pingUrl, _headers);

            var statusString = JsonParser.ParseValue(data, "status");
            return statusString == "Ok";
        }

        /// <summary>
        /// Expects a JSON array of objects with Key and Value fields.
        /// </summary>
        public KeyValuePair[] RequestAllAppSettings()
        {
            var data = HttpRequester.Instance.GetRequest(_baseUrl, _appSettingsUrl, _headers);

            return JsonConvert.DeserializeObject<KeyValuePair[]>(data);
        }

        /// <summary>
        /// Login a user to allow access to protected end points. A successful login is required to access secure end points. 
        /// </summary>
        public bool RequestLogin(string email, string password)
        {
            // Credentials go out as form fields named "username" and "password"; the email
            // argument fills "username".
            var form = new WWWForm();
            
            form.AddField("username", email);
            form.AddField("password", password);

            var data = HttpRequester.Instance.PostRequest(_baseUrl, _userAuthUrl, _headers, form);

            var username = JsonParser.ParseValue(data, "username");
            var firstName = JsonParser.ParseValue(data, "firstName");
            var lastName = JsonParser.ParseValue(data, "lastName");
            var authToken = JsonParser.ParseValue(data, "authToken");
            var tokenExpiry = JsonParser.ParseValue(data, "tokenExpiry");

            AuthenticationToken = authToken;

            // A refused login carries no token or expiry: the token is cleared and false returned.
            var loginResult = authToken != null && tokenExpiry != null;

            if (loginResult)
            {
                AuthenticationExpiry = DateTime.Parse(tokenExpiry);
            }

            return loginResult;
        }

        public void GetLoginResponse(string response)
        {
        }

        public void GetUserProfile()
        {
        }
    }
}
