using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.Navigation
{
	/// <summary>
	/// Klasa BaseBarControl stanowi bazową klasę dla wszystkich kontrolek w systemie, umożliwiających poruszanie się
	/// po drzewie zbudowanym za pomocą obiektów typu <see cref="BaseNavigateControl"/>, w ramach jednego systemu.
	/// </summary>
	[ToolboxData("<{0}:BaseBarControl runat=server></{0}:BaseBarControl>")]
	public class BaseBarControl : BaseWebControl
	{
		/// <summary>
		/// Receives the index of the path element the user picked.
		/// </summary>
		public delegate void MoveToControlHandler(int nIndex);

		public event MoveToControlHandler MoveToControl;

		protected string m_strSeparatorText = " » ";
		protected bool m_bEnableNavigate = true;
		protected ArrayList m_arlPath;
		protected ArrayList m_arlParams;
	    protected List<string> m_lstNavigationPath;

		public string SeparatorText
		{
			get { return m_strSeparatorText; }
			set { m_strSeparatorText = value; }
		}

		public bool EnableNagigate
		{
			get { return m_bEnableNavigate; }
			set { m_bEnableNavigate = value; }
		}

		public ArrayList Path
		{
			get { return m_arlPath; }
		}

		public ArrayList Params
		{
			get { return m_arlParams; }
		}

	    public virtual List<string> PathToArray
	    {
            get
            {
                // The list is built once from the path entries and cached; if the path is still
                // null, null is returned.
                if (this.m_lstNavigationPath == null && m_arlPath != null)
                {
                    m_lstNavigationPath = new List<string>();
                    foreach (DictionaryEntry oEntry in this.m_arlPath)
                    {
                        this.m_lstNavigationPath.Add(oEntry.Value.ToString());
                    }
                }
                 
                return this.m_lstNavigationPath;
            }
	    }
        
        public virtual string PathToString
		{
			get
			{
			    // An empty or missing path gives an empty string, never a bare separator.
			    if (this.PathToArray == null || this.PathToArray.Count == 0)
			        return string.Empty;

                // For example, the entries "A" and "B" give "A » B" with the default separator.
                return string.Join(SeparatorText, this.PathToArray.ToArray());
			}
		}

		/// <summary>
		/// Inicjalizacja ścieżki nawigacji w oparciu o stos kontrolek.
		/// </summary>
		/// <param name="a_arlControls">Stos kontrolek.</param>
		/// <param name="a_strPath">Ścieżka.</param>
		public virtual void InitNavigationPath(ArrayList a_arlControls, string a_strPath)
		{
		}

		/// <summary>
		/// Inicjalizacja ścieżki nawigacji w oparciu o stos kontrolek i parametry.
		/// </summary>
		/// <param name="a_arlControls">Stos kontrolek.</param>
		/// <param name="a_strPath">Ścieżka.</param>
		/// <param name="a_strParams">Parametry.</param>
		public virtual void InitNavigationPath(ArrayList a_arlControls, string a_strPath, string a_strParams)
		{
		}
		
		protected virtual void CreateLinks()
		{
		}

		/// <summary>
		/// The command argument must hold an integer index, or parsing throws.
		/// </summary>
		protected void LinkCommand(object sender, CommandEventArgs e)
		{
			if (MoveToControl != null)
			{
				this.MoveToControl(int.Parse(e.CommandArgument.ToString()));
			}
		}

		/// <summary>
		/// Links are created here and again before rendering, so CreateLinks is expected to rebuild
		/// its links without piling up duplicates.
		/// </summary>
		protected override void CreateChildControls()
		{
			this.CreateLinks();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			this.CreateLinks();
		}

	}
}
