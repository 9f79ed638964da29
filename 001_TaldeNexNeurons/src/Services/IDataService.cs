/*
 * Hands the feed's root item to an action, and parses feed JSON into one.
 */
using System;
using TaldeNex.Neurons.ServerModel;

namespace TaldeNex.Neurons.Services
{
    public interface IDataService
    {
        void WithRootRssItem(Action<RssRootItem> action);
        RssRootItem DeserializeStreamToBusinessObject(string json);
    }
}
