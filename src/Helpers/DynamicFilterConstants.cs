/*
 * Shared string constants for dynamic filters: minimum and maximum suffixes and a null marker.
 */
namespace Volo.Abp.LowCode.Blazor.Helpers;

public static class DynamicFilterConstants
{
    public const string MinSuffix = "$Min";

    public const string MaxSuffix = "$Max";

    public const string NullValue = "-1";
}
