namespace Volo.Abp.LowCode.Localization;

/// <summary>
/// The module's own texts; they are in LowCode.en.json.
/// </summary>
public class LowCodeResource
{
}
