namespace Attribute.ServiceLayer.Versions
{
    using Attribute.DomainModel;
    using Attribute.DomainModel.Versions;
    using History.ServiceLayer.Versions;

    /// <summary>
    /// Definiuje mapowanie dla atrybutów.
    /// </summary>
    public class AttributeMapper : BaseModuleMapper
    {
        /// <summary>
        /// Metoda inicjalizująca podstawowe mapowania dla danego modułu.
        /// </summary>
        protected override void InitializeMappings()
        {
            // Each domain type maps to its version type; adding a versioned attribute type needs a
            // pair here.
            this.m_mapper.Add(typeof(AttributeItem), typeof(AttributeItemVersion));
            this.m_mapper.Add(typeof(AttributeTemplate), typeof(AttributeTemplateVersion));
        }
    }
}
