/*
 * Routes /Dynamic/{entityName} to a DynamicPage, rendered through DynamicComponent with the entity
 * name as its only parameter. The key on the component makes Blazor build a new page instance when
 * the entity name changes.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Volo.Abp.LowCode.Blazor.Components;

namespace Volo.Abp.LowCode.Blazor.Pages.Dynamic;

[Route("/Dynamic/{entityName}")]
public class DynamicPageHost : LowCodeComponentBase, IDisposable
{
    [Parameter]
    public string EntityName { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DynamicComponent>(0);
        builder.AddComponentParameter(1, "Type", typeof(DynamicPage));
        builder.AddComponentParameter(2, "Parameters", new Dictionary<string, object>
        {
            ["EntityName"] = EntityName
        });
        // Keying by EntityName means that going from /Dynamic/A to /Dynamic/B discards the old
        // page and its state.
        builder.SetKey(EntityName);
        builder.CloseComponent();
    }
}
