/*
 * Hands the root model to an action, tells whether a feed response is cached, and parses feed
 * text.
 */
using System;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.ServerModel;

namespace TaldeNex.RalbeZo.Services
{
    public interface IDataService
    {
        void WithRootModel(Action<RootModel> action);
        bool HasCachedWebRequestResult { get; }
        RssRootItem DeserializeStreamToBusinessObject(string rssWebRequestResult);
    }
}
