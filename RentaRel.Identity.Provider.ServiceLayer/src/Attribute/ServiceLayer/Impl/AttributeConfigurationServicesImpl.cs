/*
 * Configures the attribute templates that belong to an object type: it adds, lists, updates,
 * hides, shows, reorders and removes them. Each public method demands the VIP_ATTR_EDT role. Reads
 * go through the configuration and template repositories and are mapped to DT objects. Changes run
 * inside a transaction on DataContext.Current(). On success a change raises
 * DomainEvents.ActionSuccess and commits; otherwise it leaves the using block without committing.
 * Two private helpers do the checking: one rejects empty names, the other rejects a name another
 * template of the same object type already uses. Each raises its own domain event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Permissions;
using Attribute.DomainModel;
using Attribute.DomainModel.Events;
using Attribute.DomainModel.IRepositories;
using Attribute.ServiceLayer.DataTransfer;
using Attribute.ServiceLayer.Interfaces;
using DataTableConverter;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Attribute.ServiceLayer.Impl {

	public class AttributeConfigurationServicesImpl : IAttributeConfigurationServices {

		private readonly IAttributeConfigurationRepository m_configurationRep;

		private readonly IAttributeTemplateRepository m_templateRep;

		public AttributeConfigurationServicesImpl(IAttributeConfigurationRepository a_configurationRepository, IAttributeTemplateRepository a_templateRepository) {
			m_configurationRep = a_configurationRepository;
			m_templateRep = a_templateRepository;
		}

		#region Public Methods

		/// <summary>
		/// Returns the new template as a DT, or null when the object type is missing, validation
		/// fails, or the factory yields no type. Only a missing object type raises Error;
		/// validation failures rely on the events the helpers raise.
		/// </summary>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public AttributeTemplateDT AddAttribute(Guid a_objectType, string a_name, string a_description, bool a_visible, bool a_required, Utils.AttributeTypeFactory.Type a_type, string a_typeName, string a_typeDescription, object a_maxValue, object a_minValue, string a_pattern) {
			using(var _Tran = DataContext.Current().ContinueTransaction()) {

				int _Total;
				// Only the object type id is given as a filter, so the first match is the object
				// type itself.
				var _AttributeObjectType = m_configurationRep.GetAttributesObjects(a_objectType, null, null, null, null, null, null, out _Total).FirstOrDefault();
				if(_AttributeObjectType != null) {

					if(ValidateAttribute(a_name, a_typeName)
					    && IsAttributeNameValid(a_objectType, null, a_name)) {
						AttributeType _AttributeType = Utils.AttributeTypeFactory.CreateAttributeType(a_type);
						if(_AttributeType != null) {
							// Range and pattern values are applied first, then the type's name and
							// description.
							_AttributeType.Update(a_minValue, a_maxValue, a_pattern);
							_AttributeType.Update(a_typeName, a_typeDescription);

							var _AttributeTemplate = new AttributeTemplate();
							if(a_visible) {
								_AttributeTemplate.Show();
							}
							if(a_required) {
								_AttributeTemplate.SetRequired();
							}
							_AttributeTemplate.UpdateName(a_name, a_description);

							// The new index is one above the highest existing index, not the item
							// count. With indexes 1, 2 and 5 the new index is 6; with no items it
							// is 1. Gaps left by removals are not filled.
							var _Index = (_AttributeObjectType.Items != null && _AttributeObjectType.Items.Count > 0) ?
											 _AttributeObjectType.Items.Max(o => o.Index) + 1
											: 1;
							_AttributeTemplate.UpdateIndex(_Index);
							_AttributeTemplate.UpdateType(_AttributeType);

							// The template is attached through its owning object type rather than
							// saved directly.
							_AttributeObjectType.AddAttribute(_AttributeTemplate);

							DomainEvents.ActionSuccess.Raise();
							_Tran.Commit();

							return new AttributeTemplateDT(_AttributeTemplate);
						}
					}

				} else {
					DomainEvents.Error.Raise();
				}
			}
			// Every path that does not return a DT ends here, and its transaction is disposed
			// without Commit having been called.
			return null;
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public IEnumerable<AttributeObjectTypeDT> GetAttributeObjects(Guid? a_objectType, string a_description, int a_start, int a_records, string a_order, bool? a_orderBy, out int a_total) {
			// a_total comes straight from the repository. ToList builds the DT list before the
			// method returns.
			var _AttributeObjects = m_configurationRep.GetAttributesObjects(a_objectType, null, a_description, a_start, a_records, a_order, a_orderBy, out a_total);
			return _AttributeObjects.Select(o => new AttributeObjectTypeDT(o)).ToList();
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public IEnumerable<AttributeTemplateDT> GetAttributes(Guid a_objectType, int? a_attributeId, int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_total) {
			// The name filter is null here; IsAttributeNameValid calls the same repository method
			// with a name.
			var _Attributes = m_templateRep.GetAttributes(a_objectType, a_attributeId, null, null, a_start, a_records, a_order, a_orderBy, out a_total);
			return _Attributes.Select(o => new AttributeTemplateDT(o)).ToList();
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public DataTable GetDataTableAttributes<T>(IEnumerable<T> a_attributeObjectTypeDts) {
			// Converts any element type through the DataTableConverter extension; it touches no
			// repository.
			return a_attributeObjectTypeDts.ConvertToDataTable();
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public void HideAttribute(int a_id) {
			// Uses BeginTransaction, while ShowAttribute, AddAttribute and UpdateAttribute use
			// ContinueTransaction.
			using(var _Tran = DataContext.Current().BeginTransaction()) {
				AttributeTemplate _Attribute = DataContext.Current().GetById<AttributeTemplate>(a_id);
				if(_Attribute != null) {
					_Attribute.Hide();
					DomainEvents.ActionSuccess.Raise();
					_Tran.Commit();
					return;
				}
				DomainEvents.Error.Raise();
			}
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public void RemoveAttribute(Guid a_objectType, int a_id) {
			using(var _Tran = DataContext.Current().BeginTransaction()) {
				int _Total;
				// The template id is passed as the second filter of the object type lookup. Both
				// the object type and the template must be found before anything changes.
				var _AttributeObjectType = m_configurationRep.GetAttributesObjects(a_objectType, a_id, null, null, null, null, null, out _Total).FirstOrDefault();
				var _Attribute = DataContext.Current().GetById<AttributeTemplate>(a_id);
				if(_AttributeObjectType != null
				    && _Attribute != null) {
					// The template is detached from the object type's collection before the entity
					// is deleted.
					_AttributeObjectType.RemoveAttribute(_Attribute);
					DataContext.Current().Delete(_Attribute);
					DomainEvents.ActionSuccess.Raise();
					_Tran.Commit();
					return;
				}
				DomainEvents.Error.Raise();
			}
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public void SetAttributeIndexOrder(Guid a_objectType, Dictionary<int, int> a_mappingTemplateIndex) {
			using(var _Tran = DataContext.Current().BeginTransaction()) {
				int _Total;
				var _AttributeObjectType = m_configurationRep.GetAttributesObjects(a_objectType, null, null, null, null, null, null, out _Total).FirstOrDefault();
				if(_AttributeObjectType != null) {
					// Templates whose Id is not a key keep their index, and keys matching no
					// template are ignored. New indexes are not checked for uniqueness: {7:1, 9:1}
					// gives both templates index 1.
					foreach(AttributeTemplate _Attribute in _AttributeObjectType.Items) {
						if(a_mappingTemplateIndex.ContainsKey(_Attribute.Id)) {
							_Attribute.UpdateIndex(a_mappingTemplateIndex[_Attribute.Id]);
						}
					}
					DomainEvents.ActionSuccess.Raise();
					_Tran.Commit();
					return;
				}
				DomainEvents.Error.Raise();
			}
		}

		/// <summary>
		/// Clears the required flag; it mirrors SetRequiredAttribute.
		/// </summary>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public void SetNotRequiredAttribute(int a_id) {
			using(var _Tran = DataContext.Current().BeginTransaction()) {
				var _Attribute = DataContext.Current().GetById<AttributeTemplate>(a_id);
				if(_Attribute != null) {
					_Attribute.SetNotRequired();
					DomainEvents.ActionSuccess.Raise();
					_Tran.Commit();
					return;
				}
				DomainEvents.Error.Raise();
			}
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public void SetRequiredAttribute(int a_id) {
			using(var _Tran = DataContext.Current().BeginTransaction()) {
				var _Attribute = DataContext.Current().GetById<AttributeTemplate>(a_id);
				if(_Attribute != null) {
					_Attribute.SetRequired();
					DomainEvents.ActionSuccess.Raise();
					_Tran.Commit();
					return;
				}
				DomainEvents.Error.Raise();
			}
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public void ShowAttribute(int a_id) {
			using(var _Tran = DataContext.Current().ContinueTransaction()) {
				AttributeTemplate _Attribute = DataContext.Current().GetById<AttributeTemplate>(a_id);
				if(_Attribute != null) {
					_Attribute.Show();
					DomainEvents.ActionSuccess.Raise();
					_Tran.Commit();
					return;
				}
				DomainEvents.Error.Raise();
			}
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		public void UpdateAttribute(int a_id, string a_name, string a_description, string a_typeName, string a_typeDescription, object a_maxValue, object a_minValue, string a_pattern) {
			// Error is raised only when the template id is not found. A validation failure returns
			// without committing and relies on the helpers' events.
			using(var _Tran = DataContext.Current().ContinueTransaction()) {
				var _Attribute = DataContext.Current().GetById<AttributeTemplate>(a_id);
				if(_Attribute != null) {

					// The uniqueness check uses the template's own object type and passes a_id, so
					// keeping the current name is allowed.
					if(ValidateAttribute(a_name, a_typeName)
					    && IsAttributeNameValid(_Attribute.ObjectType.ObjectType, a_id, a_name)) {

						_Attribute.UpdateName(a_name, a_description);
						// When the template has no type, only its name and description change.
						if(_Attribute.Type != null) {
							_Attribute.Type.Update(a_minValue, a_maxValue, a_pattern);
							_Attribute.Type.Update(a_typeName, a_typeDescription);
						}

						DomainEvents.ActionSuccess.Raise();
						_Tran.Commit();
						return;
					}

				} else {
					DomainEvents.Error.Raise();
				}
			}
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Both checks always run, so an empty name and an empty type name raise both events in one
		/// call.
		/// </summary>
		private static bool ValidateAttribute(string a_name, string a_typeName) {
			bool _Valid = true;
			if(string.IsNullOrEmpty(a_name)) {
				DomainEvents.AttributeNameEmpty.Raise();
				_Valid = false;
			}

			if(string.IsNullOrEmpty(a_typeName)) {
				DomainEvents.AttributeTypeNameEmpty.Raise();
				_Valid = false;
			}
			return _Valid;
		}

		/// <summary>
		/// Only the first template found with this name is considered. Example: renaming template 4
		/// to a name held by template 4 returns true. If template 6 holds the name,
		/// AttributeNameNotUnique is raised and the method returns false. When a_id is null, as in
		/// AddAttribute, any match fails.
		/// </summary>
		private bool IsAttributeNameValid(Guid a_objectType, int? a_id, string a_attributeName) {
			int _Total;
			var _Attribute = m_templateRep.GetAttributes(a_objectType, null, a_attributeName, null, null, null, null, null, out _Total).FirstOrDefault();
			if(_Attribute != null && a_id.HasValue && _Attribute.Id == a_id.Value) {
				return true;
			}
			if(_Attribute != null) {
				DomainEvents.AttributeNameNotUnique.Raise();
			}
			return (_Attribute == null);
		}

		#endregion Private Methods
	}
}
