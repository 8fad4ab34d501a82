/*
 * Configuration section with two optional attributes: an animation duration held as raw text and a
 * nullable integer button-disable time, both read and written through the base indexer.
 */
using System.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
	internal sealed class WebControlBehavioursConfigurationSection : ConfigurationSection
	{
		private const string ANIMATION_DURATION = "AnimationDuration";
		private const string BUTTONS_DISABLE_TIME = "ButtonsDisableTime";

		/// <summary>
		/// Kept as text here; the provider turns it into a predefined duration.
		/// </summary>
		[ConfigurationProperty(ANIMATION_DURATION, IsRequired = false)]
		public string AnimationDuration
		{
			get
			{
				return (string)base[ANIMATION_DURATION];
			}
			set
			{
				this[ANIMATION_DURATION] = value;
			}
		}

		[ConfigurationProperty(BUTTONS_DISABLE_TIME, IsRequired = false)]
		public int? ButtonsDisableTime
		{
			get
			{
				return (int?)base[BUTTONS_DISABLE_TIME];
			}
			set
			{
				this[BUTTONS_DISABLE_TIME] = value;
			}
		}
	}
}
