/*
 * MVVM Light message with no members; receivers act on its type alone.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Framework.Navigation
{
	public class NavigateBackMessage : MessageBase
	{
	}
}
