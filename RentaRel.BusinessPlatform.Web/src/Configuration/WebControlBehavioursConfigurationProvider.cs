/*
 * Serves the portal's web-control behaviour settings from a configuration section loaded once into
 * a static field. The animation duration is resolved by name to a predefined duration on first use
 * and then cached. The button disable time is passed through unchanged.
 */
using System;

using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
	[PlatformConfigMetadata(PlatformElementType.Portal, typeof(IWebControlBehavioursConfig))]
	internal sealed class WebControlBehavioursConfigurationProvider : IWebControlBehavioursConfig, IApplicationConfiguration
	{
		private const string WEB_CONTROL_BEHAVIOURS_SECTION = "WebControlBehavioursConfig";
		private static readonly WebControlBehavioursConfigurationSection ApplicationInfoConfigurationSection = ConfigurationLoader.GetSection<WebControlBehavioursConfigurationSection>(WEB_CONTROL_BEHAVIOURS_SECTION, true);

		/// <summary>
		/// Cache shared by all instances; it stays null until the first call to
		/// GetAnimationDuration.
		/// </summary>
		private static int? _animationDuration;
		#region IWebControlBehavioursConfig Members

		public int AnimationDuration
		{
			get
			{
				return GetAnimationDuration();
			}
		}

		public int? ButtonsDisableTime
		{
			get
			{
				return ApplicationInfoConfigurationSection.ButtonsDisableTime;
			}
		}

		/// <summary>
		/// Parses the configured name case-insensitively, so "normal" matches Normal. A missing or
		/// unrecognised name falls back to the Normal duration. The result is cached, so parsing
		/// happens once per process.
		/// </summary>
		public static int GetAnimationDuration()
		{
			if (_animationDuration == null)
			{
				PredefinedAnimationDurations duration;
				_animationDuration = Enum.TryParse(ApplicationInfoConfigurationSection.AnimationDuration, true, out duration)
										 ? duration.GetDuration()
										 : PredefinedAnimationDurations.Normal.GetDuration();
			}

			return (int)_animationDuration;
		}
		#endregion
	}
}
