/*
 * Tests the user data manager's HTTP calls against an in-process local server. It also covers the
 * JSON value parser, the configuration loader that reads from streaming assets, and the logging
 * switch. Each test instance owns one server, which is disposed after the test. Scene builds a PC
 * scene whose manager points at that server, unless a different base URL is passed in.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.Database;
using WelmeLin.Http;
using WelmeLin.Logs;
using WelmeLin.Platforms;
using WelmeLin.Stubs;
using WelmeLin.Utils;
using WelmeLin.WelmeLin;
using Xunit;
using static WelmeLin.Tests.SceneHelper;

namespace WelmeLin.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test and calls Dispose afterwards, so every test gets
    /// its own server and its own accounts.
    /// </summary>
    public class DataEndPointTests : IDisposable
    {
        private readonly LocalServer _server = new LocalServer();

        public void Dispose() { _server.Dispose(); }

        private UserDataManager Scene(string baseUrl = null)
        {
            New(Platform.PC);
            UserDataManager data = null;
            Host.Load(() =>
            {
                var go = Obj("Data");
                go.AddComponent<HttpRequester>();
                // The endpoint paths are relative to the base URL, so passing a base URL changes
                // only the server address.
                data = go.Add<UserDataManager>("_baseUrl", baseUrl ?? _server.BaseUrl, "_pingUrl", "/ping", "_userAuthUrl", "/login",
                    "_appSettingsUrl", "/settings", "_responseType", "application/json");
            });
            Host.Frame();
            return data;
        }

        [Fact]
        public void PingSettingsAndLoginReachTheEndPoint()
        {
            _server.Settings["welcome"] = "Hello";
            _server.AddAccount("ada@example.invalid", "Ada", "Lovelace", "engine");
            var data = Scene();
            Assert.True(data.RequestPing());
            var settings = data.RequestAllAppSettings();
            Assert.Equal("Hello", settings.Single(s => s.Key == "welcome").Value);

            UserAuthenticationUI login = null;
            Host.Load(() => login = Obj("Login").Add<UserAuthenticationUI>("_usernameInputField", Add<InputField>("User", null),
                "_passwordInputField", Add<InputField>("Pass", null)));
            Host.Find("User").GetComponent<InputField>().text = "ada@example.invalid";
            Host.Find("Pass").GetComponent<InputField>().text = "engine";
            login.OnPressedLogin();
            // The login goes through the UI handler, which reads the two input fields. Success
            // shows as a 32-character token and an expiry about an hour ahead, with a minute
            // allowed either way.
            Assert.Equal(32, data.AuthenticationToken.Length);
            Assert.InRange(data.AuthenticationExpiry.ToUniversalTime(), DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
        }

        [Fact]
        public void WrongPasswordAndADownEndPointGiveNothing()
        {
            _server.AddAccount("ada@example.invalid", "Ada", "Lovelace", "engine");
            var data = Scene();
            // A rejected login returns false and leaves the token unset.
            Assert.False(data.RequestLogin("ada@example.invalid", "wrong"));
            Assert.Null(data.AuthenticationToken);

            // Nothing answers at this address, so ping reports false and the settings request
            // returns null rather than an empty set.
            data = Scene("http://127.0.0.1:9");
            Assert.False(data.RequestPing());
            Assert.Null(data.RequestAllAppSettings());
        }

        [Fact]
        public void JsonParserFindsKeysAnywhereAndNothingInBadText()
        {
            // The key is found inside a nested object, and its number comes back as the string
            // "3".
            Assert.Equal("3", JsonParser.ParseValue("{\"user\": {\"id\": 3}}", "id"));
            Assert.Null(JsonParser.ParseValue("{\"user\": {}}", "id"));
            Assert.Null(JsonParser.ParseValue("<html>", "id"));
            Assert.Null(JsonParser.ParseValue("", "id"));
        }

        [Fact]
        public void ConfigurationComesFromStreamingAssets()
        {
            New(Platform.PC);
            Host.Load(() => Obj("Config").AddComponent<ConfigurationManager>());
            // Adding the manager records no errors, and a lookup then returns null.
            Assert.Empty(Host.Errors);
            Assert.Null(ConfigurationManager.Instance.GetConfigValue("anything"));

            // Streaming assets are pointed at a folder under persistent data so the test can write
            // its own config.json there.
            Application.streamingAssetsPath = Path.Combine(Application.persistentDataPath, "assets");
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "config.json"), "{\"region\": \"AU\"}");
            ConfigurationManager.Instance.LoadConfig();
            Assert.Equal("AU", ConfigurationManager.Instance.GetConfigValue("region"));

            File.Delete(Path.Combine(Application.streamingAssetsPath, "config.json"));
            // Once the file is gone, LoadConfig lets the FileNotFoundException escape.
            Assert.Throws<FileNotFoundException>(() => ConfigurationManager.Instance.LoadConfig());
        }

        [Fact]
        public void LogsReachTheConsoleOnlyWhileEnabled()
        {
            New(Platform.PC);
            var logged = new System.Collections.Generic.List<string>();
            Host.Logged += logged.Add;
            LogManager.LoggingEnabled = false;
            LogManager.Log("hidden");
            LogManager.LoggingEnabled = true;
            LogManager.Log("shown");
            // Only the message logged while logging is enabled reaches the host's listener.
            Assert.Equal(new[] { "shown" }, logged);
        }
    }
}
