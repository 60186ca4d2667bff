// Stand-in for the framework's Blazor web helpers: the remote server URL and the localization of validation messages.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;

namespace Volo.Abp.AspNetCore.Components.Web;

public interface IServerUrlProvider
{
    Task<string> GetBaseUrlAsync(string remoteServiceName);
}

/// <summary>
/// Reads RemoteServices:{name}:BaseUrl from configuration.
/// </summary>
public class ServerUrlProvider : IServerUrlProvider
{
    private readonly IConfiguration _configuration;

    public ServerUrlProvider(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public Task<string> GetBaseUrlAsync(string remoteServiceName) =>
        Task.FromResult(_configuration[$"RemoteServices:{remoteServiceName}:BaseUrl"] ?? string.Empty);
}

/// <summary>
/// Localizes a message template through T's resource, then fills in the arguments.
/// </summary>
public class AbpBlazorMessageLocalizerHelper<T>
{
    private readonly IStringLocalizer<T> _localizer;

    public AbpBlazorMessageLocalizerHelper(IStringLocalizer<T> localizer)
    {
        _localizer = localizer;
    }

    public string Localize(string message, IEnumerable<string>? arguments)
    {
        var text = _localizer[message].Value;
        var args = arguments?.Cast<object>().ToArray();
        return args is { Length: > 0 } ? string.Format(text, args) : text;
    }
}

public interface IValidationMessageLocalizerAttributeFinder
{
    /// <summary>
    /// Gives the value that each placeholder of the template holds in the message, with the placeholder's index.
    /// </summary>
    IEnumerable<(int, string)> FindAll(string message, string template);
}

public class ValidationMessageLocalizerAttributeFinder : IValidationMessageLocalizerAttributeFinder
{
    public IEnumerable<(int, string)> FindAll(string message, string template)
    {
        var indexes = Regex.Matches(template, @"\{(\d+)\}").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        var pattern = "^" + Regex.Replace(Regex.Escape(template), @"\\\{\d+}", "(.*)") + "$";
        var match = Regex.Match(message, pattern, RegexOptions.Singleline);
        if (!match.Success)
        {
            return Enumerable.Empty<(int, string)>();
        }

        return indexes.Select((index, i) => (index, match.Groups[i + 1].Value)).ToList();
    }
}

public static class ValidationAttributeHelper
{
    private const string PlaceholderMarker = "%";

    public static readonly PropertyInfo ValidationAttributeErrorMessageStringProperty =
        typeof(ValidationAttribute).GetProperty("ErrorMessageString", BindingFlags.Instance | BindingFlags.NonPublic)!;

    public static readonly PropertyInfo ValidationAttributeCustomErrorMessageSetProperty =
        typeof(ValidationAttribute).GetProperty("CustomErrorMessageSet", BindingFlags.Instance | BindingFlags.NonPublic)!;

    /// <summary>
    /// Marks each "{n}" placeholder as "{%n}", so the template can travel as text without being formatted.
    /// </summary>
    public static string? SetErrorMessagePlaceholders(string? template) =>
        template == null ? null : Regex.Replace(template, @"\{(\d+)\}", "{" + PlaceholderMarker + "$1}");

    /// <summary>
    /// Turns "{%n}" placeholders back into "{n}".
    /// </summary>
    public static string? RevertErrorMessagePlaceholders(string? template) =>
        template?.Replace("{" + PlaceholderMarker, "{");
}
