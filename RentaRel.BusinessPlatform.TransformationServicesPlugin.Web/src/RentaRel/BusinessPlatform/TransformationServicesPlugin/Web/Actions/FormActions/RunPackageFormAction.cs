/*
 * Runs a transformation package once for each record resolved from the calling form record, then
 * maps the package output back into that record and shows status messages to the user. It can run
 * either before the form data is saved or when the action itself is executed. Both paths lead into
 * ExecuteWithNewMappings. That method gathers each run's maximum error level and checks it against
 * the configured finish statuses to choose which info, warning or error messages to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common;
using RentaRel.Framework.UserMessages;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.TransformationServicesPlugin.Actions.FormActions;
using RentaRel.BusinessPlatform.Web;
using RentaRel.BusinessPlatform.Web.Actions;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Core.Blocks;
using VTS2.Core.Blocks.Utils;
using VTS2.Core.Remote;

namespace RentaRel.BusinessPlatform.TransformationServicesPlugin.Web.Actions.FormActions;

/// <summary>Web implementation for <see cref="RunPackageFormActionData"/></summary>
public class RunPackageFormAction : FormAction<RunPackageFormActionData>
{
    /// <inheritdoc cref="FormActionBase.OnDataSaving"/>
    protected override void OnDataSaving(object a_sender, DataSavingEventArgs a_e)
    {
        base.OnDataSaving(a_sender, a_e);
        ExecuteWithNewMappings();
    }

    /// <inheritdoc cref="FormActionBase.ExecuteAction"/>
    protected override void ExecuteAction()
    {
        // With Save set, the package run goes through OnDataSaving only, so the action itself does
        // nothing here.
        if (Data.Save)
            return;
        ExecuteWithNewMappings();
    }

    private void ExecuteWithNewMappings()
    {
        DataRecord callRec = Context.CallingControl.DataAccess.Element as DataRecord;
        // Returns silently when the calling control is not bound to a DataRecord or no input
        // resolver is configured.
        if (callRec is null || Data.InputParametersRoot?.InitialResolver is null)
            return;
        DataRecord dstRec = callRec!;
        var allRecs = dstRec.ResolveRecords(Data.InputParametersRoot.InitialResolver);
        dstRec.ForceSetSchema(Data._pkgFacade.OutputRec);
        var user = Context.CurrentUser?.PrimaryId;

        List<long?> outputKeys = [];

        foreach (DataRecord callRecFiltered in allRecs)
        {
            var pkgRunner = GetRunner(callRecFiltered);

            var runner = Data._pkgFacade.CreateRunner();
            // The runner gets a factory that returns the sub-runner for this record. That
            // sub-runner is null when no dynamic path is used and SubPackage is null.
            runner.Run(callRecFiltered, user, () => pkgRunner);
            // The list holds each run's maximum error level, one entry per resolved record.
            outputKeys.Add(runner.MaxErrorLevel);
        }

        var startMsg = Data.StartedMessage.GetValueOrDefault(this)!;
        if (!string.IsNullOrWhiteSpace(startMsg))
        {
            UserMessage.ShowInfo(startMsg);
        }

        // The output mapping is applied to dstRec once, after all runs have finished.
        DoMappings(Data.OutputMapInPlace, dstRec, true);

        //
        // Output warnings
        //
        foreach (FinishStatusInfoDv info in Data.FinishStatuses)
        {
            // A null level never matches, because lifted comparisons give false. Example: LevelMin
            // 2 with LevelMax 0 counts every level of 2 or more, while LevelMax 3 counts only
            // levels 2 to 3.
            int count = outputKeys.Count(kv => kv >= info.LevelMin && (info.LevelMax == 0 || (info.LevelMax > 0 && kv <= info.LevelMax)));
            // Even with CountMin 0, at least one matching run is needed before the message is
            // shown.
            if (count > 0 && count >= info.CountMin)
            {
                var message = info.Message.GetValueOrDefault(this)!;

                // Status names other than OK, WARNING and ERROR show nothing.
                switch (info.StatusName)
                {
                    case "OK":
                        UserMessage.ShowInfo(message);
                        break;
                    case "WARNING":
                        UserMessage.ShowWarning(message);
                        break;
                    case "ERROR":
                        UserMessage.ShowError(message);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private VTS2.Core.Blocks.IPackageRunner? GetRunner(DataRecord a_callRec)
    {
        // In dynamic mode the package path is read from the record field at DynamicPkgFldIdx. If
        // that value is not a string or is blank, the method throws, which stops the loop over the
        // remaining records.
        return Data.DynamicPkgPath ?
                ((a_callRec[Data._pkgFacade.DynamicPkgFldIdx] is not string dynPath) || string.IsNullOrWhiteSpace(dynPath)) ?
                    throw new InvalidOperationException("Dynamic package path was empty")
                :
                    HostContext.Instance.GetLoadPackage(dynPath).CreateRunner()
            :
                Data.SubPackage?.CreateRunner();
    }
}
