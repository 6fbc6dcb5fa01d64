/*
 * Adds an "HttpContext" property to each Serilog event logged while a request is current, reading
 * the request through the HTTP context accessor. HttpContextModel formats the trace id,
 * upper-cased scheme, method, path and any query string into one bracketed string, which the
 * enricher attaches as a plain scalar.
 */
namespace Lordaren.Apps.BackendApi.Logging;

using System;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Serilog.Core;
using Serilog.Events;

public class HttpContextEnricher : ILogEventEnricher
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public HttpContextEnricher() : this(new HttpContextAccessor())
    {
    }

    public HttpContextEnricher(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        HttpContext? httpContext = _httpContextAccessor.HttpContext;

        // Events logged with no current request get no property.
        if (httpContext == null)
        {
            return;
        }

        HttpContextModel httpContextModel = new()
        {
            Request = httpContext.Request,
            TraceId = httpContext.TraceIdentifier
        };

        // AddPropertyIfAbsent keeps any HttpContext property the event already carries; passing
        // false stores the formatted string as a scalar instead of destructuring it.
        logEvent.AddPropertyIfAbsent(
                  propertyFactory.CreateProperty(
                      "HttpContext",
                      httpContextModel.ToString(),
                      false));

    }
}

public class HttpContextModel
{
    public HttpRequest Request { get; init; } = null!;
    public string TraceId { get; init; } = null!;

    public override string ToString()
    {
        // QueryString.Value starts with '?', so a GET over https to /api/x with query ?id=3 and
        // trace id T gives "[ T HTTPS GET /api/x?id=3 ]".
        return Request.QueryString.HasValue
            ? $"[ {TraceId} {Request.Scheme.ToUpper()} {Request.Method} {Request.Path}{Request.QueryString.Value} ]"
            : $"[ {TraceId} {Request.Scheme.ToUpper()} {Request.Method} {Request.Path} ]";

    }
}
