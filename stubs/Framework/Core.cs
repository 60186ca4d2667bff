// Stand-in for the framework's core types under Volo.Abp: NameValue and the extension methods the module calls.
using System;
using System.Collections.Generic;

namespace Volo.Abp;

public class NameValue<T>
{
    public string Name { get; set; } = null!;

    public T Value { get; set; } = default!;

    public NameValue()
    {
    }

    public NameValue(string name, T value)
    {
        Name = name;
        Value = value;
    }
}

public class NameValue : NameValue<string>
{
    public NameValue()
    {
    }

    public NameValue(string name, string value)
        : base(name, value)
    {
    }
}

public static class AbpStringExtensions
{
    /// <summary>
    /// Removes the first of the given postfixes that the text ends with, e.g. "CustomerId" gives "Customer".
    /// </summary>
    public static string RemovePostFix(this string str, params string[] postFixes)
    {
        foreach (var postFix in postFixes)
        {
            if (str.EndsWith(postFix, StringComparison.Ordinal))
            {
                return str.Substring(0, str.Length - postFix.Length);
            }
        }

        return str;
    }

    public static bool IsNullOrWhiteSpace(this string? str) => string.IsNullOrWhiteSpace(str);

    /// <summary>
    /// Cuts the text to maxLength characters, the last of which are "..." when it was longer.
    /// </summary>
    public static string TruncateWithPostfix(this string str, int maxLength, string postfix = "...")
    {
        if (str.Length <= maxLength)
        {
            return str;
        }

        if (maxLength <= postfix.Length)
        {
            return postfix.Substring(0, maxLength);
        }

        return str.Substring(0, maxLength - postfix.Length) + postfix;
    }
}

public static class AbpObjectExtensions
{
    public static T As<T>(this object obj) where T : class => (T)obj;
}

public static class AbpDictionaryExtensions
{
    public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> factory)
    {
        if (!dictionary.TryGetValue(key, out var value))
        {
            value = factory(key);
            dictionary[key] = value;
        }

        return value;
    }
}
