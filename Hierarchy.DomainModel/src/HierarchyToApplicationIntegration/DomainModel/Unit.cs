namespace HierarchyToApplicationIntegration.DomainModel
{
	/// <summary>
	/// Unit item
	/// </summary>
	public class Unit : HierarchyElement<Unit>
	{
        public virtual string Name { get; protected set; }

        public Unit() { }

        public Unit(string a_name)
        {
            this.Name = a_name;
        }

        /// <summary>
        /// Gets the display name of the class instance.
        /// </summary>
        public override string DisplayName
        {
            // Shows only the name, with no id prefix, unlike the unit in the main model.
            get { return this.Name; }
        }
    }
}
