/*
 * Base for edit pages: construction fails unless the derived page implements IEditPage. When the
 * query string has Update=true, BOPaper and BO are each loaded once, on first read, from the edit
 * page's collection after the key pairs stored in session are applied. Otherwise BOPaper comes
 * from the edit page and BO stays null.
 */
using System;
using System.Web.UI;
using RenlaRa.BusinessLayer;

namespace RenlaRa.PresentationLayer
{
	public class EditParentPage : ParentPage
	{
		private BusinessObjectPaper boPaper;
		private BusinessObject bo;

		private IEditPage editPage;

		public BusinessObjectPaper BOPaper
		{
			get
			{
				if (boPaper is null)
				{
					if (this.IsUpdate)
					{
						boPaper = this.GetBOCollectionAfterSettingKey().GetBOPaper();
					}
					else
					{
						boPaper = this.editPage.GetBOPaper();
					}
				}
				return boPaper;
			}
		}

		public BusinessObject BO
		{
			get
			{
				if (bo is null)
				{
					if (this.IsUpdate)
					{
						bo = this.GetBOCollectionAfterSettingKey().GetBusinessObject();
					}
				}
				return bo;
			}
		}

		public EditParentPage()
			: base()
		{
			if (!(this is IEditPage))
				throw new Exception("EditPage should implement IEditPage interface");

			this.editPage = this as IEditPage;

		}

		#region Title, UserMessage, and Failure in panels
		protected override void OnPreLoad(EventArgs e)
		{
			base.OnPreLoad(e);
		}
		#endregion Title, UserMessage, and Failure in panels

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected bool IsUpdate
		{
			get
			{
				return this.Request.QueryString["Update"] == "true";
			}
		}

		protected Pair[] Key
		{
			get
			{
				// Session entry name is the entity name plus "_Key", so each entity keeps its own
				// key.
				return Common.SessionRepository.Instance[editPage.EntityName + "_Key"] as Pair[];
			}
			set
			{
				Common.SessionRepository.Instance[editPage.EntityName + "_Key"] = value;
			}
		}

		private BusinessObjectCollection GetBOCollectionAfterSettingKey()
		{
			BusinessObjectCollection bol = this.editPage.BOCollection;
			// Each pair sets the collection property named by First to Second. In update mode Key
			// must already be in session, because a null array makes this loop throw.
			foreach (Pair pair in Key)
			{
				bol[pair.First.ToString()] = pair.Second;
			}
			return bol;
		}
	}
}
