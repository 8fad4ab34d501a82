/*
 * Name, email and phone of a contact person, changeable only as a whole through Update, which
 * replaces all four values together.
 */
namespace Vip.DomainModel.Account
{
    public class ContactPerson
    {
        public virtual string FirstName { get; protected set; }
        public virtual string Surname { get; protected set; }
        public virtual string Email { get; protected set; }
        public virtual string PhoneNumber { get; protected set; }

        public void Update(string a_fistName, string a_surname, string a_email, string a_phoneNumber)
        {
            FirstName = a_fistName;
            Surname = a_surname;
            Email = a_email;
            PhoneNumber = a_phoneNumber;
        }

        public ContactPerson() { }
    }
}
