/*
 * Reads the config file from StreamingAssets once in Awake and keeps the raw JSON text, which
 * GetConfigValue hands to JsonParser for each key.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using WelmeLin.Utils;


namespace WelmeLin.WelmeLin
{
    public class ConfigurationManager : Singleton<ConfigurationManager>
    {
        [SerializeField]
        private string _configFileName = "config.json";
        
        private string _configJson;
        
        private void Awake()
        {
            LoadConfig();
        }

        public void LoadConfig()
        {
            var path = Path.Combine(Application.streamingAssetsPath, _configFileName);
            
            // The reader is disposed when the method returns; a missing file throws here, during
            // Awake.
            using var reader = new StreamReader(path);
            _configJson = reader.ReadToEnd();
        }
        
        public string GetConfigValue(string key)
        {
            // Before Awake has run, the JSON passed on is null.
            return JsonParser.ParseValue(_configJson, key);
        }
    }
}
