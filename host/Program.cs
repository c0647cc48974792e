// The runtime's part of a call, as a short example host: POST /{ActionClass}/{Method} with a JSON
// object of the method's arguments by parameter name; header UserID names the user.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using VALRELIO.Org.Action;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.DataService;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
// Listens on loopback port 5080 only when no urls setting is configured.
if (builder.Configuration["urls"] == null)
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
WebApplication app = builder.Build();
// Schema.sql beside the binary runs against data source valrelio-default on every start, before
// any request is served.
GSqlDataAccess.ExecuteNonQuery("valrelio-default", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));

// Fields are included and names matched case-insensitively, for both arguments and results.
JsonSerializerOptions options = new JsonSerializerOptions
{
    IncludeFields = true,
    PropertyNameCaseInsensitive = true,
    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
};

app.MapPost("/{actionClass}/{method}", async (string actionClass, string method, HttpContext context) =>
{
    try
    {
        // The UserID header, or null when it is absent, is set as the session context before the
        // action runs.
        DataContextManager.SessionContextAdapter = new OrgContextAdapter { UserID = context.Request.Headers["UserID"].FirstOrDefault() };
        // Only classes in the VALRELIO.Org.Action namespace of the action assembly, and their
        // public instance methods, can be reached. An unknown name gives 404, and an overloaded
        // method name throws AmbiguousMatchException into the 500 branch.
        Type type = typeof(ActionBase).Assembly.GetType("VALRELIO.Org.Action." + actionClass);
        MethodInfo methodInfo = type == null ? null : type.GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
        if (methodInfo == null)
        {
            return Results.NotFound("No action " + actionClass + "/" + method);
        }
        // A body of length 0 leaves body undefined, so every argument takes its default.
        JsonElement body = context.Request.ContentLength == 0 ? default(JsonElement)
            : await JsonSerializer.DeserializeAsync<JsonElement>(context.Request.Body);
        object[] arguments = methodInfo.GetParameters().Select(parameter =>
        {
            // The first property whose name matches the parameter, ignoring case, supplies the
            // value; a body that is not an object supplies none.
            JsonProperty value = body.ValueKind != JsonValueKind.Object ? default(JsonProperty)
                : body.EnumerateObject().FirstOrDefault(p => string.Equals(p.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));
            // A missing argument becomes the type's default: 0 for int, null for string.
            return value.Value.ValueKind == JsonValueKind.Undefined
                ? (parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null)
                : value.Value.Deserialize(parameter.ParameterType, options);
        }).ToArray();
        // Each call gets a fresh instance, created even through a non-public parameterless
        // constructor.
        object result = methodInfo.Invoke(Activator.CreateInstance(type, true), arguments);
        return Results.Json(result, options);
    }
    catch (Exception e)
    {
        // Reflection wraps an action's exception in TargetInvocationException, so the inner
        // message is what gets reported.
        Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
        return Results.Json(new { error = cause.Message }, options, statusCode: 500);
    }
});

app.Run();
