/*
 * Pairs a person's numeric Id with their PrimaryId. Both are set by the constructor, and their
 * setters are protected.
 */
namespace History.DomainModel
{
    public class PersonInfoDT
    {
        public int Id { get; protected set; }

        public string PrimaryId { get; protected set; }

        public PersonInfoDT(int a_id, string a_primaryID)
        {
            Id = a_id;
            PrimaryId = a_primaryID;
        }
    }
}
