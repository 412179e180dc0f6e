/*
 * Adds one customer from a form through the edit-page base class. The page supplies the
 * collection, the message view, the entity and resource names, and a blank paper built from the
 * customer field infos. The save handler fills that paper from the text boxes, inserts a Customer
 * built on it and reports the outcome.
 */
using System;
using System.Web.UI.WebControls;
using RenlaRa.BusinessLayer;
using RenlaRa.Demo.Entities;
using RenlaRa.PresentationLayer;

namespace RenlaRa.Demo.Web
{
    /// <summary>A new customer, through EditParentPage.</summary>
    public class CustomerEdit : EditParentPage, IEditPage
    {
        protected MultiView mvMessage;
        protected TextBox txtName;
        protected TextBox txtEmail;

        public BusinessObjectCollection BOCollection { get { return CustomerCollection.NewCollection; } }
        public MultiView MVMessage { get { return mvMessage; } }
        public string EntityName { get { return "customer"; } }
        public string ResourceName { get { return "Customer"; } }

        public BusinessObjectPaper GetBOPaper()
        {
            return new BusinessObjectPaper(CustomerCollection.FieldInfos);
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Nothing is saved while any validator on the page fails.
            if (!IsValid)
                return;

            BOPaper[Customer.NAME] = txtName.Text;
            // An empty email box is stored as null rather than as an empty string.
            BOPaper[Customer.EMAIL] = txtEmail.Text == string.Empty ? null : txtEmail.Text;
            Customer customer = new Customer(BOPaper);
            customer.Insert();

            // A paper that is still modified after Insert is taken as a failed save.
            if (customer.Paper.IsModified)
                ErrorMessage = "The customer was not saved: the log says why.";
            else
                Information = "The customer was saved.";
        }
    }
}
