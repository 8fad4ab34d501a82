/*
 * Flattens a HistoryItem into a data-contract object with six serialized members. Each member has
 * a protected setter, so only this constructor or a subclass fills it.
 */
namespace History.ServiceLayer.DataTransfer
{
	using System;
	using System.Runtime.Serialization;
	using DomainModel;


	[DataContract]
	public class HistoryItemDT
	{
		[DataMember]
		public int Id { get; protected set; }

		[DataMember]
		public int Creator { get; protected set; }

		[DataMember]
		public DateTime Created { get; protected set; }

		[DataMember]
		public string Changes { get; protected set; }

		[DataMember]
		public int ObjectId { get; protected set; }

		[DataMember]
		public string ObjectType { get; protected set; }

		public HistoryItemDT(HistoryItem a_template)
		{
			// A null template leaves every member at its default: zero ids, DateTime.MinValue and
			// null strings.
			if (a_template != null)
			{
				Id = a_template.Id;
				Creator = a_template.Creator;
				Created = a_template.Created;
				Changes = a_template.Changes;
				ObjectId = a_template.ObjectId;
				ObjectType = a_template.ObjectType;
			}
		}
	}
}
