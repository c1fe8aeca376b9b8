// Stand-in for the school portal's web services (the real server can't be had here): the JSON web
// services the app calls, on 127.0.0.1, worked out on its data file (accounts and their profiles,
// menus, unread counts, versions), read again at each request. Sessions are kept while it runs;
// the phones that signed in are kept in a file beside the data file.
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var dataFile = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "portal-data.json");
var app = builder.Build();
// Session cookie value to the signed-in profile's mat. It lives only in this process, so a
// restarted portal knows no session while the phones file keeps its sign-ins.
var sessions = new Dictionary<string, int>();
var phonesFile = Path.ChangeExtension(dataFile, ".phones.json");
var phones = File.Exists(phonesFile)
    ? JsonSerializer.Deserialize<Dictionary<string, List<JsonObject>>>(File.ReadAllText(phonesFile))
    : new Dictionary<string, List<JsonObject>>();
void SavePhones() => File.WriteAllText(phonesFile, JsonSerializer.Serialize(phones));
const string CallSuffix = ".wso/CallWebService/JSON/";

// The data file is read again on every call, so a test's edit to it shows on the next request
// without a restart.
JsonObject Data() => JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
IEnumerable<JsonNode> Accounts(JsonObject data) => data["contas"].AsArray();
IEnumerable<JsonNode> Profiles(JsonObject data) => Accounts(data).SelectMany(c => c["perfis"].AsArray());
JsonNode ProfileOf(JsonObject data, int mat) => Profiles(data).FirstOrDefault(p => (int)p["mat"] == mat);

JsonObject LoginProfile(JsonNode profile, JsonNode account) => new JsonObject
{
    ["Codigo"] = (string)profile["Codigo"],
    ["Nome"] = (string)profile["Nome"],
    ["tipoUser"] = (string)profile["tipoUser"],
    ["Foto"] = (string)profile["Foto"],
    ["usuario"] = (string)account["usuario"],
    ["Inativo"] = (int)profile["Inativo"],
    ["Badge"] = (int)profile["notificacoes"],
    ["mat"] = (int)profile["mat"],
    ["cpfMulti"] = "",
    ["qtdePerfis"] = 0,
    ["turmaSala"] = (string)profile["turmaSala"]
};

JsonObject Error(string text) => new JsonObject
{
    ["iNumero"] = 1, ["iLinha"] = 0, ["sTexto"] = text, ["sTarget"] = "", ["bUserError"] = true, ["sCaption"] = "Erro"
};

// The web service calls: the payload, or an error.
(JsonNode payload, string error) Call(string function, JsonNode parameters, HttpContext context)
{
    var data = Data();
    context.Request.Cookies.TryGetValue("webSession", out var cookie);
    // No cookie, or a cookie this process did not issue, leaves session null.
    var session = cookie != null && sessions.TryGetValue(cookie, out var mat) ? ProfileOf(data, mat) : null;
    switch (function)
    {
        case "login/logarApp":
            var account = Accounts(data).FirstOrDefault(c => (string)c["usuario"] == (string)parameters["usuario"] && (string)c["senha"] == (string)parameters["senha"]);
            if (account == null)
                return (new JsonObject(), "Usuário ou senha inválidos");
            var profiles = account["perfis"].AsArray();
            var wanted = (int)parameters["mat"];
            // A mat of 0 takes the account's first profile; any other mat must be one of this
            // account's profiles.
            var profile = wanted == 0 ? profiles[0] : profiles.FirstOrDefault(p => (int)p["mat"] == wanted);
            if (profile == null)
                return (new JsonObject(), "Perfil não encontrado");
            var signedIn = LoginProfile(profile, account);
            // cpfMulti and qtdePerfis are set only when no profile was chosen and the account has
            // more than one, e.g. 2 profiles give qtdePerfis 2.
            if (wanted == 0 && profiles.Count > 1)
            {
                signedIn["cpfMulti"] = (string)account["cpf"];
                signedIn["qtdePerfis"] = profiles.Count;
            }
            var webSession = Guid.NewGuid().ToString("N");
            sessions[webSession] = (int)profile["mat"];
            context.Response.Cookies.Append("webSession", webSession, new CookieOptions { Path = "/" });
            context.Response.Cookies.Append("matuser", ((int)profile["mat"]).ToString(), new CookieOptions { Path = "/" });
            // This phone now gets the pushes of each of the account's profiles.
            var uuid = (string)parameters["uuid"] ?? "";
            if (!phones.TryGetValue(uuid, out var registered))
                phones[uuid] = registered = new List<JsonObject>();
            foreach (var p in profiles)
            {
                // Remove then add keeps one entry per Codigo and tipoUser on a phone, with the
                // latest token and Inativo back to 0.
                registered.RemoveAll(r => (string)r["Codigo"] == (string)p["Codigo"] && (string)r["tipoUser"] == (string)p["tipoUser"]);
                registered.Add(new JsonObject { ["Codigo"] = (string)p["Codigo"], ["tipoUser"] = (string)p["tipoUser"], ["token"] = (string)parameters["token"], ["Inativo"] = 0 });
            }
            SavePhones();
            return (signedIn, null);
        case "login/retornaPerfisMulti":
            // An empty cpf never matches, so an empty parameter gives an empty list.
            var owner = Accounts(data).FirstOrDefault(c => (string)c["cpf"] != "" && (string)c["cpf"] == (string)parameters);
            return (new JsonArray((owner?["perfis"].AsArray() ?? new JsonArray()).Select(p => (JsonNode)LoginProfile(p, owner)).ToArray()), null);
        case "login/SyncUsuarios":
            // The parameter is the phone's uuid; an unknown one gives an empty array.
            var used = phones.TryGetValue((string)parameters ?? "", out var list) ? list : new List<JsonObject>();
            return (new JsonArray(used.Select(r =>
            {
                // Each registered profile must still be in the data file, or First throws.
                var p = Profiles(data).First(x => (string)x["Codigo"] == (string)r["Codigo"] && (string)x["tipoUser"] == (string)r["tipoUser"]);
                return (JsonNode)new JsonObject
                {
                    ["usuario"] = (string)r["Codigo"],
                    ["tipoUser"] = (string)r["tipoUser"],
                    ["Inativo"] = Math.Max((int)r["Inativo"], (int)p["Inativo"]),
                    ["Badge"] = (int)p["notificacoes"]
                };
            }).ToArray()), null);
        case "login/InativarPushUser":
            // The profile is turned off on every phone, not just the caller's.
            foreach (var r in phones.Values.SelectMany(r => r).Where(r => (string)r["Codigo"] == (string)parameters["Codigo"] && (string)r["tipoUser"] == (string)parameters["tipoUser"]))
                r["Inativo"] = 1;
            SavePhones();
            return (1, null);
        case "login/AutenticarSession":
        case "login/AutenticarSessionCheckLogin":
            // The parameter is the session value itself, not the cookie.
            return (sessions.ContainsKey((string)parameters ?? "") ? 1 : 0, null);
        case "login/SairApp":
            if (cookie != null)
                sessions.Remove(cookie);
            return (1, null);
    }
    // The calls above need no session; the ones below all do.
    if (session == null)
        return (null, "Sessão expirada");
    switch (function)
    {
        case "UsuarioInformacoes/GetUsuario":
            return (new JsonObject
            {
                ["Codigo"] = int.Parse((string)session["Codigo"]),
                ["Nome"] = (string)session["Nome"],
                ["Email"] = (string)session["Email"],
                ["Foto"] = (string)session["Foto"],
                ["tipoUser"] = (string)session["tipoUser"],
                ["matricula"] = ((int)session["mat"]).ToString(),
                ["sala"] = (string)session["turmaSala"]
            }, null);
        case "menu/Menu":
            // A user type with no menu gives an empty array.
            return (data["menus"][(string)session["tipoUser"]]?.DeepClone() ?? new JsonArray(), null);
        case "notificacao/GetQtdNotification":
            return ((int)session["notificacoes"], null);
    }
    return (null, "Função desconhecida: " + function);
}

// Any GET answers 200, which is what the tests poll for while the portal starts.
app.MapGet("{**path}", () => Results.Ok());

app.MapPost("{**path}", async (HttpContext context, string path) =>
{
    var body = await JsonNode.ParseAsync(context.Request.Body);
    // The version check is answered directly, outside the json envelope the other calls use.
    if (path.EndsWith("controleVersao.wso/ValidarVersao/JSON"))
    {
        // The latest build needs no message; an older one may go on, below the oldest supported it must update.
        var versions = Data()["versoes"];
        // A missing or non-numeric versao counts as 0. With ultima 20 and minima 20, "15" gets
        // Continua false; with minima 10 it gets Continua true.
        var build = int.TryParse((string)body["versao"], out var b) ? b : 0;
        if (build >= (int)versions["ultima"])
            return Results.Json(new JsonObject { ["Mensagem"] = "", ["Continua"] = true, ["Atualizar"] = false });
        var supported = build >= (int)versions["minima"];
        return Results.Json(new JsonObject
        {
            ["Mensagem"] = supported ? "Há uma nova versão do aplicativo." : "Esta versão não é mais suportada. Atualize o aplicativo.",
            ["Continua"] = supported,
            ["Atualizar"] = true
        });
    }
    if (!path.EndsWith(CallSuffix))
        return Results.NotFound();
    var call = JsonNode.Parse((string)body["sJson"]);
    // "app/login.wso/CallWebService/JSON/" with funcao "logarApp" gives "login/logarApp".
    var function = path.Substring(0, path.Length - CallSuffix.Length).Split('/').Last() + "/" + (string)call["funcao"];
    (JsonNode payload, string error) result;
    // Requests can arrive at the same time, and sessions and phones are plain dictionaries, so one
    // call at a time.
    lock (sessions)
        result = Call(function, call["parametros"], context);
    return Results.Json(new JsonObject
    {
        ["json"] = result.payload?.ToJsonString() ?? "null",
        ["logado"] = result.error == null ? 1 : 0,
        ["aErrors"] = result.error == null ? new JsonArray() : new JsonArray(Error(result.error))
    });
});

app.Run();
