/*
 * Supplies form settings for the Web element: fixed handler URLs, an animation duration delegated
 * to the web behaviours provider, and a map from control definition types to the ASP.NET control
 * types that render them. The map comes from exports listed by the composition container and is
 * built only when first read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Web.UI;
using RentaRel.BusinessPlatform.Forms;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.Configuration;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.Configuration;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(IFormsConfiguration), typeof(IFormsWebConfiguration))]
    internal sealed class FormsWebConfigurationProvider : FormsConfigurationProvider, IFormsWebConfiguration
    {
        #region IFormsWebConfiguration

        /// <summary>
        /// With the default Lazy&lt;T&gt; mode the map is built once, on first read, and concurrent
        /// first readers wait for that single build.
        /// </summary>
        private readonly Lazy<Dictionary<Type, Type>> m_controlDefinitionMappings = new Lazy<Dictionary<Type, Type>>(GetControlDefinitionMappings);

        public override Dictionary<Type, Type> ControlDefinitionMappings
        {
            get
            {
                return m_controlDefinitionMappings.Value;
            }
        }

        private const string PREVIEV_HANDLER_URL = "/BinaryDataPreview/";

        private const string DOWNLOAD_HANDLER_URL = "Download.ashx";

        public string DownloadPageUrl
        {
            get
            {
                return DOWNLOAD_HANDLER_URL;
            }
        }

        public string PreviewHandlerUrl
        {
            get
            {
                return PREVIEV_HANDLER_URL;
            }
        }

        public int AnimationDuration
        {
            get
            {
                return WebControlBehavioursConfigurationProvider.GetAnimationDuration();
            }
        }
        #endregion

        #region Metody

        /// <summary>
        /// Keeps only exported IBaseControl types that derive from System.Web.UI.Control and carry
        /// metadata with a non-null DefinitionType, keyed by that DefinitionType. For example,
        /// control type C whose metadata names definition type D yields the entry D → C. Two
        /// exports with the same DefinitionType make ToDictionary throw.
        /// </summary>
        private static Dictionary<Type, Type> GetControlDefinitionMappings()
        {
            return RentaRel.Framework.ObjectBuilder.GetInstance<CompositionContainer>().
            GetExportTypes<IBaseControl, IControlDefinitionMetadata>().
            Where(t => typeof(Control).IsAssignableFrom(t.Item1) && t.Item2 != null && t.Item2.DefinitionType != null).
            ToDictionary(t => t.Item2.DefinitionType, t => t.Item1);
        }

        #endregion
    }
}
