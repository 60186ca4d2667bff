// Stand-in for the framework's marker interface: classes that implement it are registered by their own type.
namespace Volo.Abp.DependencyInjection;

public interface ITransientDependency
{
}
