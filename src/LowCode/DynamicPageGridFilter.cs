/*
 * Holds one grid filter's definition plus the user's raw text Value, which DynamicFilterValidator
 * checks against Type before it is sent.
 */
using System.Collections.Generic;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.LowCode;

public class DynamicPageGridFilter
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Value { get; set; }
    public EntityPropertyType Type { get; set; }
    public List<NameValue> EnumValues { get; set; }
    public string EnumLocalizationName { get; set; }
    public ForeignKeyFormDefinition ForeignKey { get; set; }
}
