// Stand-in for the framework's notification service: keeps each text it was told and raises Changed so the host can show it.
using System.Threading.Tasks;

namespace Volo.Abp.AspNetCore.Components.Notifications;

public interface IUiNotificationService
{
    Task Success(string message);
}

public class UiNotificationService : UiTextLog, IUiNotificationService
{
    public Task Success(string message) => AddAsync(message);
}
