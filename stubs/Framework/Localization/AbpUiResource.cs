// Stand-in for the framework's general UI text resource (Localization.Resources.AbpUi); its texts are in AbpUi.en.json.
namespace Localization.Resources.AbpUi;

public class AbpUiResource
{
}
