namespace HierarchyToApplicationIntegration.DomainModel
{
	using System;

	/// <summary>
	/// Person item
	/// </summary>
	public class Person : HierarchyElement<Person>
	{
        public virtual string PrimaryId { get; protected set; }
        public virtual string FirstName { get; protected set; }
        public virtual string LastName { get; protected set; }

        public Person() { }
        /// <summary>
        /// The single name goes to LastName; FirstName and PrimaryId stay null.
        /// </summary>
        public Person(string a_name)
        {
            this.LastName = a_name;
        }

        /// <summary>
        /// Gets the display name of the class instance.
        /// </summary>
        public override string DisplayName
        {
            // Example: PrimaryId "7", FirstName "Ann", LastName "Lee" give "(7) Ann Lee"; nulls
            // show as empty text.
            get { return String.Format("({0}) {1} {2}", this.PrimaryId, this.FirstName, this.LastName); }
        }
    }
}
