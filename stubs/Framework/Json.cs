// Stand-in for the framework's JSON serializer service; the module injects it but calls none of its members.
namespace Volo.Abp.Json;

public interface IJsonSerializer
{
}

public class SystemTextJsonSerializer : IJsonSerializer
{
}
