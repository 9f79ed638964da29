/*
 * MVVM Light message whose content is an RssRootItem; the constructors pass the optional sender
 * and target through to GenericMessage.
 */
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.ServerModel;

namespace TaldeNex.Neurons.Services
{
	public class RssRootItemChangedMessage : GenericMessage<RssRootItem>
	{
		public RssRootItemChangedMessage(RssRootItem content) : base(content) { }

		public RssRootItemChangedMessage(object sender, RssRootItem content) : base(sender, content) { }

		public RssRootItemChangedMessage(object sender, object target, RssRootItem content) : base(sender, target, content) { }
	}
}
