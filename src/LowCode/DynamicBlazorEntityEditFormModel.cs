/*
 * Fields and modal URL used to build the edit form of a dynamic entity.
 */
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.LowCode;

public class DynamicBlazorEntityEditFormModel
{
    public List<DynamicEntityUiFormPropertyDefinition> Fields { get; set; } = null!;

    public string ModalFormUrl { get; set; } = null!;

}
