// Stand-in for the framework's message service: keeps each error text it was told and raises Changed so the host can show it.
using System.Threading.Tasks;

namespace Volo.Abp.AspNetCore.Components.Messages;

public interface IUiMessageService
{
    Task Error(string message);
}

public class UiMessageService : UiTextLog, IUiMessageService
{
    public Task Error(string message) => AddAsync(message);
}
