/*
 * Options held in IRichTextBox.InterfaceOptions, documented there as applying only in Custom mode;
 * values are implicit, File 0 through Directionality 30.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum RichTextBoxInterfaceOption
	{
		File,
		FontWeight,
		Justify,
		Style,
		Font,
		Edit,
		SearchReplace,
		Lists,
		Intends,
		UndoRedo,
		Links,
		Images,
		Media,
		Cleanup,
		Tools,
		Code,
		DateTime,
		Preview,
		Colors,
		Tables,
		Divs,
		AdditionalTags,
		SubSup,
		SpellCheck,
		FullScreen,
		Print,
		StyleProperties,
		Emoticons,
		PageBreaks,
		Templates,
		Directionality
	}
}
