/*
 * Serves the change history for one object, identified by id and type. It gets the current EF
 * DbContext and finds the changesets that touched the matching object. Every object-info record in
 * those changesets becomes a view model, and the list is rendered sorted. If getting the context
 * or loading the data fails, the error is logged and rethrown wrapped with a localized message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.Edm6;
using RentaRel.Framework.Log;
using RentaRel.Framework.Data.Entities.HistoryLog.Domain;
using RentaRel.Framework.Mvc.Features.HistoryLog.ViewModels;
using RentaRel.Framework.Mvc.Resources;
using MvcCodeRouting.Web.Mvc;

namespace RentaRel.Framework.Mvc.Features.HistoryLog
{
    public class HistoryLogController : MvcController
    {
        [DefaultAction]
        [HttpGet, Authorize]
        public ActionResult HistoryLog(string id, string type)
        {
            
            System.Data.Entity.DbContext context;
            try
            {
                context = DataContext.Current().GetDbContext();
            }
            catch (Exception ex)
            {
                Logger.LogError( Lang.AnErrorOccuredWhileAccessingDataContext, ex );
                throw new Exception(Lang.AnErrorOccuredWhileAccessingDataContext, ex);
            }

            List<HistoryLogObjectInfoViewModel> objectInfoViewModels = new List<HistoryLogObjectInfoViewModel>();

            try
            {
                // Matching object infos are projected to their changesets, so each changeset
                // contributes all of its object infos, not only the one that matched.
                foreach (var changeset in context.Set<HistoryLogObjectInfo>().Include("Changeset").Include("PropertyChangeList")
                                                 .Where(c => c.ObjectId == id && c.ObjectType == type).Select(c=>c.Changeset).ToList())
                {
                    foreach (var objectInfo in changeset.ObjectInfoList)
                    {
                        objectInfoViewModels.Add(new HistoryLogObjectInfoViewModel(objectInfo, changeset.Date, changeset.User,
                            changeset.Id));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError( Lang.AnErrorOccuredWhileLoadingHistoryLogData, ex );
                throw new Exception(Lang.AnErrorOccuredWhileLoadingHistoryLogData, ex);
            }

            // Sorts by changeset date, then ParentNumber, then Number; null numbers sort first
            // under the default nullable comparer.
            return View(objectInfoViewModels.OrderBy(o => o.ChangesetDate).ThenBy(o => o.ParentNumber).ThenBy(o=>o.Number));
        }
    }
}
