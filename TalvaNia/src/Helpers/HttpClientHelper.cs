/*
 * Calls a JSON web service by posting a request wrapped twice: an inner JSON with function name,
 * version, parameters and app flag, carried as a string in the sJson field of an outer body. Every
 * call shares one static HttpClient whose handler holds a cookie container, so cookies set by one
 * response go out with later requests. After each GetData call, the cookies for its URL are copied
 * into ResponseCookies, which GetCookie and GetCookies read. The session checks send the stored
 * "webSession" cookie back as their parameter.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalvaNia.Helpers;
using TalvaNia.Models;

namespace TalvaNia.Helpers
{
    public static class HttpClientHelper
    {
        /// <summary>
        /// Static initializers run in textual order, so the container must exist before the handler
        /// that uses it, and the handler before the client.
        /// </summary>
        private static CookieContainer Cookies = new CookieContainer();
        private static HttpClientHandler HttpHandler = new HttpClientHandler() { CookieContainer = Cookies };
        private static HttpClient Http = new HttpClient(HttpHandler);
        /// <summary>
        /// Null until GetData first reaches its cookie snapshot; until then GetCookie gives "" and
        /// GetCookies an empty list.
        /// </summary>
        private static CookieCollection ResponseCookies;

        /// <summary>
        /// Sends the current "webSession" cookie value as the parameter. Before any call has stored
        /// cookies, that value is the empty string. A failed call gives null, not the 0 of a closed
        /// session.
        /// </summary>
        public static async Task<int?> ValidarSession()
        {
            return await GetDataAsync<int?>("login", "AutenticarSession", GetCookie("webSession"));
        }

        public static async Task<int?> ValidarSessionCheckLogin()
        {
            return await GetDataAsync<int?>("login", "AutenticarSessionCheckLogin", GetCookie("webSession"));
        }

        /// <summary>
        /// Consome o webservice invocando o método escolhido em separado utilizando os parâmetros selecionados
        /// </summary>
        public static async Task<T> GetDataAsync<T>(string page, string funcao, object data = null)
        {
            // Runs the request on a separate task; the calling thread is free until it completes.
            Task<T> t = new Task<T>(() => GetData<T>(page, funcao, data));
            // A Task built with its constructor does not run until started; without Start the
            // await would never complete.
            t.Start();
            return await t;
        }

        /// <summary>
        /// Consome o webservice na url informada enviando os dados selecionados
        /// </summary>
        public static async Task<T> GetSimpleData<T>(Uri url, object data = null)
        {
            try
            {
                // A null data argument is serialized as the JSON literal null.
                var postContent = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse = await Http.PostAsync(url, postContent);

                string responseMessage = await httpResponse.Content.ReadAsStringAsync();

                // Unlike GetData, the reply is read directly as T with no envelope; any exception
                // here gives default(T).
                return JsonConvert.DeserializeObject<T>(responseMessage);
            }
            catch (Exception)
            {
            }

            return default(T);
        }

        /// <summary>
        /// Consome o webservice invocando o método escolhido utilizando os parâmetros selecionados
        /// </summary>
        public static T GetData<T>(string page, string funcao, object data = null)
        {
            try
            {
                // WebServerUrl must end with a slash, since the page is appended directly: page
                // "login" gives WebServerUrl + "login.wso/CallWebService/JSON/".
                Uri url = new Uri(GlobalSettings.WebServerUrl + page + ".wso" + "/CallWebService/JSON/");

                var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                Http.SendAsync(requestMessage);

                // The inner request always sends app = 1 and the version constant from
                // GlobalSettings.
                string json = JsonConvert.SerializeObject(new HttpClientRequestModel()
                    {
                        funcao = funcao,
                        versao = GlobalSettings.versao,
                        parametros = data,
                        app = 1
                    }
                );

                // The inner JSON is sent as a string value, so parameters reach the server
                // double-encoded.
                var postContent = new StringContent(JsonConvert.SerializeObject(new RequestWs()
                {
                    sJson = json
                }), Encoding.UTF8, "application/json");


                Task<HttpResponseMessage> httpResponse = Http.PostAsync(url, postContent);
                // Blocks the calling thread until the reply arrives; GetDataAsync avoids that by
                // running this method on its own task.
                httpResponse.Wait();

                HttpResponseMessage responseWeb = httpResponse.Result;

                // Replaces the previous snapshot with the cookies the container now holds for this
                // URL.
                ResponseCookies = Cookies.GetCookies(url);

                Task<string> responseMessage = responseWeb.Content.ReadAsStringAsync();
                responseMessage.Wait();

                T resultado;

                string jsonResultado = responseMessage.Result;

                // The envelope carries the payload as a JSON string in Json; Errors is read only
                // after that payload is deserialized, and if either step throws, the catch returns
                // default(T).
                HttpClientResponseModel model = JsonConvert.DeserializeObject<HttpClientResponseModel>(jsonResultado);

                resultado = JsonConvert.DeserializeObject<T>(model.Json);

                if (model.Errors.Count > 0)
                {
                    // Only the first error is reported, and the result is still returned.
                    ErrorHelper.ErrorDg(model.Errors[0]);
                }
                return resultado;
            }
            catch (Exception)
            {
            }

            // For int? this is null, which ValidarSession callers get on any failure.
            return default(T);
        }

        public static List<CookieModel> GetCookies()
        {
            var cookies = new List<CookieModel>();
            if (ResponseCookies == null)
                return cookies;
            foreach (Cookie cook in ResponseCookies)
            {
                // Copies each stored cookie's name, domain, path, value and flags into a
                // CookieModel.
                cookies.Add(new CookieModel() { Name = cook.Name, Domain = cook.Domain, HttpOnly = cook.HttpOnly, Path = cook.Path, Secure = cook.Secure, Value = cook.Value });
            }
            return cookies;
        }

        public static string GetCookie(string CookieName)
        {
            if (ResponseCookies == null)
                return "";
            foreach (Cookie cook in ResponseCookies)
            {
                // Exact, case-sensitive match; the first cookie with that name wins.
                if (cook.Name == CookieName)
                {
                    return cook.Value;
                }
            }
            return "";
        }

        /// <summary>
        /// Outer body; the field name becomes the JSON key sJson.
        /// </summary>
        private struct RequestWs
        {
            public string sJson;
        }
    }
}
