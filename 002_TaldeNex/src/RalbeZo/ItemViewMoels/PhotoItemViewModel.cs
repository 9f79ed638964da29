/*
 * An item view model for a photo with link, title, description and image. By implementing
 * IShareableOnSocialNetworks, it makes the inherited share commands use the item itself.
 */
using System;
using TaldeNex.Neurons.Framework;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework.Helpers;

using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.Neurons.Framework.Services;
using TaldeNex.RalbeZo.AppCore;
using GalaSoft.MvvmLight.Ioc;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.RalbeZo.Services;

namespace TaldeNex.RalbeZo.ItemViewMoels
{
    public class PhotoItemViewModel : VViewModelBase, IShareableOnSocialNetworks
    {
		public Uri Link { get; set; }

		public string Title { get; set; }


		/// <summary>
		/// Always empty, whatever the other properties hold.
		/// </summary>
		public string Content
		{
			get { return string.Empty; }
		}

		public string Description { get; set; }

		public Uri ImageUri { get; set; }


	}
}
