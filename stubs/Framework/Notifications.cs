// Stand-in for the framework's notification service: keeps each text it was told and raises Changed so the host can show it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Volo.Abp.AspNetCore.Components.Notifications;

public interface IUiNotificationService
{
    Task Success(string message);
}

public class UiNotificationService : IUiNotificationService
{
    public List<string> Messages { get; } = new();

    public event Action? Changed;

    public Task Success(string message)
    {
        Messages.Add(message);
        Changed?.Invoke();
        return Task.CompletedTask;
    }
}
