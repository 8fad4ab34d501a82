/*
 * Links existing elements to the parent element of an embedded list, using two passes through
 * ExecuteAction. The first pass stores a new key in viewstate and opens a relation-selection popup
 * whose callback clicks this action again. On the second pass, the selected ids are expected in
 * session under that key. The key and the session entry are cleared, and LinkElements adds each id
 * to the parent's list, showing an error for each failed element and a summary message at the end.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Web.UI;
   using Application.Contracts;
   using Common.ActionFramework;
   using Common.DynamicValues;
   using Common.Navigation;
   using Common.Navigation.Data;
   using Common.Navigation.Interfaces;
   using Common.Web.Utility;
   using Framework;
   using Lists.ActionData;
   using RentaRel.Framework.UserMessages;
   using ExecutionContext;
   using DataModule;
   using archITekt.Core.Data;
   using Resources.Lang;
   using Context = ExecutionContext.ListExecutionContext;

   public class LinkElementAction : ListAction<LinkElementActionData>
   {
      /// <summary>
      /// Viewstate key that keeps the session key between the two passes.
      /// </summary>
      private const string REL_GUID = "REL_GUID";

      public override SelectionMode SupportedSelectionMode
      {
         get
         {
            return SelectionMode.SelectionIndependent;
         }
      }

      protected override void ExecuteAction()
      {
         object key = this.Context.ListViewer.GetFromViewstate( REL_GUID );
         // The viewstate entry names a session slot; anything other than a string array in that
         // slot counts as no selection yet.
         string[] value = ( key == null ? null : this.Context.CurrentPage.Session[key.ToString()] ) as string[];

         if( value == null )
         {
            Guid relationElementKey = Guid.NewGuid();
            this.Context.ListViewer.AddToViewstate( REL_GUID, relationElementKey );

            var popupArgs = new RelationBoxPopupArgs
            {
               WindowHeight = this.Data.PopupHeight,
               WindowWidth = this.Data.PopupWidth,
               ObjectToRefresh = ObjectsToRefresh.ElementList,
               PopupType = PopupType.PopupWindow,
            };

            // The callback calls VBP.Click with this action's id in the window chosen by
            // ReloadsHelper, which starts the second pass.
            string script = string.Format( "{1}.VBP.Click('{0}');", this.Data.Id, ReloadsHelper.GetCorrectWindowScript( popupArgs ) ).ToString();

            var navigationData = new ChangeRelationNavigationData
            {
               ListId = this.Data.Version,
               ParentId = this.Context.ParentId,
               RelationElementKey = relationElementKey,
               AllowMultipleSelection = false,
               Callback = new Common.Navigation.Callback( script )
            };

            // Removing "return " turns the builder's handler text into a plain call that can run
            // on DOM ready.
            string popupInvoke = ObjectBuilder.GetInstance<IPopupBuilder<ChangeRelationNavigationData>>().RegisterJsMethodAndReturnName( navigationData, popupArgs, new FakeControl(), this ).Replace( "return ", "" );
            JsArgumentsHelper.AddDomReady( this.Context.CurrentPage, popupInvoke );
         }
         else
         {
            // Viewstate and session are cleared before linking, so the next click starts a new
            // selection even if linking fails.
            this.Context.ListViewer.AddToViewstate( REL_GUID, null );
            this.Context.CurrentPage.Session.Remove( key.ToString() );
            if( value.Length != 0 )
            {
               this.LinkElements( value.Select( GetId ) );
            }
            else
            {
               // An empty selection is treated as an error and thrown.
               throw new Exception( Resources.Lang.Web.NieWybranoZadnejWartosci );
            }
         }
      }

      private void LinkElements( IEnumerable<int> a_selectedValues )
      {
         if( Context.ParentId == null )
         {
            UserMessage.ShowError( Localization.ActionAttachingElementMayBeCalledOnListEmbeddedOnForm, Resources.Lang.Web.Blad );
            return;
         }

         // A parent id that is zero or a negative integer means the parent element has not been
         // saved yet.
         if( Context.ParentId is int && (int)Context.ParentId <= 0 )
         {
            UserMessage.ShowWarning( Localization.ElementHasNotBeenSaved );
            return;
         }

         var parentId = GetId( Context.ParentId );
         var parent = DmHelper.GetDataElement( this.Data.ParentElementVersion.GetValue( this ).Id, parentId, null, false, null );

         if( parent == null )
         {
            UserMessage.ShowError( Resources.Lang.Web.WystapilBladPodczasDopinaniaElementuNieZaladowanoElementuDoKtorgoMialZostacDopietyBiezacyElement, Resources.Lang.Web.Blad );
            return;
         }

         // Drops the text up to and including the first dot, so "Order.Lines" gives "Lines";
         // without a dot, IndexOf returns -1 and the whole string is kept.
         var listPath = this.Data.ListDataSource.Substring( this.Data.ListDataSource.IndexOf( '.' ) + 1 );
         var list = parent.Get( listPath );

         if( !( list is IDataList ) )
         {
            UserMessage.ShowError( Resources.Lang.Web.WystapilBladPodczasDopinaniaElementuListaZKtorejPochodziDopinanyElementJestZleZdefiniowana, Resources.Lang.Web.Blad );
            return;
         }

         int added = 0;

         // Each failed add shows an error and the loop goes on, so one bad id does not stop the
         // others.
         foreach( var value in a_selectedValues )
         {
            try
            {
               DmHelper.AddById( list as IDataList, value, null );
               added++;
            }
            catch
            {
               UserMessage.ShowError( Resources.Lang.Web.WystapilBladPodczasDopinaniaElementu, Resources.Lang.Web.Blad );
            }
         }

         // The info message is singular for one added element and plural for more, and nothing is
         // shown when none were added.
         if( added == 1 )
         {
            UserMessage.ShowInfo( this.Data.ElementLinkedMessage.GetValue( this ) );
         }
         else if( added > 1 )
         {
            UserMessage.ShowInfo( this.Data.ElementsLinkedMessage.GetValue( this ) );
         }
      }

      /// <summary>
      /// Control passed to the popup builder; each instance gets its own ClientID made of "Fake_"
      /// followed by 32 hex digits.
      /// </summary>
      private class FakeControl : Control
      {
         public override string ClientID
         {
            get;
         } = $"Fake_{Guid.NewGuid():N}";
      }
   }
}
