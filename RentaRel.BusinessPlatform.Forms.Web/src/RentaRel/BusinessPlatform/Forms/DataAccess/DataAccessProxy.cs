/*
 * Gives form controls read, write and delete access to one data element obtained through an
 * IDataAccess facade. LoadElement fills Element in one of two ways: it fetches an existing element
 * by id, or it creates a new one and may link it to a precedent element. The other members then
 * work on that element. Control paths are first made absolute by BuskDataSourceStringPrivate,
 * which applies the context's additional data source and list-element numbers, and any '#' list
 * marker left over is turned into index 0. Work goes through a facade whose AutoCommit is switched
 * off, and SaveElement saves and then commits.
 */
#region using statements

using System;
using System.Diagnostics;
using System.Web;
using RentaRel.archITekt.Common.Helpers.ExtensionsAndAttributes.SystemLocal;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.DataModule.Exceptions;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Extensions;
using Lang = RentaRel.BusinessPlatform.Forms.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.Framework;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Profiles.VBP.Data;

#endregion using statements

namespace RentaRel.BusinessPlatform.Forms.DataAccess
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class DataAccessProxy : IDataProxy
    {
        #region Public Properties

        /// <summary>
        /// Cached facade, filled on the first read of Facade and reused for the life of the proxy.
        /// </summary>
        private IDataAccess m_feFacade;
        public IDataAccess Facade
        {
            get
            {
                if (m_feFacade != null)
                {
                    return m_feFacade;
                }
                // Built on first use only. A null result from the object builder throws, so the
                // getter never returns null.
                m_feFacade = ObjectBuilder.GetInstance<IDataAccess>();
                if (m_feFacade == null)
                {
                    throw new Exception(Lang.Forms.FacadeNieUdaloSieUtworzycObiektuFasady);
                }

                // Auto-commit is turned off on the fresh facade. In this class, only SaveElement
                // calls Commit.
                m_feFacade.AutoCommit = false;
                return m_feFacade;
            }
        }

        /// <summary>
        /// Set only by LoadElement. It stays null until an element is loaded or created.
        /// </summary>
        public IDataElement Element
        {
            get;
            private set;
        }

        public IRecordSpec DataStructure
        {
            // Requires a loaded element that implements IDataComplex. With Element null, the cast
            // yields null and reading RecordSpec throws NullReferenceException. Any other element
            // type throws InvalidCastException.
            get { return ((IDataComplex)Element).RecordSpec; }
        }

        public bool IsElementNew
        {
            // True for a loaded element whose Id is zero or negative; false when no element is
            // loaded.
            get { return Element != null && !(Element.Id > 0); }
        }

        #endregion Public Properties

        #region Public Methods

        public string DebuggerDisplay
        {
            // Text shown by the debugger through the class's DebuggerDisplay attribute: type name,
            // element id and entity object.
            get { return GetType()?.Name + " " + Element?.Id + " " + Element?.EntityObject; }
        }

        /// <summary>
        /// Does nothing when the form has no data source, which leaves any earlier Element in
        /// place. A positive id fetches that element and throws DataElementNotLoadedException if
        /// nothing comes back. Zero or a negative id creates a new element of the form's structure.
        /// </summary>
        public void LoadElement(WebMainForm a_form, int a_elementId, DataElementInfo a_precedentElement, bool a_saveAuditInfo, string a_businessContext)
        {
            if (DynamicValue.IsNullOrEmptyOrDefault(a_form.DataSource))
            {
                return;
            }
            // The form's dynamic data source value is evaluated against the form itself. Its Id
            // picks the structure used for both fetch and create.
            var dataSource = a_form.DataSource.GetValue(a_form);
            if (Facade == null)
            {
                throw new Exception(Lang.Forms.LoadElementPustyObiektFasady);
            }
            if (a_elementId > 0)
            {
                Element = DmHelper.GetDataElement(dataSource.Id, a_elementId, Facade, a_saveAuditInfo, a_businessContext);
                if (Element == null)
                {
                    throw new DataElementNotLoadedException(string.Format(Lang.Forms.NieWczytanoElementuDanychDlaStrukturyDanych0IElementu1Typ2, dataSource, a_elementId, dataSource.Id));
                }
            }
            else
            {
                var createDataElement = DmHelper.CreateDataElement(dataSource.Id, Facade);

                if (createDataElement == null)
                {
                    throw new Exception(Lang.Forms.NieWczytanoElementuDanych + " " + dataSource);
                }
                Element = createDataElement;

                // Linking happens only for new elements. The precedent is fetched through the same
                // facade and linked by its relation path, or by an empty path when none is set.
                if (a_precedentElement != null && a_precedentElement.StructureVersion != null)
                {
                    var precedentDataElement = DmHelper.GetDataElement(a_precedentElement.StructureVersion.Id, a_precedentElement.ElementId, Facade, a_saveAuditInfo, a_businessContext);
                    if (!string.IsNullOrEmpty(a_precedentElement.PrecedentElementRelationPath))
                    {
                        DmHelper.Link(Element, precedentDataElement, a_precedentElement.PrecedentElementRelationPath);
                    }
                    else
                    {
                        DmHelper.Link(Element, precedentDataElement, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a value at a control's path. A missing path is only traced, not treated as an
        /// error. EmptyPropertyInPathException is swallowed, so a write through an empty
        /// intermediate property is silently dropped. Any other failure is wrapped in
        /// FormDataAccessException, which carries the resolved path, the control and the value.
        /// </summary>
        private void SetValue(IBaseControl a_callingControl, string a_dataSource, object a_value, IDataAccessContext a_context)
        {
            if (string.IsNullOrEmpty(a_dataSource))
            {
                Framework.Log.Logger.LogTrace(Lang.Forms.NiePrzekazanoZrodlaDanychDlaOperacjiSETKontrolki0, a_callingControl.Name);
                return;
            }
            // Resolved relative to the context before writing, so list markers become concrete
            // indexes.
            var dataSource = GetDataSourceRelativeToContext(a_callingControl, a_dataSource, a_context);

            Framework.Log.Logger.LogTrace(Lang.Forms.OperacjaSETKontrolka0ZrodloDanych1, a_callingControl.Name, dataSource);
            try
            {
                Element.Set(dataSource, a_value);
            }
            catch (EmptyPropertyInPathException)
            {
            }
            catch (Exception ex)
            {
                throw new FormDataAccessException(Lang.Forms.BladPrzyWykonywaniuOperacjiSETDlaKontrolki, dataSource, a_callingControl, ex, a_value);
            }
        }

        public void SetValue(IBaseControl a_callingControl, VtsPathWrapper a_dataSource, object a_value, IDataAccessContext a_context)
        {
            this.SetValue(a_callingControl, a_dataSource?.DataSource, a_value, a_context);
        }

        /// <summary>
        /// Reads a field value or a nested data element at a control's path and casts it with as,
        /// so a value of another type comes back as null. An empty path or an
        /// EmptyPropertyInPathException also gives null; other errors are wrapped.
        /// </summary>
        private T GetDescendant<T>(IBaseControl a_callingControl, string a_dataSource, IDataAccessContext a_context) where T : class
        {
            // The two flags only choose log and error messages, with one exception: a request for
            // an IDataList first trims the path with GetListString before resolving it.
            var isIDataComplex = typeof(IDataComplex).IsAssignableFrom(typeof(T));
            var isIDataList = typeof(IDataList).IsAssignableFrom(typeof(T));
            if (string.IsNullOrEmpty(a_dataSource))
            {
                Framework.Log.Logger.LogTrace(isIDataComplex || isIDataList ? Lang.Forms.NiePodanoSciezkiDlaPobraniaElementuDanychKontrolka0 : Lang.Forms.NiePodanoSciezkiDlaPobraniaWartosciPolaKontrolka0, a_callingControl.Name);
                return null;
            }

            var dataSource = GetDataSourceRelativeToContext(a_callingControl, isIDataList ? GetListString(a_dataSource) : a_dataSource, a_context);
            Framework.Log.Logger.LogTrace(isIDataComplex || isIDataList ? Lang.Forms.PobieranieElementuDanychKontrolka0Sciezka1 : Lang.Forms.PobieranieWartosciPolaKontrolka0Sciezka1, a_callingControl.Name, dataSource);
            try
            {
                return Element.Get(dataSource) as T;
            }
            catch (EmptyPropertyInPathException)
            {
                return null;
            }
            catch (Exception ex)
            {
                throw new FormDataAccessException(isIDataComplex || isIDataList ? Lang.Forms.BladPrzyPobieraniuElementuDanychPodWskazanaSciezka : Lang.Forms.BladPrzyPobieraniuWartosciPolaPodWskazanaSciezka, dataSource, a_callingControl, ex);
            }
        }

        public T GetDescendant<T>(IBaseControl a_callingControl, VtsPathWrapper a_dataSource, IDataAccessContext a_context) where T : class
        {
            return this.GetDescendant<T>(a_callingControl, a_dataSource?.DataSource, a_context);
        }

        public void Delete(IBaseControl a_callingControl, string a_dataSource)
        {
            // Same as the three-argument overload with no context. Without a context the path is
            // not rewritten, so only its '#' markers become '0'.
            Delete(a_callingControl, a_dataSource, null);
        }

        public void Refresh(IMainForm a_form)
        {
            // Refreshes the whole facade; the form argument is not used.
            Facade.Refresh();
        }

        public void DeleteElement(IDataElement a_elementToDelete)
        {
            Facade.Delete(a_elementToDelete);
        }

        /// <summary>
        /// Unlike SetValue, an empty path is an error here. The element at the resolved path is
        /// handed to the facade for deletion. Any failure, including a bad path, is wrapped in
        /// FormDataAccessException.
        /// </summary>
        public void Delete(IBaseControl a_callingControl, string a_dataSource, IDataAccessContext a_context)
        {
            if (string.IsNullOrEmpty(a_dataSource))
            {
                throw new FormException(Lang.Forms.NiePrzekazanoZrodlaDanychDlaOperacjiDELETEKontrolki);
            }
            var dataSource = GetDataSourceRelativeToContext(a_callingControl, a_dataSource, a_context);

            Framework.Log.Logger.LogTrace(Lang.Forms.OperacjaDELETEKontrolka0ZrodloDanych1, a_callingControl.Name, dataSource);
            try
            {
                var elementToDelete = Element.Get(dataSource) as IDataElement;
                Facade.Delete(elementToDelete);
            }
            catch (Exception ex)
            {
                throw new FormDataAccessException(Lang.Forms.BladPrzyWykonywaniuOperacjiDELETEDlaKontrolki, dataSource, a_callingControl, ex);
            }
        }
        /// <summary>
        /// Saves the current Element through the facade and then commits, which is the only Commit
        /// call in this class.
        /// </summary>
        public void SaveElement()
        {
            if (Facade == null)
            {
                throw new Exception(Lang.Forms.SaveElementPustyObiektFasady);
            }
            Facade.Save(Element);
            Facade.Commit();
        }
        /// <summary>
        /// Position of the last '#' list marker in the context-resolved path, read before '#' is
        /// replaced; -1 when none remains. For example, 'A.B#.C' gives 3.
        /// </summary>
        public int GetListMarkerIndex(IBaseControl a_callingControl, string a_dataSource, IDataAccessContext a_context)
        {
            return BuskDataSourceStringPrivate(a_callingControl, a_dataSource, a_context).LastIndexOf('#');
        }
        #region DataSource

        /// <summary>
        /// Makes a control path absolute, then replaces every remaining '#' with '0', so a marker
        /// that no context filled defaults to index 0. For example, 'A#.B' becomes 'A0.B'. Null or
        /// empty paths are returned as they are.
        /// </summary>
        public string GetDataSourceRelativeToContext(IBaseControl a_callingControl, string a_dataSource, IDataAccessContext a_context)
        {
            string buskedDataSource = BuskDataSourceStringPrivate(a_callingControl, a_dataSource, a_context);
            if (!string.IsNullOrEmpty(buskedDataSource))
            {
                buskedDataSource = buskedDataSource.Replace('#', '0');
            }
            return buskedDataSource;
        }

        public VtsPathWrapper GetDataSourceRelativeToContext(IBaseControl a_callingControl, VtsPathWrapper a_dataSource, IDataAccessContext a_context)
        {
            return new VtsPathWrapper(GetDataSourceRelativeToContext(a_callingControl, a_dataSource?.DataSource, a_context));
        }

        public T GetAssociatedSchemaObject<T>(IDataBoundControl a_callingControl, IDataAccessContext a_context) where T : ISchemaObject
        {
            // Looks up the schema object for the control's own path, resolved against the context,
            // in the loaded structure. It throws when the object found is not a T, including when
            // the lookup returns null.
            var absoluteDataSource = GetDataSourceRelativeToContext(a_callingControl, a_callingControl.DataSource.DataSource, a_context);
            var schemaObject = DataStructure.GetStructObject(absoluteDataSource);
            T returnedObject;
            if (schemaObject is T)
            {
                returnedObject = (T)schemaObject;
            }
            else
            {
                throw new Exception(string.Format(Lang.Forms.NieUdaloSiePobracTEntityTypeDlaPodanejStrukturyDanych0, a_callingControl.DataSource));
            }

            return returnedObject;
        }

        #endregion DataSource

        #endregion

        #region Private Methods

        /// <summary>
        /// Applies the context to a path, but only when the path is non-empty and a context is
        /// given. First, an AdditionalDataSource replaces the path's first segment. Then every
        /// CompleteDataSourceInitializers entry rewrites the path in list order, using its list
        /// element number and string index. Without a context the path comes back unchanged.
        /// </summary>
        private static string BuskDataSourceStringPrivate(IBaseControl a_callingControl, string a_dataSource, IDataAccessContext a_context)
        {
            var dataSource = a_dataSource;
            try
            {
                if (!string.IsNullOrEmpty(dataSource) && a_context != null)
                {
                    if (!string.IsNullOrEmpty(a_context.AdditionalDataSource))
                    {
                        // Everything up to and including the first '.' is dropped and the
                        // additional source is put in front: 'Root.Name' with 'Ctx.Item' gives
                        // 'Ctx.Item.Name'. A path with no '.' is kept whole because IndexOf gives
                        // -1, so 'Name' gives 'Ctx.Item.Name'.
                        dataSource = string.Format("{0}.{1}", a_context.AdditionalDataSource, dataSource.Remove(0, dataSource.IndexOf('.') + 1));
                    }

                    // Each rewrite sees the result of the previous one, so the order of the
                    // initializers matters.
                    a_context.CompleteDataSourceInitializers.ForEach(a_p => dataSource = dataSource.ReplaceSignTillBracket(a_p.ListElementNumber.ToString(), a_p.DataSourceStringIndex));
                }
            }
            catch (Exception ex)
            {
                // Any failure while rewriting is reported with the control name and the original,
                // unrewritten path.
                throw new FormException(string.Format(Lang.Forms.NiepUdaloSieWyliczycBezwzglednejSciezkiDlaKontrolki0OZrodleDanych1, a_callingControl.Name, a_dataSource), ex);
            }

            return dataSource;
        }
        #endregion Private Methods
        /// <summary>
        /// Cuts a path at two characters before its last ')', dropping that bracket, the two
        /// characters before it and anything after it: 'P.Q(1)' gives 'P.Q'. Paths without ')' are
        /// returned unchanged. A ')' at index 0 or 1 makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetListString(string a_list)
        {
            string listString = a_list;
            if (!string.IsNullOrEmpty(listString))
            {
                int listChar = listString.LastIndexOf(")");
                if (listChar >= 0)
                {
                    listString = listString.Substring(0, listChar - 2);
                }
            }
            return listString;
        }
    }
}
