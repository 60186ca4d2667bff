/*
 * Carries one foreign access action, copied field for field from its DTO by DynamicPageManager.
 */
namespace Volo.Abp.LowCode.Blazor.LowCode;

public class ForeignAccessActionInfo
{
    public string SourceEntityName { get; set; }
    public string SourcePropertyName { get; set; }
    public string Title { get; set; }
    public ForeignAccess Access { get; set; }
}
