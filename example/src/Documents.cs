using System;
using System.Collections;
using com.obrivia;
using com.obrivia.doc;
using com.obrivia.ids;

// The application's own document classes stand in no namespace: the runtime takes a namespace for
// the mark of a component's documents (GetDNA, WebApi_LoadFromXML, the web API's $metadata).

/// <summary>
/// The example's document classes, with their metadata as the IDE generates it: a static DOMDObj
/// per class (table, properties with their columns, keys and counters, collections with the keys
/// that link them, checks, services), built once. Order (table orders) is the master, its Lines
/// collection holds OrderLine documents (table order_lines), and an order line looks up its
/// Product (table products). The tables and seed rows are in docs.sql. Contact is kept by an OData
/// service instead of a table (IOTConnector), at the address of the appSetting "ContactService".
/// The application hands these out from its CreateDocument(ClassName, ...) override:
/// <c>return Documents.Create(this, ClassName) ?? base.CreateDocument(ClassName, compAlreadyNotified);</c>
/// </summary>
public static class Documents
{
	/// <summary>
	/// A new document of the class named ClassName bound to w, or null for a class it does not know.
	/// </summary>
	public static IDDocument Create(WebEntryPoint w, string ClassName)
	{
		IDDocument d = null;
		switch (ClassName)
		{
			case "Order":
				d = new Order();
				break;
			case "OrderLine":
				d = new OrderLine();
				break;
			case "Product":
				d = new Product();
				break;
			case "Contact":
				d = new Contact();
				break;
		}
		if (d != null && w != null)
			d.SetMainFrm(w, w.getIMDB());
		return d;
	}

	/// <summary>
	/// What SetMainFrm does for each document: its collections get the session's application (or
	/// the SOAP service, example/ExampleService.asmx) too, and the service metadata (IOTConnector)
	/// of its class is read once.
	/// </summary>
	internal static IWebEntryPoint SetMainFrm(IDDocument d, object mainfrm, object imdb)
	{
		if (mainfrm is WebEntryPoint)
			IOTConnector.InitMetadata(mainfrm, d.GetMD());
		for (int i = 1; i <= d.GetMD().GetNumColl(); i++)
		{
			d.GetCollByIndex(i).set_MainFrm(mainfrm);
			d.GetCollByIndex(i).set_imdb(imdb);
		}
		return mainfrm as IWebEntryPoint;
	}

	/// <summary>
	/// The address of the OData service that keeps the contacts (appSetting "ContactService").
	/// </summary>
	public static string ContactEndpoint()
	{
		return System.Web.Configuration.WebConfigurationManager.AppSettings["ContactService"] ?? "http://127.0.0.1:8391/odata";
	}

	/// <summary>
	/// The documents' database: the ExampleDB of the application or of the SOAP service, opened when asked.
	/// </summary>
	internal static IDConnection GetDBObj(IWebEntryPoint w, bool Open)
	{
		IDBObject db = w is WebEntryPoint ? ((WebEntryPoint)w).GetDBObjByName("ExampleDB")
			: w is com.obrivia.ws.WebEntryPoint ? ((com.obrivia.ws.WebEntryPoint)w).GetDBObjByName("ExampleDB") : null;
		if (db == null)
			return null;
		return Open ? db.DBO() : db.GetDB();
	}

	internal static DOMDProp Prop(DOMDObj md, int Index, string Code, string UIName, string DBCode, int DataType, int MaxLength, bool Nullable)
	{
		DOMDProp p = new DOMDProp();
		p.Index = Index;
		p.ObjTag = Code;
		p.Name = Code;
		p.UIName = UIName;
		p.DBCode = DBCode;
		p.DataType = DataType;
		p.MaxLength = MaxLength;
		p.Nullable = Nullable;
		p.Visible = true;
		p.GUID = md.ObjGUID.Substring(0, 34) + Index.ToString("00");
		md.SetProp(Index, p);
		return p;
	}
}

/// <summary>
/// An order (table orders): its number is a counter the database gives, the customer is required.
/// </summary>
[Serializable]
public class Order : IDDocument
{
	public const int ORDER_ID = 1, CUSTOMER = 2, ORDER_DATE = 3, NOTES = 4;
	public const int LINES = 1;
	private static readonly DOMDObj MD = InitMD();

	public IDCollection Lines = new IDCollection();

	public Order()
	{
		aVars = new IDVariant[MD.GetNumProp()];
		MDOInit.Initialize(this);
	}

	private IWebEntryPoint MainFrm;
	private object Imdb;

	public override void SetMainFrm(object mainfrm, object imdb)
	{
		MainFrm = Documents.SetMainFrm(this, mainfrm, imdb);
		Imdb = imdb;
	}

	public override object GetMainFrm()
	{
		return MainFrm;
	}

	public override object GetIMDB()
	{
		return Imdb;
	}

	public override IDDocument CreateDocument(string ClassName)
	{
		return MainFrm != null ? MainFrm.CreateDocument(ClassName) : Documents.Create(null, ClassName);
	}

	public override IDConnection GetDBObj(bool Open)
	{
		return Documents.GetDBObj(MainFrm, Open);
	}

	public override void SetPropByIndex(int Idx, IDVariant NewValue)
	{
		ChangePropDirect(Idx, NewValue, false);
	}

	public override Hashtable GetSchemaCache()
	{
		return MainFrm is WebEntryPoint ? ((WebEntryPoint)MainFrm).SchemaCache : new Hashtable();
	}

	/// <summary>
	/// The application's helper, which keeps the orders' locks (src/DocHelper.cs).
	/// </summary>
	public override IDDocHelper GetDocHelper()
	{
		return MainFrm is WebEntryPoint ? ((WebEntryPoint)MainFrm).DocHelper : null;
	}

	public override DOMDObj GetMD()
	{
		return MD;
	}

	public override IDCollection GetCollByIndex(int Idx)
	{
		return Idx == LINES ? Lines : base.GetCollByIndex(Idx);
	}

	public override void InitDefaults()
	{
		SetPropDirect(ORDER_DATE, new IDVariant(DateTime.Today));
		base.InitDefaults();
	}

	/// <summary>
	/// A copy is a new order: the database gives it its own number.
	/// </summary>
	public override void OnDuplicate(IDDocument SrcDoc)
	{
		SetPropDirect(ORDER_ID, new IDVariant());
	}

	private static DOMDObj InitMD()
	{
		DOMDObj md = new DOMDObj();
		md.ObjTag = "Order";
		md.ObjGUID = "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F01";
		md.UIName = "Order";
		md.DBCode = "orders";
		md.DBType = Glb.DBT_POSTG8;
		md.Services = MDOInit.SERV_SYNC | MDOInit.SERV_WEBAPI | MDOInit.SERV_LOCKING;
		md.SetNumProp(4);
		DOMDProp p = Documents.Prop(md, ORDER_ID, "ORDER_ID", "Order No.", "order_id", Glb.DT_NUM_INTEGER, 9, false);
		p.PK = true;
		p.Counter = true;
		Documents.Prop(md, CUSTOMER, "CUSTOMER", "Customer", "customer", Glb.DT_CHAR, 60, false).DescribeRow = true;
		Documents.Prop(md, ORDER_DATE, "ORDER_DATE", "Date", "order_date", Glb.DT_DATE, 10, false);
		Documents.Prop(md, NOTES, "NOTES", "Notes", "notes", Glb.DT_CHAR, 200, true);
		md.SetNumColl(1);
		DOMDColl c = new DOMDColl();
		c.Index = LINES;
		c.Name = "Lines";
		c.ChildrenName = "OrderLine";
		c.Visible = true;
		c.PKColl.Add("ORDER_ID");
		c.FKColl.Add("ORDER_ID");
		md.SetColl(LINES, c);
		return md;
	}
}

/// <summary>
/// A line of an order (table order_lines), keyed by its order and line number; its product must
/// exist (a check) and is its lookup.
/// </summary>
[Serializable]
public class OrderLine : IDDocument
{
	public const int ORDER_ID = 1, LINE_NO = 2, PRODUCT_ID = 3, QUANTITY = 4, UNIT_PRICE = 5;
	private static readonly DOMDObj MD = InitMD();

	public OrderLine()
	{
		aVars = new IDVariant[MD.GetNumProp()];
		MDOInit.Initialize(this);
	}

	private IWebEntryPoint MainFrm;
	private object Imdb;

	public override void SetMainFrm(object mainfrm, object imdb)
	{
		MainFrm = Documents.SetMainFrm(this, mainfrm, imdb);
		Imdb = imdb;
	}

	public override object GetMainFrm()
	{
		return MainFrm;
	}

	public override object GetIMDB()
	{
		return Imdb;
	}

	public override IDDocument CreateDocument(string ClassName)
	{
		return MainFrm != null ? MainFrm.CreateDocument(ClassName) : Documents.Create(null, ClassName);
	}

	public override IDConnection GetDBObj(bool Open)
	{
		return Documents.GetDBObj(MainFrm, Open);
	}

	public override void SetPropByIndex(int Idx, IDVariant NewValue)
	{
		ChangePropDirect(Idx, NewValue, false);
	}

	public override Hashtable GetSchemaCache()
	{
		return MainFrm is WebEntryPoint ? ((WebEntryPoint)MainFrm).SchemaCache : new Hashtable();
	}

	public override DOMDObj GetMD()
	{
		return MD;
	}

	private static DOMDObj InitMD()
	{
		DOMDObj md = new DOMDObj();
		md.ObjTag = "OrderLine";
		md.ObjGUID = "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F02";
		md.UIName = "Order line";
		md.DBCode = "order_lines";
		md.DBType = Glb.DBT_POSTG8;
		md.Services = MDOInit.SERV_SYNC | MDOInit.SERV_WEBAPI;
		md.SetNumProp(5);
		DOMDProp p = Documents.Prop(md, ORDER_ID, "ORDER_ID", "Order No.", "order_id", Glb.DT_NUM_INTEGER, 9, false);
		p.PK = true;
		p.FK = true;
		Documents.Prop(md, LINE_NO, "LINE_NO", "Line", "line_no", Glb.DT_NUM_INTEGER, 4, false).PK = true;
		p = Documents.Prop(md, PRODUCT_ID, "PRODUCT_ID", "Product", "product_id", Glb.DT_NUM_INTEGER, 9, false);
		p.FK = true;
		p.DescribeRow = true;
		p.LinkedDoc = new DOMDLinkedDoc("Product", 1);
		p.LinkedDoc.SetName("Product");
		p.LinkedDoc.SetLinkedProp(0, Product.PRODUCT_ID, PRODUCT_ID);
		Documents.Prop(md, QUANTITY, "QUANTITY", "Quantity", "quantity", Glb.DT_NUM_INTEGER, 9, false);
		Documents.Prop(md, UNIT_PRICE, "UNIT_PRICE", "Unit price", "unit_price", Glb.DT_NUM_CURRENCY, 10, true).vScale = 2;
		md.SetNumColl(0);
		md.AddQuery("7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F10", "FK_PRODUCT",
			"select product_id from products where product_id = ~~PRODUCT_ID~~", "Product§~~PRODUCT_ID~~", 3);
		return md;
	}
}

/// <summary>
/// A product (table products), the lookup of an order line.
/// </summary>
[Serializable]
public class Product : IDDocument
{
	public const int PRODUCT_ID = 1, PRODUCT_NAME = 2, UNIT_PRICE = 3;
	private static readonly DOMDObj MD = InitMD();

	public Product()
	{
		aVars = new IDVariant[MD.GetNumProp()];
		MDOInit.Initialize(this);
	}

	private IWebEntryPoint MainFrm;
	private object Imdb;

	public override void SetMainFrm(object mainfrm, object imdb)
	{
		MainFrm = Documents.SetMainFrm(this, mainfrm, imdb);
		Imdb = imdb;
	}

	public override object GetMainFrm()
	{
		return MainFrm;
	}

	public override object GetIMDB()
	{
		return Imdb;
	}

	public override IDDocument CreateDocument(string ClassName)
	{
		return MainFrm != null ? MainFrm.CreateDocument(ClassName) : Documents.Create(null, ClassName);
	}

	public override IDConnection GetDBObj(bool Open)
	{
		return Documents.GetDBObj(MainFrm, Open);
	}

	public override void SetPropByIndex(int Idx, IDVariant NewValue)
	{
		ChangePropDirect(Idx, NewValue, false);
	}

	public override Hashtable GetSchemaCache()
	{
		return MainFrm is WebEntryPoint ? ((WebEntryPoint)MainFrm).SchemaCache : new Hashtable();
	}

	public override DOMDObj GetMD()
	{
		return MD;
	}

	private static DOMDObj InitMD()
	{
		DOMDObj md = new DOMDObj();
		md.ObjTag = "Product";
		md.ObjGUID = "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F03";
		md.UIName = "Product";
		md.DBCode = "products";
		md.DBType = Glb.DBT_POSTG8;
		md.Services = MDOInit.SERV_WEBAPI;
		md.SetNumProp(3);
		Documents.Prop(md, PRODUCT_ID, "PRODUCT_ID", "Product", "product_id", Glb.DT_NUM_INTEGER, 9, false).PK = true;
		Documents.Prop(md, PRODUCT_NAME, "PRODUCT_NAME", "Name", "product_name", Glb.DT_CHAR, 80, false).DescribeRow = true;
		Documents.Prop(md, UNIT_PRICE, "UNIT_PRICE", "Unit price", "unit_price", Glb.DT_NUM_CURRENCY, 10, true).vScale = 2;
		md.SetNumColl(0);
		return md;
	}
}

/// <summary>
/// A contact, kept by an OData (version 4) service: its metadata names the service's entity set
/// and codes (the IOT data tags IOTConnector.InitMetadata reads), and the service's address
/// comes from the appSetting "ContactService". It loads, saves and deletes through the service.
/// </summary>
[Serializable]
public class Contact : IDDocument
{
	public const int ID = 1, NAME = 2, EMAIL = 3, CITY = 4;
	private static readonly DOMDObj MD = InitMD();

	public Contact()
	{
		aVars = new IDVariant[MD.GetNumProp()];
		MDOInit.Initialize(this);
	}

	private IWebEntryPoint MainFrm;
	private object Imdb;

	public override void SetMainFrm(object mainfrm, object imdb)
	{
		MainFrm = Documents.SetMainFrm(this, mainfrm, imdb);
		Imdb = imdb;
	}

	public override object GetMainFrm()
	{
		return MainFrm;
	}

	public override object GetIMDB()
	{
		return Imdb;
	}

	public override IDDocument CreateDocument(string ClassName)
	{
		return MainFrm != null ? MainFrm.CreateDocument(ClassName) : Documents.Create(null, ClassName);
	}

	public override IDConnection GetDBObj(bool Open)
	{
		return Documents.GetDBObj(MainFrm, Open);
	}

	public override void SetPropByIndex(int Idx, IDVariant NewValue)
	{
		ChangePropDirect(Idx, NewValue, false);
	}

	public override Hashtable GetSchemaCache()
	{
		return MainFrm is WebEntryPoint ? ((WebEntryPoint)MainFrm).SchemaCache : new Hashtable();
	}

	public override DOMDObj GetMD()
	{
		return MD;
	}

	private static DOMDObj InitMD()
	{
		DOMDObj md = new DOMDObj();
		md.ObjTag = "Contact";
		md.ObjGUID = "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F04";
		md.UIName = "Contact";
		md.Services = MDOInit.SERV_WEBAPI;
		string Endpoint = Documents.ContactEndpoint();
		md.SetTag(new IDVariant(IOTConnector.IOT_TAG), new IDVariant("<IOT Endpoint=\"" + Endpoint + "\" Code=\"Contact\" Type=\"" + IOTConnector.SERTYPE_ODATA
			+ "\" Format=\"1\" ODataVersion=\"4\" ODataEntitySet=\"Contacts\" ODataNamespace=\"Demo\"/>"));
		md.SetNumProp(4);
		DOMDProp p = Documents.Prop(md, ID, "ID", "Id", "", Glb.DT_NUM_INTEGER, 9, false);
		p.PK = true;
		p.Counter = true;
		p.IOTData = "<P Code=\"ID\" Counter=\"-1\"/>";
		p = Documents.Prop(md, NAME, "NAME", "Name", "", Glb.DT_CHAR, 60, false);
		p.DescribeRow = true;
		p.IOTData = "<P Code=\"Name\"/>";
		Documents.Prop(md, EMAIL, "EMAIL", "E-mail", "", Glb.DT_CHAR, 80, true).IOTData = "<P Code=\"Email\"/>";
		Documents.Prop(md, CITY, "CITY", "City", "", Glb.DT_CHAR, 40, true).IOTData = "<P Code=\"City\"/>";
		md.SetNumColl(0);
		return md;
	}
}
