/*
 * Carries the id, name and published flag of a domain application out of the service layer as a
 * plain object, so callers get only these three values and not the domain entity.
 */
using System;

namespace Account.ServiceLayer
{
    /// <summary>
    /// DataTransfer representing application. DataTransfers have intentionally set-only properties, 
    /// because during passing them to services transfer architecture serializes whole object state and sends it to 
    /// client. This can (note: will) cause a lot a problems, when we are passing a lot of records with
    /// a great amount of independent object history. DataTransfers are solution here.
    /// </summary>
    public class ApplicationDT
    {
        /// <summary>
        /// Copies the three values once, at construction; later changes to the entity are not
        /// reflected here, and a null argument throws immediately.
        /// </summary>
        public ApplicationDT(Vip.DomainModel.Application.Application a_application)
        {
            Id = a_application.Id;
            Name = a_application.Name;
            Published = a_application.Published;
        }
        public int Id { get; set; }
        public String Name { get; set; }
        public bool Published { get; set; }
    }
}
