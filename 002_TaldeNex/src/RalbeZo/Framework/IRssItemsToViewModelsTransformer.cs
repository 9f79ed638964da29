/*
 * Turns the feed's deserialized root into the app's root model.
 */
using TaldeNex.RalbeZo.ServerModel;

namespace TaldeNex.RalbeZo.Framework
{
    public interface IRssItemsToViewModelsTransformer
    {
        RootModel Transform(RssRootItem root);
    }
}
