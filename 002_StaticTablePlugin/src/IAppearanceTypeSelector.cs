
/*
 * Declares how a game model is turned into an appearance type name.
 */
namespace StaticTablePlugin
{
    public interface IAppearanceTypeSelector
    {
        string GetAppearanceType(GameModel model);
    }
}
