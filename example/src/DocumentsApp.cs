using System;
using com.obrivia;
using com.obrivia.doc;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The document jobs of the example (command set 3): forms whose panel is bound to the
	/// collection of Order (or Contact) documents (src/Forms/DocumentsOrdersForm.cs); the sync service records
	/// the variations of Order and OrderLine (InitApp); the OAuth client of the Contact service; the
	/// helper that keeps the orders' locks (src/DocHelper.cs).
	/// </summary>
	public partial class App
	{
		public const int FRM_ORDERS = 20;
		public const int FRM_CONTACTS = 21;
		public const int CMS_DOCS = 3;
		public const int CMD_ORDERS = 20;
		public const int CMD_CONTACTS = 21;

		private void InitDocuments()
		{
			ACommand cms = AddCommandSet(CMS_DOCS, "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F20", "DocumentsMenu", "Documents", "Orders kept as documents", 2);
			AddCommand(cms, CMD_ORDERS, "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F21", "ORDERS", "Orders", "Opens the orders form");
			AddCommand(cms, CMD_CONTACTS, "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F26", "CONTACTS", "Contacts", "Opens the contacts form (an OData service)");
			DocHelper = new ExampleDocHelper();
		}

		/// <summary>
		/// A new document of the class added to the collection (a document panel's new row, the
		/// template of a book's document data source): true when the class is one of the application's.
		/// </summary>
		public override bool CreateDocument(IDCollection IDColl, string ClassName, System.Collections.ArrayList compAlreadyNotified)
		{
			IDDocument d = Documents.Create(this, ClassName);
			if (d == null)
				return base.CreateDocument(IDColl, ClassName, compAlreadyNotified);
			d.Init();
			IDColl.Add(d);
			return true;
		}

		/// <summary>
		/// The Contact service's OAuth client: its authorization server stands beside the service
		/// (/oauth/authorize, /oauth/token); the IWOAuth callback gets the access token that every
		/// request to the service then carries.
		/// </summary>
		private void InitDocServices()
		{
			string ep = Documents.ContactEndpoint();
			IOTConnector c = IOTConnector.ServiceConnector(this, ep);
			string oauth = ep.Substring(0, ep.LastIndexOf('/')) + "/oauth/";
			c.AuthorizationEndpoint = oauth + "authorize";
			c.TokenEndpoint = oauth + "token";
			c.ClientID = "example";
			c.ClientSecret = "example-secret";
		}
	}
}
