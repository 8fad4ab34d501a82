namespace RentaRel.Framework.Web.Core.WebControls
{
    // The "Method" sides of the control contracts that no page calls into yet: declared so the contracts
    // that extend them compile; members come with their first caller.
    public interface IBrowserInfoMethod { }
    public interface IClientBehaviorMethod { }
    public interface IContinueSessionMethod { }
    public interface IDraggableMethod { }
    public interface IDroppableMethod { }
    public interface IFileUploadMethod { }
    public interface IFisheyMethod { }
    public interface IHelpDesignerMethod { }
    public interface ILayoutMethod { }
    public interface IMaskedTextBoxMethod { }
    public interface IPageLayoutMethod { }
    public interface IPreloaderMethod { }
    public interface IReadOnlyMethod { }
    public interface IRequiredMethod { }
    public interface IResizeableMethod { }
    public interface IRichTextBoxMethod { }
    public interface ISessionDuplicateCheckMethod { }
    public interface ISplitterMethod { }
    public interface ITextBoxMethod { }
    public interface IToolboxMethod { }
    public interface IWebServiceProxyMethod { }
}
