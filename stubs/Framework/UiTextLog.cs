// Stand-in for the framework's UI services' shared part: the texts a service was told, oldest first.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Volo.Abp.AspNetCore.Components;

public abstract class UiTextLog
{
    public List<string> Messages { get; } = new();

    public event Action? Changed;

    protected Task AddAsync(string message)
    {
        Messages.Add(message);
        Changed?.Invoke();
        return Task.CompletedTask;
    }
}
