// Stand-in for the framework's message service: keeps each error text it was told and raises Changed so the host can show it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Volo.Abp.AspNetCore.Components.Messages;

public interface IUiMessageService
{
    Task Error(string message);
}

public class UiMessageService : IUiMessageService
{
    public List<string> Messages { get; } = new();

    public event Action? Changed;

    public Task Error(string message)
    {
        Messages.Add(message);
        Changed?.Invoke();
        return Task.CompletedTask;
    }
}
