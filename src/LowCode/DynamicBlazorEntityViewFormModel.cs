/*
 * View form model; unlike the create and edit models, Fields starts as an empty list.
 */
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.LowCode;

public class DynamicBlazorEntityViewFormModel
{
    public List<DynamicEntityUiFormPropertyDefinition> Fields { get; set; } = new();

    public string ModalFormUrl { get; set; } = null!;

}
