/*
 * Deserialization target for the server reply. Flags arrive as ints (Logado, IsJson, TrocarSenha,
 * Log), the payload arrives as a Json string, and an optional action and error list come with
 * them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalvaNia.Models
{
    /// <summary>
    /// Internal, so only this assembly can use it.
    /// </summary>
    internal class HttpClientResponseModel
    {
        [JsonProperty("json")]
        public string Json { get; set; }

        [JsonProperty("logado")]
        public int Logado { get; set; } //Indica se o cliente esta logado

        [JsonProperty("semlet")]
        public string Semlet { get; set; }

        [JsonProperty("isJson")]
        public int IsJson { get; set; }

        [JsonProperty("trocarSenha")]
        public int TrocarSenha { get; set; }

        [JsonProperty("log")]
        public int Log { get; set; }

        [JsonProperty("sexo")]
        public string Sexo { get; set; }

        [JsonProperty("action")]
        public HttpClientResponseActionModel Action { get; set; }

        /// <summary>
        /// Each entry maps to ErrorModel, whose Texto ErrorHelper.ErrorDg shows.
        /// </summary>
        [JsonProperty("aErrors")]
        public List<ErrorModel> Errors { get; set; }
    }
}
