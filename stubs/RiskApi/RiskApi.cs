// Stand-in for the risk assessment web service (the "riskapi" base URL in Constants.BaseUrl):
// login checks, app settings, templates, and the intake of submitted assessments and their images.
// Written from the client in RiskAssessmentApp/src/Services/UserManager.cs and its models.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace RiskApi;

public class RiskUser
{
    public string userName { get; set; }
    public string password { get; set; }
    public string memInfoQuestion { get; set; }
    public string memInfoAnswer { get; set; }
    public string accountId { get; set; }
    public string userDeviceGuid { get; set; }
    public string firstName { get; set; }
    public string lastName { get; set; }
    public string emailAddress { get; set; }
    public string ssoUser { get; set; }
}

public class Option { public int optionValue { get; set; } public string optionTitle { get; set; } public string optionDescription { get; set; } }
public class MatrixEntry { public int severityValue { get; set; } public int likelihoodValue { get; set; } public int scoreValue { get; set; } public string scoreTitle { get; set; } public string scoreDescription { get; set; } }
public class PersonsAffectedOption { public string optionTitle { get; set; } public string optionValue { get; set; } public string optionCount { get; set; } }
public class Measure { public string measure { get; set; } }
public class HazardType { public string optionValue { get; set; } public string optionTitle { get; set; } public string optionDescription { get; set; } public List<Measure> preDefinedMeasures { get; set; } }

public class AppSettings
{
    public string Lockout { get; set; }
    public string UseActivity { get; set; }
    public string UseTemplates { get; set; }
    public string SeverityTitle { get; set; }
    public string LikelihoodTitle { get; set; }
    public List<Option> Severity { get; set; }
    public List<Option> Likelihood { get; set; }
    public List<MatrixEntry> Matrix { get; set; }
    public List<PersonsAffectedOption> PersonsAffected { get; set; }
    public string PersonsAffectedAsCheckbox { get; set; }
    public List<HazardType> HazardTypes { get; set; }
}

public class RemedialAction { public string ActionText { get; set; } public string IssuedTo { get; set; } public DateTime DueDate { get; set; } }

/// <summary>ActivityId is the 1-based index into the template's Activities; 0 means no activity.</summary>
public class TemplateHazard
{
    public int ActivityId { get; set; }
    public string HazardType { get; set; }
    public string Description { get; set; }
    public string CurrentControls { get; set; }
    public int CurrentSeverity { get; set; }
    public int CurrentLikelihood { get; set; }
    public int PotentialSeverity { get; set; }
    public int PotentialLikelihood { get; set; }
    public List<RemedialAction> RemedialActions { get; set; }
}

public class Template
{
    public string TemplateReference { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public DateTime LastUpdated { get; set; }
    public int OverallScore { get; set; }
    public List<PersonsAffectedOption> PersonsAffected { get; set; }
    public List<string> Activities { get; set; }
    public List<TemplateHazard> Hazards { get; set; }
}

public class SubmittedImage
{
    public string AssessmentReference { get; set; }
    public string HazardId { get; set; }
    public string AttachmentType { get; set; }
    public string AttachmentTitle { get; set; }
    public byte[] Data { get; set; }
}

/// <summary>The service's data (loaded from riskapi-data.json) and what it has been sent.</summary>
public class RiskApiState
{
    public string AppGuid { get; set; }
    public List<RiskUser> Users { get; set; } = new();
    public AppSettings Settings { get; set; }
    public List<Template> Templates { get; set; } = new();
    /// <summary>Submitted assessments by the reference returned for them, each as the JSON received.</summary>
    public Dictionary<string, string> Submissions { get; } = new();
    public List<SubmittedImage> Images { get; } = new();

    public static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };

    public static RiskApiState Load(string file) => JsonSerializer.Deserialize<RiskApiState>(File.ReadAllText(file), Json);

    public RiskUser UserByDevice(string guid) =>
        Users.FirstOrDefault(u => !string.IsNullOrEmpty(guid) && string.Equals(u.userDeviceGuid, guid, StringComparison.OrdinalIgnoreCase));
}

public static class RiskApiServer
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    public static void Main(string[] args)
    {
        int i = Array.IndexOf(args, "--urls");
        Create(i >= 0 && i + 1 < args.Length ? args[i + 1] : DefaultUrl).Run();
    }

    /// <summary>Builds the service on url (host 127.0.0.1); the state is app.Services.GetRequiredService&lt;RiskApiState&gt;().</summary>
    public static WebApplication Create(string url, string dataFile = null)
    {
        if (new Uri(url).Host != "127.0.0.1")
            throw new ArgumentException("RiskApi binds to 127.0.0.1 only.", nameof(url));
        var state = RiskApiState.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "riskapi-data.json"));

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        builder.Services.AddSingleton(state);
        var app = builder.Build();
        var api = app.MapGroup("/riskapi");

        api.MapPost("/checkusername", async (HttpRequest req) =>
        {
            if (Auth(req) != state.AppGuid) return Bad("InvalidApp", "The application is not recognised.");
            var body = await Body(req);
            if (body == null) return Bad("InvalidBody", "The request body is not valid JSON.");
            var name = Str(body, "userName");
            if (string.IsNullOrWhiteSpace(name)) return Bad("MissingUserName", "userName is required.");
            var u = state.Users.FirstOrDefault(x => string.Equals(x.userName, name, StringComparison.OrdinalIgnoreCase));
            if (u == null)
                return Results.Ok(new { accountId = "Invalid", memInfoQuestion = "", ssoUser = "", userDeviceGuid = "", failReason = "The user name is not recognised.", firstName = "", lastName = "", emailAddress = "", userName = name });
            return Results.Ok(new { u.accountId, u.memInfoQuestion, u.ssoUser, u.userDeviceGuid, failReason = "", u.firstName, u.lastName, u.emailAddress, u.userName });
        });

        api.MapPost("/checkpassword", async (HttpRequest req) =>
        {
            var u = state.UserByDevice(Auth(req));
            if (u == null) return UnknownDevice();
            var body = await Body(req);
            if (body == null) return Bad("InvalidBody", "The request body is not valid JSON.");
            bool ok = string.Equals(Str(body, "userName"), u.userName, StringComparison.OrdinalIgnoreCase) && Str(body, "password") == u.password;
            return Results.Ok(new { credentialsValid = ok ? "Y" : "N" });
        });

        api.MapPost("/CheckMemInfo", async (HttpRequest req) =>
        {
            var u = state.UserByDevice(Auth(req));
            if (u == null) return UnknownDevice();
            var body = await Body(req);
            if (body == null) return Bad("InvalidBody", "The request body is not valid JSON.");
            bool ok = string.Equals(Str(body, "memInfo"), u.memInfoAnswer, StringComparison.OrdinalIgnoreCase);
            return Results.Ok(new { credentialsValid = ok ? "Y" : "N" });
        });

        api.MapGet("/syncAppSettings", (HttpRequest req) =>
            state.UserByDevice(Auth(req)) == null ? UnknownDevice() : Results.Ok(state.Settings));

        api.MapGet("/getTemplateList", (HttpRequest req) =>
            state.UserByDevice(Auth(req)) == null ? UnknownDevice()
                : Results.Ok(state.Templates.Select(t => new { t.TemplateReference, t.Title, t.Description, t.LastUpdated })));

        api.MapGet("/getTemplate/{reference}", (HttpRequest req, string reference) =>
        {
            if (state.UserByDevice(Auth(req)) == null) return UnknownDevice();
            var t = state.Templates.FirstOrDefault(x => string.Equals(x.TemplateReference, reference, StringComparison.OrdinalIgnoreCase));
            return t == null ? Bad("UnknownTemplate", $"No template has the reference '{reference}'.") : Results.Ok(t);
        });

        api.MapPost("/submitCompleteAssessment", async (HttpRequest req) =>
        {
            if (state.UserByDevice(Auth(req)) == null) return UnknownDevice();
            var json = await new StreamReader(req.Body).ReadToEndAsync();
            var body = Parse(json);
            if (body == null) return Bad("InvalidBody", "The request body is not valid JSON.");
            var errors = CheckAssessment(body, state.Settings);
            if (errors.Count > 0) return Bad("InvalidAssessment", string.Join(" ", errors));
            string reference;
            lock (state)
            {
                reference = $"RA-{state.Submissions.Count + 1:D6}";
                state.Submissions[reference] = json;
            }
            return Results.Ok(new { newAssessmentRef = reference });
        });

        api.MapPost("/submitImage", async (HttpRequest req) =>
        {
            if (state.UserByDevice(Auth(req)) == null) return UnknownDevice();
            var body = await Body(req);
            if (body == null) return Bad("InvalidBody", "The request body is not valid JSON.");
            var reference = Str(body, "AssessmentReference");
            var hazardId = Str(body, "HazardId");
            lock (state)
                if (reference == null || !state.Submissions.ContainsKey(reference))
                    return Bad("UnknownAssessment", $"No assessment has the reference '{reference}'.");
            if (string.IsNullOrWhiteSpace(hazardId)) return Bad("MissingHazardId", "HazardId is required.");
            byte[] data;
            try { data = Convert.FromBase64String(Str(body, "AttachmentFile") ?? ""); }
            catch (FormatException) { return Bad("InvalidAttachment", "AttachmentFile is not valid Base64."); }
            if (data.Length == 0) return Bad("InvalidAttachment", "AttachmentFile is empty.");
            lock (state)
                state.Images.Add(new SubmittedImage { AssessmentReference = reference, HazardId = hazardId, AttachmentType = Str(body, "AttachmentType"), AttachmentTitle = Str(body, "AttachmentTitle"), Data = data });
            return Results.Ok();
        });

        return app;
    }

    static List<string> CheckAssessment(JsonObject a, AppSettings s)
    {
        var errors = new List<string>();
        foreach (var f in new[] { "Title", "Description", "Location" })
            if (string.IsNullOrWhiteSpace(Str(a, f))) errors.Add($"{f} is required.");
        if (!(a["AssessmentDate"] is JsonValue d && d.TryGetValue(out DateTime date) && date != default))
            errors.Add("AssessmentDate is required.");
        var hazards = a["Hazards"] as JsonArray;
        if (hazards == null || hazards.Count == 0) errors.Add("At least one hazard is required.");
        for (int i = 0; hazards != null && i < hazards.Count; i++)
        {
            var h = hazards[i] as JsonObject;
            var n = $"Hazard {i + 1}:";
            if (h == null) { errors.Add($"{n} not an object."); continue; }
            var type = Str(h, "HazardType");
            if (!s.HazardTypes.Any(t => t.optionValue == type)) errors.Add($"{n} HazardType '{type}' is not a known hazard type.");
            if (string.IsNullOrWhiteSpace(Str(h, "Description"))) errors.Add($"{n} Description is required.");
            if (!s.Severity.Any(o => o.optionValue == Int(h, "CurrentSeverity"))) errors.Add($"{n} CurrentSeverity is not a severity value.");
            if (!s.Likelihood.Any(o => o.optionValue == Int(h, "CurrentLikelihood"))) errors.Add($"{n} CurrentLikelihood is not a likelihood value.");
            var actions = h["RemedialActions"] as JsonArray;
            for (int j = 0; actions != null && j < actions.Count; j++)
                if (string.IsNullOrWhiteSpace(Str(actions[j] as JsonObject, "ActionText"))) errors.Add($"{n} remedial action {j + 1} needs ActionText.");
        }
        return errors;
    }

    static string Auth(HttpRequest req) => req.Headers.Authorization.ToString();
    static IResult Bad(string code, string message) => Results.Json(new { Code = code, Message = message }, statusCode: 400);
    static IResult UnknownDevice() => Bad("InvalidDevice", "The device is not recognised.");

    static async Task<JsonObject> Body(HttpRequest req) => Parse(await new StreamReader(req.Body).ReadToEndAsync());
    static JsonObject Parse(string json)
    {
        try { return JsonNode.Parse(json, new JsonNodeOptions { PropertyNameCaseInsensitive = true }) as JsonObject; }
        catch (JsonException) { return null; }
    }
    static string Str(JsonObject o, string name) => o?[name] is JsonValue v && v.TryGetValue(out string s) ? s : null;
    static int? Int(JsonObject o, string name) => o?[name] is JsonValue v && v.TryGetValue(out int i) ? i : null;
}
