/*
 * Stores one user's credentials and three course statuses as JSON in a single file under the
 * persistent data path. Each Write method builds a new UserData. Its constructor first loads what
 * the file already holds, so the initializer changes one field and the whole record is written
 * back with the other fields kept. Read parses the file into an instance created without running
 * that constructor.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.IO;
using System;

public class AuthenticationManager : MonoBehaviour
{



    public string skillStatus_Completed;
    public string skillStatus_Enrolled;
    public string skillStatus_Started;

    public string skill_drsabcd;
    public string skill_cpr;
    public string skill_defib;


    /// <summary>
    /// Static, so the WebGL prefix applied in Start changes the path for every reader and writer
    /// that runs afterwards, including the static Read.
    /// </summary>
    public static string filename = ("/data.welmelin");


    private void Start()
    {

        // The StartsWith check stops a second instance's Start from adding the prefix twice.
        if (Application.platform == RuntimePlatform.WebGLPlayer && !filename.StartsWith("/UserData"))
        {
            filename = ("/UserData" +  filename.TrimStart('/')); 
        }

    }

    public void Update()
    {

    }

    public void Write(string _user, string _pass)
    {
        // The constructor has already copied any saved statuses into data, so only user and pass
        // change here.
        UserData data = new UserData { user = _user, pass = _pass };
        File.WriteAllText(Application.persistentDataPath + filename, JsonUtility.ToJson(data));
    }

    public void WriteDRSABCDStatus(string _enrolmentstatus)
    {
        UserData data = new UserData {drsabcd_status = _enrolmentstatus };
        File.WriteAllText(Application.persistentDataPath + filename, JsonUtility.ToJson(data));
    }

    public void WriteCPRStatus(string _enrolmentstatus)
    {
        UserData data = new UserData { cpr_status = _enrolmentstatus };
        File.WriteAllText(Application.persistentDataPath + filename, JsonUtility.ToJson(data));
    }

    public void WriteDefibStatus(string _enrolmentstatus)
    {
        UserData data = new UserData { defib_status = _enrolmentstatus };
        File.WriteAllText(Application.persistentDataPath + filename, JsonUtility.ToJson(data));
    }

    public static UserData Read()
    {
        if(!File.Exists(Application.persistentDataPath + filename))
        {
            throw new Exception();
        }

        string json = File.ReadAllText(Application.persistentDataPath + filename);
        // Bypasses the constructor, which calls Read and would recurse without end;
        // FromJsonOverwrite then fills the fields from the JSON.
        UserData data = (UserData)FormatterServices.GetUninitializedObject(typeof(UserData));
        JsonUtility.FromJsonOverwrite(json, data);
        return data;
    }

    [System.Serializable]
    public class UserData
    {
        public string user;
        public string pass;

        public string drsabcd_status;
        public string cpr_status;
        public string defib_status;

        public UserData()
        {
            try
            {
                UserData data = Read();
                user = data.user;
                pass = data.pass;

                drsabcd_status = data.drsabcd_status;
                cpr_status = data.cpr_status;
                defib_status =  data.defib_status;
            }
            catch
            {
                // A missing file, which Read reports by throwing, or JSON that cannot be parsed
                // leaves every field as an empty string rather than null.
                Debug.Log("Could not find file.");
                user = string.Empty;
                pass = string.Empty;

                drsabcd_status = string.Empty;
                cpr_status = string.Empty;
                defib_status = string.Empty;
            }
        }
    }
}
