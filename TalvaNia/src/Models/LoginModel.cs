/*
 * Login request body: the caller fills Usuario, Senha and Token, and the constructor fills the
 * device fields.
 */
using System;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;

namespace TalvaNia.Models
{
    public class LoginModel
    {
        [JsonProperty("usuario")]
        public string Usuario { get; set; }

        [JsonProperty("senha")]
        public string Senha { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("platform")]
        public Platform Platform { get; set; }

        [JsonProperty("build")]
        public string Build { get; set; }

        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// The internal setter limits assignment to this assembly, but the JsonProperty attribute
        /// still lets Json.NET set it when deserializing.
        /// </summary>
        [JsonProperty("mat")]
        public int Mat { get; internal set; }

        /// <summary>
        /// Reads SettingsKeys.UuidApp and CrossDeviceInfo.Current on each construction. The UUID
        /// must be stored before a LoginModel is created, because the instance keeps whatever value
        /// is there at that moment.
        /// </summary>
        public LoginModel()
        {
            Uuid = SettingsKeys.UuidApp;
            Model = CrossDeviceInfo.Current.Model;
            Version = CrossDeviceInfo.Current.Version;
            Platform = CrossDeviceInfo.Current.Platform;
            Build = CrossDeviceInfo.Current.AppBuild;
            DeviceId = CrossDeviceInfo.Current.Id;
        }
    }
}
