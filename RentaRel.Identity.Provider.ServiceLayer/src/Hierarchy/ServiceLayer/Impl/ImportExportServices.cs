/*
 * Writes unit data (unit types, units, unit hierarchies, unit relations) and person data (persons,
 * person hierarchies, person relations) to a text file with one comma-separated record per line,
 * and reads such files back into the database. Import reads every line first, picks the record
 * kind from the number of comma-separated fields, then validates and parses it into a list per
 * kind. It then stores the kinds in a fixed order, because later kinds refer to earlier ones by
 * their file ids (OldID). The OldID-to-database-id dictionaries and the skipped-person list are
 * instance fields filled during import and only created in the constructor, so an instance reused
 * for several imports keeps earlier mappings.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Hierarchy.DomainModel;
using Hierarchy.ImportExportStructures;
using Hierarchy.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Log;
using RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources;

namespace Hierarchy.ServiceLayer.Impl {
	public class ImportExportServices : IImportExportServices {

		#region Private Variables

		/// <summary>
		/// Maps a unit type's OldID from the file to its database id, which is a Guid; the other
		/// dictionaries hold int ids.
		/// </summary>
		private Dictionary<object, object> m_unitTypeDictionary;
		/// <summary>
		/// Maps a unit's OldID to its database int id; unit creation and relation import read it
		/// through FindUnitEntryForOldID and IsUnitRelationInDB.
		/// </summary>
		private Dictionary<object, object> m_unitDictionary;
		/// <summary>
		/// Maps a unit hierarchy's OldID to its database id; unit relations find their hierarchy
		/// here by HierarchyID.
		/// </summary>
		private Dictionary<object, object> m_unitHierarchiesDictionary;
		/// <summary>
		/// Maps a person's OldID to the id of the matching existing person; persons not found in
		/// the database never get an entry.
		/// </summary>
		private Dictionary<object, object> m_personDictionary;
		private Dictionary<object, object> m_personHierarchiesDictionary;

		#endregion

		#region Services

		/// <summary>
		/// Each service property asks ObjectBuilder on every access; this class keeps no reference
		/// of its own.
		/// </summary>
		private static IUnitTypeServices UnitTypeService {
			get { return ObjectBuilder.GetInstance<IUnitTypeServices>(); }
		}

		private static IUnitServices UnitService {
			get { return ObjectBuilder.GetInstance<IUnitServices>(); }
		}

		private static IHierarchyServices<Unit> UnitHierarchyService {
			get { return ObjectBuilder.GetInstance<IHierarchyServices<Unit>>(); }
		}

		private static IUnitRelationServices UnitRelationService {
			get { return ObjectBuilder.GetInstance<IUnitRelationServices>(); }
		}

		private static IPersonRelationServices PersonRelationService {
			get { return ObjectBuilder.GetInstance<IPersonRelationServices>(); }
		}

		private static IPersonServices PersonService {
			get { return ObjectBuilder.GetInstance<IPersonServices>(); }
		}

		private static IHierarchyServices<Person> PersonHierarchyService {
			get { return ObjectBuilder.GetInstance<IHierarchyServices<Person>>(); }
		}

		#endregion

		#region Disc Hadler

		/// <summary>
		/// GetUnitMode chooses the value from the field count of a line; Indeterminate covers every
		/// other count.
		/// </summary>
		private enum UnitMode {
			UnitType,       //5 elementów w stringu oddzielonych przecinkiem
			Unit,           //14 elements
			UnitHierarchy,  //4 elementy
			UnitRelation,   //3 elements
			Indeterminate   //nie znane co wejdzie
		}
		/// <summary>
		/// Chosen by GetPersonMode; hierarchy and relation lines have the same field counts (4 and
		/// 3) as in the unit file.
		/// </summary>
		private enum PersonalMode {
			Person,             //6 elementów
			PersonRelation,     //3 elementy
			PersonHierarchy,    //4 elementy
			Indeterminate       //nie znane
		}

		/// <summary>
		/// Set again by GetUnitMode for each line before the switch reads it, so the starting value
		/// never decides how a line is parsed.
		/// </summary>
		private UnitMode m_unitMode = UnitMode.Indeterminate;
		private PersonalMode m_personalMode = PersonalMode.Indeterminate;

		#endregion

		#region
		/// <summary>
		/// OldIDs of persons from the file for whom no database match was found;
		/// RestrictPersonRelations reads it to drop their relations, and it is never emptied
		/// between imports.
		/// </summary>
		private ArrayList m_arlSkippedPersons = new ArrayList();
		#endregion

		public ImportExportServices() {

			m_unitMode = UnitMode.UnitType;
			m_personalMode = PersonalMode.Person;

			m_unitTypeDictionary = new Dictionary<object, object>();
			m_unitDictionary = new Dictionary<object, object>();
			m_unitHierarchiesDictionary = new Dictionary<object, object>();
			m_personDictionary = new Dictionary<object, object>();
			m_personHierarchiesDictionary = new Dictionary<object, object>();

			m_arlSkippedPersons = new ArrayList();

		}

		#region IImportExportServices Members

		#region Preventive Requstes

		/// <summary>
		/// Looks up existing unit types by name and symbol only; the other filters are null and the
		/// count is discarded.
		/// </summary>
		public IEnumerable<UnitTypeDT> IsUnitTypeInDB(ImportExportUnitType a_ieutUnitType) {

			int nCount;

			return UnitTypeService.GetUnitTypesByParameters(a_ieutUnitType.Name, a_ieutUnitType.Symbol, null, null, null, null, null, out nCount);

		}

		/// <summary>
		/// Matches hierarchies by name alone; the flag chooses between the unit and the person
		/// hierarchy service.
		/// </summary>
		public IEnumerable<HierarchyDT> IsHierarchyInDB(ImportExportHierarchy a_ieuHierarchy, bool a_bUnitHierarchy) {
			int nCount = 0;
			if (a_bUnitHierarchy) {
				return UnitHierarchyService.GetHierarchiesByParameters(
					a_ieuHierarchy.Name, null, null, null, null, null, null, out nCount);
			} else {
				return PersonHierarchyService.GetHierarchiesByParameters(
					a_ieuHierarchy.Name, null, null, null, null, null, null, out nCount);
			}
		}

		/// <summary>
		/// An existing unit matches on name, both idents and the unique id; the unique id takes
		/// part only in this lookup and is not passed when a unit is created.
		/// </summary>
		public IEnumerable<UnitDT> IsUnitInDB(ImportExportUnit a_ieuUnit) {
			int nCount;
			return UnitService.GetUnitsByParameters(
				null, a_ieuUnit.Name, a_ieuUnit.Ident, a_ieuUnit.SecondIdent, a_ieuUnit.UniqueID, null, null,
				null, null, null, null, null, null, null, null, null, null, null, out nCount);

		}

		/// <summary>
		/// An existing person matches on first name, last name and primary id.
		/// </summary>
		public IEnumerable<PersonDT> IsAccountInDB(ImportExportPerson a_dtPerson) {
			int nCount;
			return PersonService.GetPersonByParameters(a_dtPerson.FirstName, a_dtPerson.LastName,
				a_dtPerson.PrimaryId, null, null, null, null, null, null, out nCount);
		}

		/// <summary>
		/// A master OldID of 0 marks a relation without a master, so the query gets null for it.
		/// The hierarchy and unit dictionaries must already hold every id used here, since the
		/// Dictionary indexer throws KeyNotFoundException for a missing key.
		/// </summary>
		public UnitRelationDT IsUnitRelationInDB(ImportExportUnitRelation a_ieurUnitRelation) {
			if (a_ieurUnitRelation.Master.OldID == 0) {
				return UnitRelationService.GetUnitRelationByParameters((int)m_unitHierarchiesDictionary[a_ieurUnitRelation.HierarchyID], null,
					(int)m_unitDictionary[a_ieurUnitRelation.Slave.OldID]);
			}
			return UnitRelationService.GetUnitRelationByParameters((int)m_unitHierarchiesDictionary[a_ieurUnitRelation.HierarchyID],
				(int)m_unitDictionary[a_ieurUnitRelation.Master.OldID], (int)m_unitDictionary[a_ieurUnitRelation.Slave.OldID]);
		}

		/// <summary>
		/// Same lookup as for unit relations, with the person dictionaries; any non-null result
		/// counts as already present. A relation whose person has no dictionary entry makes the
		/// indexer throw.
		/// </summary>
		public bool IsPersonRelationInDB(ImportExportPersonRelation a_ieprPersonalRelation) {
			Relation<Person> relation;
			if (a_ieprPersonalRelation.Master.OldID == 0) {
				relation = PersonRelationService.GetPersonRelationByParameters((int)m_personHierarchiesDictionary[a_ieprPersonalRelation.HierarchyID], null, (int)m_personDictionary[a_ieprPersonalRelation.Slave.OldID]);
			} else {
				relation = PersonRelationService.GetPersonRelationByParameters((int)m_personHierarchiesDictionary[a_ieprPersonalRelation.HierarchyID], (int)m_personDictionary[a_ieprPersonalRelation.Master.OldID], (int)m_personDictionary[a_ieprPersonalRelation.Slave.OldID]);
			}
			if (relation != null) {
				return true;
			}
			return false;
		}
		#endregion

		#region Export

		/// <summary>
		/// These export getters pass the service's result and count straight through; the zero
		/// assigned first is always overwritten by the call.
		/// </summary>
		public IEnumerable<UnitType> GetUnitTypes(out int a_nCount) {
			a_nCount = 0;
			return UnitTypeService.GetAllUnitTypes(out a_nCount);
		}

		public IEnumerable<Unit> GetUnits(out int a_nCount) {
			a_nCount = 0;
			return UnitService.GetAllUnits(out a_nCount);
		}

		public IEnumerable<Person> GetPersons(out int a_nCount) {
			a_nCount = 0;
			return PersonService.GetAllPersons(out a_nCount);
		}

		public IEnumerable<UnitRelation> GetUnitRelations(out int a_nCount) {
			a_nCount = 0;
			return UnitRelationService.GetAllUnitRelations(out a_nCount);
		}

		public IEnumerable<HierarchyDT> GetUnitHierarchies(out int a_nCount) {
			a_nCount = 0;
			return UnitHierarchyService.GetAllHierarchies(out a_nCount);
		}

		public IEnumerable<HierarchyDT> GetPersonalHierarchies(out int a_nCount) {
			a_nCount = 0;
			return PersonHierarchyService.GetAllHierarchies(out a_nCount);
		}

		public IEnumerable<Relation<Person>> GetPersonRelations(out int a_nCount) {
			a_nCount = 0;
			return PersonRelationService.GetAllPersonRelations(out a_nCount);
		}

		#endregion

		#region Disc Exporter

		/// <summary>
		/// Writes unit types, units, unit hierarchies and unit relations, each record as one line
		/// produced by WriteEntityData. An empty collection is only logged at trace level and
		/// contributes no lines, so export still succeeds.
		/// </summary>
		public bool ExportUnits(string a_strPath, out string a_strMessage) {

			if (string.IsNullOrEmpty(a_strPath)) {
				a_strMessage = PolishResources.NoFilePath;
				return false;
			}

			try {

				a_strMessage = string.Empty;

				IEnumerable<UnitType> ietGetUnitTypes = GetUnitTypes(out int nCount);
				if (ietGetUnitTypes == null || ietGetUnitTypes.Count() == 0) {
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.NoUnitTypesToExport, null);
				}

				IEnumerable<Unit> ieuGetUnits = GetUnits(out int nCount1);
				if (ieuGetUnits == null || ieuGetUnits.Count() == 0) {
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.NoUnitsToExport, null);
				}

				IEnumerable<HierarchyDT> iehGetUnitHierarchies = GetUnitHierarchies(out int nCount2);
				if (iehGetUnitHierarchies == null || iehGetUnitHierarchies.Count() == 0) {
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.NoUnitHierarchiesToExport, null);
				}

				IEnumerable<UnitRelation> iegGetUnitRelations = GetUnitRelations(out int nCount3);
				if (iegGetUnitRelations == null || iegGetUnitRelations.Count() == 0) {
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.NoUnitRelationToExport, null);
				}

				StringBuilder sbStringBuilder = new StringBuilder();

				ImportExportUnitType ieutUnitType = new ImportExportUnitType();
				foreach (UnitType utUnitType in ietGetUnitTypes) {
					ieutUnitType = new ImportExportUnitType(utUnitType);
					sbStringBuilder.AppendLine(ieutUnitType.WriteEntityData());
				}
				ieutUnitType = null;

				ImportExportUnit ieuUnit = new ImportExportUnit();
				foreach (Unit uUnit in ieuGetUnits) {
					ieuUnit = new ImportExportUnit(uUnit);
					sbStringBuilder.AppendLine(ieuUnit.WriteEntityData());
				}
				ieuUnit = null;

				var ieuHierarchy = new ImportExportHierarchy();
				foreach (HierarchyDT hHierarchy in iehGetUnitHierarchies) {
					// Only name, published and activated flags and the id are written, and the id
					// becomes the hierarchy's OldID on import.
					ieuHierarchy = new ImportExportHierarchy(hHierarchy.Name, hHierarchy.Published, hHierarchy.Activated, hHierarchy.Id);
					sbStringBuilder.AppendLine(ieuHierarchy.WriteEntityData());
				}
				ieuHierarchy = null;

				var ieurUnitRelation = new ImportExportUnitRelation();
				foreach (UnitRelation urUnitRelation in iegGetUnitRelations) {
					ieurUnitRelation = new ImportExportUnitRelation(urUnitRelation);
					sbStringBuilder.AppendLine(ieurUnitRelation.WriteEntityData());
				}
				ieurUnitRelation = null;

				// This StreamWriter constructor replaces any existing file at the path.
				using (StreamWriter sw = new StreamWriter(a_strPath)) {
					sw.Write(sbStringBuilder.ToString());
				}

				return true;

			}
			catch (System.Exception) {

				// The exception is rethrown, so a failure reaches the caller as an exception
				// rather than as a false return.
				a_strMessage = PolishResources.ErrorDuringExport;
				throw;
			}
		}

		/// <summary>
		/// Returns false only for an empty path or a missing file; lines that fail validation or
		/// have an unknown field count are logged and skipped, and the method still returns true.
		/// </summary>
		public bool ImportUnits(string a_strPath, out string a_strMessage) {

			a_strMessage = string.Empty;

			if (string.IsNullOrEmpty(a_strPath)) {
				a_strMessage = PolishResources.FilePathIsEmpty;
				return false;
			}

			if (File.Exists(a_strPath)) {

				List<ImportExportUnitType> lIeutUnitTypes = new List<ImportExportUnitType>();
				List<ImportExportUnit> lIeuUnits = new List<ImportExportUnit>();
				List<ImportExportUnitRelation> lIeurUnitRelation = new List<ImportExportUnitRelation>();
				List<ImportExportHierarchy> lIeuHierarchy = new List<ImportExportHierarchy>();
				string strTempString = string.Empty;

				using (StreamReader sr = new StreamReader(a_strPath, Encoding.UTF8)) {

					// Peek returns -1 at end of stream, so every line, blank ones included, is
					// read.
					while (sr.Peek() >= 0) {

						strTempString = sr.ReadLine();
						strTempString = ImportExportBase.RemoveEscapeCharacters(strTempString);
						// The field count is taken after RemoveEscapeCharacters; any comma left
						// inside a value changes the count and so the record kind. A blank line
						// splits into one element and is logged as indeterminate.
						var strTempArray = strTempString.Split(',');
						// Example: "a,b,c,d,e" splits into 5 parts and becomes a unit type, a
						// 14-part line a unit, 4 parts a hierarchy and 3 parts a relation. Because
						// records are only collected here, their order in the file does not
						// matter.
						GetUnitMode(strTempArray.Count());

						switch (m_unitMode) {
							case UnitMode.UnitType:
								if (ImportExportUnitType.ValidateEntityData(strTempArray)) {
									lIeutUnitTypes.Add(ImportExportUnitType.ReadEntityData(strTempArray));
								} else {
									Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnableToValidateUnitTypeData, null);
								}

								break;
							case UnitMode.Unit:
								if (ImportExportUnit.ValidateEntityData(strTempArray)) {
									lIeuUnits.Add(ImportExportUnit.ReadEntityData(strTempArray));
								} else {
									Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnableToValidateUnitData, null);
								}
								break;
							case UnitMode.UnitHierarchy:
								if (ImportExportHierarchy.ValidateEntityData(strTempArray)) {
									lIeuHierarchy.Add(ImportExportHierarchy.ReadEntityData(strTempArray));
								} else {
									Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnableToValidateUnitHierarchyData, null);
								}
								break;
							case UnitMode.UnitRelation:
								if (ImportExportUnitRelation.ValidateEntityData(strTempArray)) {
									lIeurUnitRelation.Add(ImportExportUnitRelation.ReadEntityData(strTempArray));
								} else {
									Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnableToValidateUnitRelation, null);
								}
								break;
							case UnitMode.Indeterminate:
								Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, string.Format(PolishResources.IndeterminateUnit, strTempString), null);
								break;
							default:
								break;
						}

					}

				}

				#region Export UnitType

				// Unit types go first because each unit's type is resolved through the unit type
				// dictionary.
				foreach (ImportExportUnitType ieutUnitType in lIeutUnitTypes) {
					var lUnitTypes = IsUnitTypeInDB(ieutUnitType);

					// When no match exists the type is created; otherwise the first match's id is
					// reused, so several matches are resolved by list order.
					if (lUnitTypes == null || lUnitTypes.Count() == 0) {
						var ieutUnitTypeDT = UnitTypeService.CreateNewUnitType(ieutUnitType.Name, ieutUnitType.Symbol, ieutUnitType.Description);
						AddEntryToUnitTypeDictionary(ieutUnitType, ieutUnitTypeDT.Id);
						continue;
					}
					AddEntryToUnitTypeDictionary(ieutUnitType, lUnitTypes.ToList()[0].Id);
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnitTypeAlreadyInLocalDB, null);
				}

				#endregion
				#region Export Units

				foreach (ImportExportUnit ieuUnit in lIeuUnits) {

					var lUnits = IsUnitInDB(ieuUnit);

					if (lUnits == null || lUnits.Count() == 0) {
						// FindUnitTypeEntryForOldID throws if the unit's type OldID was not a
						// valid unit type line in the same file.
						var ieuUnitDT = UnitService.CreateNewUnit(ieuUnit.Name, ieuUnit.Description, ieuUnit.Ident, ieuUnit.SecondIdent,
							ieuUnit.City, ieuUnit.Street, ieuUnit.StreetNo, ieuUnit.ZipCode, FindUnitTypeEntryForOldID(ieuUnit.UnitType));
						AddEntryToUnitDictionary(ieuUnit, ieuUnitDT.Id);
						continue;
					}
					AddEntryToUnitDictionary(ieuUnit, lUnits.ToList()[0].Id);
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnitAlreadyInLocalDB, null);
				}

				#endregion
				#region Export Hierarchy

				// Hierarchies are matched or created by name, so two hierarchies with the same
				// name in the file end up on one database hierarchy.
				foreach (ImportExportHierarchy ieuHierarchy in lIeuHierarchy) {
					var lHierarcy = IsHierarchyInDB(ieuHierarchy, true);

					if (lHierarcy == null || lHierarcy.Count() == 0) {
						var ieuHierarchyDT = UnitHierarchyService.CreateNewHierarchy(ieuHierarchy.Name);
						AddEntryHierarchyDictionary(ieuHierarchy, ieuHierarchyDT.Id, m_unitHierarchiesDictionary);
						continue;
					}
					AddEntryHierarchyDictionary(ieuHierarchy, lHierarcy.ToList()[0].Id, m_unitHierarchiesDictionary);
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnitHierarchyAlreadyInLocalDB, null);
				}

				#endregion
				#region Export UnitRelation

				// Relations come last because they need both the hierarchy and the unit
				// dictionaries. Example: a line with hierarchy 7, master 12 and slave 15, where 7
				// maps to 3, 12 to 40 and 15 to 41, adds unit 41 under unit 40 in hierarchy 3.
				foreach (ImportExportUnitRelation ieurUnitRelation in lIeurUnitRelation) {

					if (IsUnitRelationInDB(ieurUnitRelation) == null) {

						// Master OldID 0 means the slave is added with a null master; any other
						// value is looked up and passed as the master.
						if (ieurUnitRelation.Master.OldID != 0) {
							UnitHierarchyService.AddNewItemToHierarchy(
								FindHierarchyEntryForOldID(ieurUnitRelation.HierarchyID, m_unitHierarchiesDictionary).Value,
								               FindUnitEntryForOldID(ieurUnitRelation.Master),
								               FindUnitEntryForOldID(ieurUnitRelation.Slave).Value);
							continue;
						} else {
							UnitHierarchyService.AddNewItemToHierarchy(
								FindHierarchyEntryForOldID(ieurUnitRelation.HierarchyID, m_unitHierarchiesDictionary).Value,
											   null,
											   FindUnitEntryForOldID(ieurUnitRelation.Slave).Value);
							continue;
						}
					}

					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnitRelationAlreadyInLocalDB, null);
				}

				#endregion

				return true;
			}
			a_strMessage = PolishResources.UnableToFindFile;
			return false;
		}


		public bool ExportPersonalHierarchies(string a_strPath, out string a_strMessage) {

			if (string.IsNullOrEmpty(a_strPath)) {
				a_strMessage = PolishResources.NoFilePath;
				return false;
			}

			try {

				a_strMessage = string.Empty;

				IEnumerable<Person> iepGetPersons = GetPersons(out int nCount);
				if (iepGetPersons == null || iepGetPersons.Count() == 0) {
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.NoPersonsToExport, null);
				}

				IEnumerable<HierarchyDT> iehGetPersonalHierarchies = GetPersonalHierarchies(out int nCount1);
				if (iehGetPersonalHierarchies == null || iehGetPersonalHierarchies.Count() == 0) {
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.NoPersonHierarchyToExport, null);
				}

				IEnumerable<Relation<Person>> ierGetPersonRelations = GetPersonRelations(out int nCount2);
				if (ierGetPersonRelations == null || ierGetPersonRelations.Count() == 0) {
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.NoPersonRelationToExport, null);
				}

				StringBuilder sbStringBuilder = new StringBuilder();

				ImportExportPerson iepPerson = new ImportExportPerson();
				foreach (Person pPerson in iepGetPersons) {
					iepPerson = new ImportExportPerson(pPerson);
					sbStringBuilder.AppendLine(iepPerson.WriteEntityData());
				}
				iepPerson = null;


				var ieuHierarchy = new ImportExportHierarchy();
				foreach (HierarchyDT hHierarchy in iehGetPersonalHierarchies) {
					ieuHierarchy = new ImportExportHierarchy(hHierarchy.Name, hHierarchy.Published, hHierarchy.Activated, hHierarchy.Id);
					sbStringBuilder.AppendLine(ieuHierarchy.WriteEntityData());
				}
				ieuHierarchy = null;

				var ieurUnitRelation = new ImportExportPersonRelation();
				foreach (Relation<Person> urPersonRelation in ierGetPersonRelations) {
					ieurUnitRelation = new ImportExportPersonRelation(urPersonRelation);
					sbStringBuilder.AppendLine(ieurUnitRelation.WriteEntityData());
				}
				ieurUnitRelation = null;

				using (StreamWriter sw = new StreamWriter(a_strPath)) {
					sw.Write(sbStringBuilder.ToString());
				}

				return true;

			}
			catch (System.Exception) {

				a_strMessage = PolishResources.ErrorDuringExport;
				throw;
			}
		}

		/// <summary>
		/// Persons are never created here: only persons that already match in the database are
		/// mapped, the others are remembered as skipped, and everything that depends on them is
		/// filtered out before hierarchies and relations are written.
		/// </summary>
		public bool ImportPersonalHierarchies(string a_strPath, out string a_strMessage) {

			a_strMessage = string.Empty;

			if (string.IsNullOrEmpty(a_strPath)) {
				a_strMessage = PolishResources.FilePathIsEmpty;
				return false;
			}

			if (File.Exists(a_strPath)) {

				List<ImportExportPerson> lIeuPerson = new List<ImportExportPerson>();
				List<ImportExportHierarchy> lIeuHierarchy = new List<ImportExportHierarchy>();
				List<ImportExportPersonRelation> lIeurPersonRelation = new List<ImportExportPersonRelation>();
				string strTempString = string.Empty;

				using (StreamReader sr = new StreamReader(a_strPath, Encoding.UTF8)) {

					while (sr.Peek() >= 0) {

						strTempString = sr.ReadLine();
						strTempString = ImportExportBase.RemoveEscapeCharacters(strTempString);
						var strTempArray = strTempString.Split(',');
						// Example: a 6-part line is a person, 4 parts a hierarchy and 3 parts a
						// relation; the 5- and 14-part unit records are indeterminate in this
						// file.
						GetPersonMode(strTempArray.Count());

						switch (m_personalMode) {
							case PersonalMode.Person:
								if (ImportExportPerson.ValidateEntityData(strTempArray)) {
									lIeuPerson.Add(ImportExportPerson.ReadEntityData(strTempArray));
								} else {
									Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnableToValidatePersonData, null);
								}

								break;
							case PersonalMode.PersonHierarchy:
								if (ImportExportHierarchy.ValidateEntityData(strTempArray)) {
									lIeuHierarchy.Add(ImportExportHierarchy.ReadEntityData(strTempArray));
								} else {
									Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnableToValidatePersonHierarchyData, null);
								}
								break;
							case PersonalMode.PersonRelation:
								if (ImportExportPersonRelation.ValidateEntityData(strTempArray)) {
									lIeurPersonRelation.Add(ImportExportPersonRelation.ReadEntityData(strTempArray));
								} else {
									Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.UnableToValidatePersonalRelation, null);
								}
								break;
							case PersonalMode.Indeterminate:
								Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, string.Format(PolishResources.IndeterminatePerson, strTempString), null);
								break;
							default:
								break;
						}

					}

				}

				#region EXPORT PERSON

				foreach (ImportExportPerson iepPerson in lIeuPerson) {

					var lPersons = IsAccountInDB(iepPerson);

					// A person without a match is logged and its OldID added to the skipped list,
					// and no dictionary entry is made for it.
					if (lPersons == null || lPersons.Count() == 0) {
						Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.PersonNotFoundInLocalDatabaseStop, null);
						m_arlSkippedPersons.Add(iepPerson.OldID);
						continue;
					}
					AddEntryToPersonDictionary(iepPerson, lPersons.ToList()[0].Id);
				}

				#endregion
				#region EXPORT PERSON RELATION OPTIMIZER

				// This order is required: relations are filtered by the skipped list that the
				// person loop has just filled, and hierarchies are filtered by the relations that
				// remain.
				lIeurPersonRelation = RestrictPersonRelations(lIeurPersonRelation);
				lIeuHierarchy = RestrictPersonHierarchies(lIeurPersonRelation, lIeuHierarchy);

				#endregion
				#region EXPORT PERSON HIERARCHY

				// Only hierarchies used by at least one remaining relation get here, so a
				// hierarchy whose relations all involve skipped persons is not created.
				foreach (ImportExportHierarchy ieuHierarchy in lIeuHierarchy) {
					var lHierarcy = IsHierarchyInDB(ieuHierarchy, false);

					if (lHierarcy == null || lHierarcy.Count() == 0) {
						var ieuHierarchyDT = PersonHierarchyService.CreateNewHierarchy(ieuHierarchy.Name);
						AddEntryHierarchyDictionary(ieuHierarchy, ieuHierarchyDT.Id, m_personHierarchiesDictionary);
						continue;
					}
					AddEntryHierarchyDictionary(ieuHierarchy, lHierarcy.ToList()[0].Id, m_personHierarchiesDictionary);
					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.PersonHierarchyAlreadyInLocalDB, null);
				}
				#endregion
				#region EXPORT PERSON RELATION

				// Every person named by a remaining relation must have a dictionary entry, or the
				// lookup throws KeyNotFoundException; a person missing from the file entirely is
				// not on the skipped list.
				foreach (ImportExportPersonRelation ieurPersonalRelation in lIeurPersonRelation) {

					if (IsPersonRelationInDB(ieurPersonalRelation) == false) {
						// As with units, master OldID 0 adds the slave with a null master.
						if (ieurPersonalRelation.Master.OldID == 0) {
							PersonHierarchyService.AddNewItemToHierarchy(
										FindHierarchyEntryForOldID(ieurPersonalRelation.HierarchyID, m_personHierarchiesDictionary).Value,
										null,
										FindPersonEntryForOldID(ieurPersonalRelation.Slave).Value);
							continue;
						} else {
							PersonHierarchyService.AddNewItemToHierarchy(
								FindHierarchyEntryForOldID(ieurPersonalRelation.HierarchyID, m_personHierarchiesDictionary).Value,
											   FindPersonEntryForOldID(ieurPersonalRelation.Master),
											   FindPersonEntryForOldID(ieurPersonalRelation.Slave).Value);
							continue;
						}
					}

					Logger.Current.Log("Hierarchy.ServiceLayer.Impl", LogLevel.Trace, PolishResources.PersonRelationAlreadyInLocalDB, null);
				}

				#endregion

				return true;
			}

			a_strMessage = PolishResources.UnableToFindFile;
			return false;
		}

		#endregion

		#endregion

		#region Restrictions

		/// <summary>
		/// Keeps, in their original order, the hierarchies whose OldID is the HierarchyID of some
		/// relation. Example: relations in hierarchies 2, 2 and 5 and hierarchies 2, 3 and 5 give
		/// back hierarchies 2 and 5.
		/// </summary>
		private static List<ImportExportHierarchy> RestrictPersonHierarchies(List<ImportExportPersonRelation> a_personRelations,
														List<ImportExportHierarchy> a_personHierarchies) {

			List<ImportExportHierarchy> ieuListOfPersonHierarchies = new List<ImportExportHierarchy>();

			// An ArrayList of boxed ids, so Contains compares by value through Equals with a
			// linear scan per hierarchy.
			ArrayList lTempArrayList = new ArrayList();
			foreach (ImportExportPersonRelation ieurPersonRelation in a_personRelations) {
				lTempArrayList.Add(ieurPersonRelation.HierarchyID);
			}

			foreach (ImportExportHierarchy ieuUnitRelation in a_personHierarchies) {
				if (lTempArrayList.Contains(ieuUnitRelation.OldID)) {
					ieuListOfPersonHierarchies.Add(ieuUnitRelation);
				}
			}


			return ieuListOfPersonHierarchies;
		}

		/// <summary>
		/// Drops every relation whose master or slave OldID is on the skipped list. Example: with
		/// person 8 skipped, relations 1→8 and 1→9 leave only 1→9.
		/// </summary>
		private List<ImportExportPersonRelation> RestrictPersonRelations(List<ImportExportPersonRelation> personRelations) {

			// The loop walks the original list and removes from this copy, so the collection being
			// enumerated is never changed.
			List<ImportExportPersonRelation> a_lRestrictedPersonRelation = new List<ImportExportPersonRelation>(personRelations);

			foreach (ImportExportPersonRelation ieurPersonRelation in personRelations) {

				if (m_arlSkippedPersons.Contains(ieurPersonRelation.Master.OldID) ||
					m_arlSkippedPersons.Contains(ieurPersonRelation.Slave.OldID)) {
					a_lRestrictedPersonRelation.Remove(ieurPersonRelation);
				}
			}

			return a_lRestrictedPersonRelation;
		}

		#endregion

		#region Imports

		/// <summary>
		/// Only the first mapping for an OldID is kept; a later record with the same OldID keeps
		/// its NewID unset and uses the earlier mapping.
		/// </summary>
		private void AddEntryToUnitTypeDictionary(ImportExportUnitType a_unitType, System.Guid a_id) {
			if (!m_unitTypeDictionary.ContainsKey(a_unitType.OldID)) {
				m_unitTypeDictionary.Add(a_unitType.OldID, a_id);
				a_unitType.NewID = a_id;
				return;
			}
		}

		/// <summary>
		/// The dictionary holds a boxed Guid, which the cast turns into a Guid?; an OldID without
		/// an entry throws KeyNotFoundException rather than giving null.
		/// </summary>
		private System.Guid? FindUnitTypeEntryForOldID(ImportExportUnitType a_unitType) {
			return (System.Guid?)m_unitTypeDictionary[a_unitType.OldID];
		}

		/// <summary>
		/// Same first-entry-wins rule as for unit types.
		/// </summary>
		private void AddEntryToUnitDictionary(ImportExportUnit a_unit, int a_id) {
			if (!m_unitDictionary.ContainsKey(a_unit.OldID)) {
				m_unitDictionary.Add(a_unit.OldID, a_id);
				a_unit.NewID = a_id;
				return;
			}
		}

		/// <summary>
		/// Called only for persons found in the database, so skipped persons never appear in this
		/// dictionary.
		/// </summary>
		private void AddEntryToPersonDictionary(ImportExportPerson a_person, int a_id) {
			if (!m_personDictionary.ContainsKey(a_person.OldID)) {
				m_personDictionary.Add(a_person.OldID, a_id);
				a_person.NewID = a_id;
				return;
			}
		}

		/// <summary>
		/// Like the unit type lookup, a missing OldID throws rather than returning null.
		/// </summary>
		private int? FindUnitEntryForOldID(ImportExportUnit a_unit) {
			return (int?)m_unitDictionary[a_unit.OldID];
		}

		private int? FindPersonEntryForOldID(ImportExportPerson a_person) {
			return (int?)m_personDictionary[a_person.OldID];
		}

		/// <summary>
		/// Takes the dictionary as a parameter so unit and person hierarchies share one method; the
		/// first id stored for an OldID is kept.
		/// </summary>
		private static void AddEntryHierarchyDictionary(ImportExportHierarchy a_hierarchy, int a_id, Dictionary<object, object> a_dict) {
			if (!a_dict.ContainsKey(a_hierarchy.OldID)) {
				a_dict.Add(a_hierarchy.OldID, a_id);
				a_hierarchy.NewID = a_id;
				return;
			}
		}

		/// <summary>
		/// The int is boxed for the lookup, so it matches a key only if the stored hierarchy OldID
		/// boxes to an equal value.
		/// </summary>
		private static int? FindHierarchyEntryForOldID(int a_nHierarchyID, Dictionary<object, object> a_dict) {
			return (int?)a_dict[a_nHierarchyID];
		}

		#endregion

		#region Disc Helper

		/// <summary>
		/// Maps the field count of a unit file line to the record kind: 3 relation, 4 hierarchy, 5
		/// unit type, 14 unit; any other count is indeterminate.
		/// </summary>
		private void GetUnitMode(int a_nStringParts) {
			switch (a_nStringParts) {
				case 3:
					m_unitMode = UnitMode.UnitRelation;
					break;
				case 4:
					m_unitMode = UnitMode.UnitHierarchy;
					break;
				case 5:
					m_unitMode = UnitMode.UnitType;
					break;
				case 14:
					m_unitMode = UnitMode.Unit;
					break;
				default:
					m_unitMode = UnitMode.Indeterminate;
					break;
			}
		}

		/// <summary>
		/// Person file counterpart: 3 relation, 4 hierarchy, 6 person; any other count is
		/// indeterminate.
		/// </summary>
		private void GetPersonMode(int a_nStringParts) {
			switch (a_nStringParts) {
				case 3:
					m_personalMode = PersonalMode.PersonRelation;
					break;
				case 4:
					m_personalMode = PersonalMode.PersonHierarchy;
					break;
				case 6:
					m_personalMode = PersonalMode.Person;
					break;
				default:
					m_personalMode = PersonalMode.Indeterminate;
					break;
			}
		}

		#endregion

	}
}
