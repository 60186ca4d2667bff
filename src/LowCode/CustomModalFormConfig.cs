/*
 * Lets an entity's named form open in a custom modal page given by URL instead of the generated
 * form.
 */
using System.Collections.Generic;

namespace Volo.Abp.LowCode.Blazor.LowCode;
public class AbpDynamicEntityUIOptions
{
    public List<CustomModalFormConfig> CustomModalForms { get; set; } = new();
}

public class CustomModalFormConfig
{
    public string EntityName { get; set; } = null!;

    public string FormName { get; set; } = null!;

    public string ModalFormUrl { get; set; } = null!;
}
